/*
 * Timer that keeps a Metrics.NET TimerMetric for timing calls and reported values, but sends
 * recorded durations to the project's Histogram under the given name and labels. Starting, ending,
 * resetting, Time and the values all go to the wrapped timer. Only Record writes to the histogram.
 */
using System;
using System.Collections.Generic;
using Metrics;
using Metrics.Core;
using Metrics.MetricData;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using Histogram = TorsaNor.ScormContentPlayer.Logic.RecordingMetrics.Histogram;

namespace TorsaNor.ScormContentPlayer.Util.Metrics
{
    public class HistogramTimer : TimerImplementation, Timer
    {
        private readonly Timer wrapped;

        private readonly Histogram data;

        public HistogramTimer(string metricName)
        {
            wrapped = new TimerMetric();
            data = new Histogram(metricName);
        }

        public HistogramTimer(string metricName, IDictionary<string, string> labels)
        {
            wrapped = new TimerMetric();
            data = new Histogram(metricName, labels);
        }

        public new TimerValue Value
        {
            // Reads the wrapped timer, so it reflects durations timed through that timer, not
            // those sent to the histogram.
            get { return ((TimerImplementation)wrapped).Value; }
        }

        /// <summary>
        /// resetMetric is not used; the wrapped value is returned as is.
        /// </summary>
        public new TimerValue GetValue(bool resetMetric = false) {
            return ((TimerImplementation)wrapped).Value;
        }

        public long CurrentTime()
        {
            return wrapped.CurrentTime();
        }

        public long EndRecording()
        {
            return wrapped.EndRecording();
        }

        /// <summary>
        /// The context is built on this instance rather than the wrapped timer, so the duration it
        /// ends with is passed through Record here.
        /// </summary>
        public TimerContext NewContext(string userValue = null)
        {
            return new TimerContext(this, userValue);
        }

        public void Record(long time, TimeUnit unit, string userValue = null)
        {
            // The unit argument is ignored and time is taken as nanoseconds; for example,
            // 1,500,000,000 becomes 1.5 seconds.
            data.RecordData(time / 1000000000.0d); //Nanoseconds to seconds
        }

        public void Reset()
        {
            wrapped.Reset();
        }

        public long StartRecording()
        {
            return wrapped.StartRecording();
        }

        public void Time(Action action, String userValue = null)
        {
            // Delegates to the wrapped timer, so durations measured this way do not reach the
            // histogram.
            wrapped.Time(action, userValue);
        }

        public T Time<T>(Func<T> action, String userValue = null)
        {
            return wrapped.Time(action, userValue);
        }
    }
}
