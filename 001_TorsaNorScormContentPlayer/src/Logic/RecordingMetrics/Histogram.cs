using System.Collections.Concurrent;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.ScormContentPlayer.Logic.RecordingMetrics
{
    /// <summary>
    /// Samples recorded by a HistogramTimer. Every histogram with the same name and labels adds to
    /// one shared running sum, kept in MetricSumMap under metricName joined directly to the label
    /// key, and exposed as a "&lt;name&gt;_sum" gauge the first time that key is seen.
    /// </summary>
    public class Histogram
    {
        public static readonly ConcurrentDictionary<string, HistogramSum> MetricSumMap = new ConcurrentDictionary<string, HistogramSum>();

        private readonly HistogramSum sum;

        public Histogram(string metricName) : this(metricName, new Dictionary<string, string>())
        {
        }

        public Histogram(string metricName, IDictionary<string, string> labels)
        {
            string stringifiedLabel = MetricsHelper.CreateMetricKey(labels);
            bool added = false;
            sum = MetricSumMap.GetOrAdd(metricName + stringifiedLabel, k => { added = true; return new HistogramSum(); });
            if (added)
            {
                MetricsUtil.RegisterHistogramTimerSumGauge(metricName, stringifiedLabel);
            }
        }

        public void RecordData(double value)
        {
            sum.Add(value);
        }
    }

    public class HistogramSum
    {
        private readonly object sync = new object();
        private double value;
        private long count;

        public double Value
        {
            get { lock (sync) { return value; } }
        }

        public long Count
        {
            get { lock (sync) { return count; } }
        }

        public void Add(double sample)
        {
            lock (sync)
            {
                value += sample;
                count++;
            }
        }
    }
}
