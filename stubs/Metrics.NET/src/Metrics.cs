// Stand-in for the package Metrics.NET (no registry here serves it): only the members the engine calls.
// An in-memory registry of named contexts holding meters, timers, counters and gauges, readable as MetricsData.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Metrics.Core;
using Metrics.MetricData;

namespace Metrics
{
    public enum TimeUnit
    {
        Nanoseconds,
        Microseconds,
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
        Days
    }

    /// <summary>The unit a metric counts, e.g. "Items".</summary>
    public struct Unit
    {
        public static readonly Unit None = new Unit(string.Empty);
        public static readonly Unit Items = new Unit("Items");

        public Unit(string name) : this()
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>Tags given as "key=value" strings, several separated by ',' or ';'.</summary>
    public struct MetricTags
    {
        private readonly string[] tags;

        public MetricTags(string tags) : this(new[] { tags })
        {
        }

        public MetricTags(params string[] tags)
        {
            this.tags = (tags ?? new string[0])
                .Where(t => t != null)
                .SelectMany(t => t.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(t => t.Trim())
                .Where(t => t.Length > 0)
                .ToArray();
        }

        public string[] Tags
        {
            get { return tags ?? new string[0]; }
        }
    }

    public interface Meter
    {
        void Mark();
        void Mark(string item);
        void Mark(long count);
        void Mark(string item, long count);
        void Reset();
    }

    public interface Timer
    {
        long CurrentTime();
        long EndRecording();
        TimerContext NewContext(string userValue = null);
        void Record(long time, TimeUnit unit, string userValue = null);
        void Reset();
        long StartRecording();
        void Time(Action action, string userValue = null);
        T Time<T>(Func<T> action, string userValue = null);
    }

    /// <summary>
    /// Measures from its creation until Dispose, then records the time (in nanoseconds) on its timer. A default
    /// context belongs to no timer and records nothing.
    /// </summary>
    public struct TimerContext : IDisposable
    {
        private readonly Timer timer;
        private readonly string userValue;
        private readonly long start;

        public TimerContext(Timer timer, string userValue)
        {
            this.timer = timer;
            this.userValue = userValue;
            start = timer == null ? 0 : Clock.Nanoseconds;
        }

        public TimeSpan Elapsed
        {
            get { return timer == null ? TimeSpan.Zero : TimeSpan.FromTicks((Clock.Nanoseconds - start) / 100); }
        }

        public void Dispose()
        {
            if (timer != null)
            {
                timer.Record(Clock.Nanoseconds - start, TimeUnit.Nanoseconds, userValue);
            }
        }
    }

    internal static class Clock
    {
        public static long Nanoseconds
        {
            get { return (long)(Stopwatch.GetTimestamp() * (1000000000.0 / Stopwatch.Frequency)); }
        }
    }

    /// <summary>A named group of metrics; child contexts are created on first use.</summary>
    public class MetricsContext
    {
        private readonly ConcurrentDictionary<string, MetricsContext> children = new ConcurrentDictionary<string, MetricsContext>();
        private readonly ConcurrentDictionary<string, MeterMetric> meters = new ConcurrentDictionary<string, MeterMetric>();
        private readonly ConcurrentDictionary<string, GaugeValueSource> gauges = new ConcurrentDictionary<string, GaugeValueSource>();

        public MetricsContext(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public MetricsContext Context(string name)
        {
            return children.GetOrAdd(name, n => new MetricsContext(n));
        }

        public Meter Meter(string name, Unit unit, TimeUnit rateUnit, MetricTags tags)
        {
            // The unit and rate unit are dropped and the meter keeps only a count, unlike
            // Metrics.NET, whose meters also report mean and one-, five- and fifteen-minute rates
            // in that rate unit.
            return meters.GetOrAdd(name, n => new MeterMetric(n, tags.Tags));
        }

        public void Gauge(string name, Func<double> valueProvider, Unit unit, MetricTags tags)
        {
            gauges[name] = new GaugeValueSource(name, valueProvider, tags.Tags);
        }

        public MetricsData DataProvider
        {
            get
            {
                // Counters are always an empty list and the snapshot has no timers or histograms,
                // unlike Metrics.NET, whose MetricsData carries all of them.
                return new MetricsData(Name,
                    gauges.Values.ToList(),
                    new List<CounterValueSource>(),
                    meters.Values.Select(m => new MeterValueSource(m.Name, m.Value, m.Tags)).ToList(),
                    children.Values.Select(c => c.DataProvider).ToList());
            }
        }
    }

    /// <summary>The default metrics context.</summary>
    public static class Metric
    {
        private static readonly MetricsContext root = new MetricsContext(string.Empty);

        public static MetricsContext Context(string name)
        {
            return root.Context(name);
        }

        public static void Gauge(string name, Func<double> valueProvider, Unit unit, MetricTags tags = default(MetricTags))
        {
            root.Gauge(name, valueProvider, unit, tags);
        }

        public static MetricsData CurrentData
        {
            get { return root.DataProvider; }
        }
    }
}

namespace Metrics.Utils
{
    /// <summary>Nanoseconds per time unit.</summary>
    public static class TimeUnitExtensions
    {
        public static long ToNanoseconds(this TimeUnit unit, long value)
        {
            switch (unit)
            {
                case TimeUnit.Nanoseconds: return value;
                case TimeUnit.Microseconds: return value * 1000L;
                case TimeUnit.Milliseconds: return value * 1000000L;
                case TimeUnit.Seconds: return value * 1000000000L;
                case TimeUnit.Minutes: return value * 60000000000L;
                case TimeUnit.Hours: return value * 3600000000000L;
                default: return value * 86400000000000L;
            }
        }
    }
}

namespace Metrics.Core
{
    /// <summary>The base of timers whose values can be read; a plain base has no recordings.</summary>
    public class TimerImplementation
    {
        public virtual TimerValue Value
        {
            get { return default(TimerValue); }
        }

        public virtual TimerValue GetValue(bool resetMetric = false)
        {
            return Value;
        }
    }

    /// <summary>Counts and sums the recorded times (in nanoseconds).</summary>
    public class TimerMetric : TimerImplementation, Timer
    {
        private long count;
        private long totalNanoseconds;
        private long active;

        public override TimerValue Value
        {
            get { return new TimerValue(Interlocked.Read(ref count), Interlocked.Read(ref totalNanoseconds), Interlocked.Read(ref active)); }
        }

        public override TimerValue GetValue(bool resetMetric = false)
        {
            TimerValue value = Value;
            if (resetMetric)
            {
                Reset();
            }
            return value;
        }

        public long CurrentTime()
        {
            return Clock.Nanoseconds;
        }

        public long StartRecording()
        {
            Interlocked.Increment(ref active);
            return Clock.Nanoseconds;
        }

        public long EndRecording()
        {
            Interlocked.Decrement(ref active);
            return Clock.Nanoseconds;
        }

        public TimerContext NewContext(string userValue = null)
        {
            return new TimerContext(this, userValue);
        }

        public void Record(long time, TimeUnit unit, string userValue = null)
        {
            // The user value is ignored and no minimum, maximum or percentiles are kept, unlike
            // the Metrics.NET timer, which also feeds a histogram with each recording.
            Interlocked.Increment(ref count);
            Interlocked.Add(ref totalNanoseconds, Metrics.Utils.TimeUnitExtensions.ToNanoseconds(unit, time));
        }

        public void Reset()
        {
            Interlocked.Exchange(ref count, 0);
            Interlocked.Exchange(ref totalNanoseconds, 0);
        }

        public void Time(Action action, string userValue = null)
        {
            long start = StartRecording();
            try
            {
                action();
            }
            finally
            {
                Record(EndRecording() - start, TimeUnit.Nanoseconds, userValue);
            }
        }

        public T Time<T>(Func<T> action, string userValue = null)
        {
            long start = StartRecording();
            try
            {
                return action();
            }
            finally
            {
                Record(EndRecording() - start, TimeUnit.Nanoseconds, userValue);
            }
        }
    }

    /// <summary>Counts marks, in total and per item.</summary>
    public class MeterMetric : Meter
    {
        private long count;

        public MeterMetric(string name, string[] tags)
        {
            Name = name;
            Tags = tags;
        }

        public string Name { get; private set; }

        public string[] Tags { get; private set; }

        public MeterValue Value
        {
            get { return new MeterValue(Interlocked.Read(ref count)); }
        }

        public void Mark()
        {
            Mark(1);
        }

        public void Mark(string item)
        {
            // The item is ignored here, so only the total grows, unlike Metrics.NET, which also
            // keeps a count per item.
            Mark(1);
        }

        public void Mark(long count)
        {
            Interlocked.Add(ref this.count, count);
        }

        public void Mark(string item, long count)
        {
            Mark(count);
        }

        public void Reset()
        {
            Interlocked.Exchange(ref count, 0);
        }
    }
}

namespace Metrics.MetricData
{
    public struct TimerValue
    {
        public TimerValue(long count, long totalNanoseconds, long activeSessions) : this()
        {
            Count = count;
            TotalNanoseconds = totalNanoseconds;
            ActiveSessions = activeSessions;
        }

        public long Count { get; private set; }
        public long TotalNanoseconds { get; private set; }
        public long ActiveSessions { get; private set; }
    }

    public struct MeterValue
    {
        public MeterValue(long count) : this()
        {
            Count = count;
        }

        public long Count { get; private set; }
    }

    public struct CounterValue
    {
        public CounterValue(long count) : this()
        {
            Count = count;
        }

        public long Count { get; private set; }
    }

    /// <summary>A named metric value with its tags.</summary>
    public abstract class MetricValueSource<T>
    {
        protected MetricValueSource(string name, string[] tags)
        {
            Name = name;
            Tags = tags ?? new string[0];
        }

        public string Name { get; private set; }

        public string[] Tags { get; private set; }

        public abstract T Value { get; }
    }

    public class GaugeValueSource : MetricValueSource<double>
    {
        private readonly Func<double> valueProvider;

        public GaugeValueSource(string name, Func<double> valueProvider, string[] tags) : base(name, tags)
        {
            this.valueProvider = valueProvider;
        }

        public override double Value
        {
            get { return valueProvider(); }
        }
    }

    public class MeterValueSource : MetricValueSource<MeterValue>
    {
        private readonly MeterValue value;

        public MeterValueSource(string name, MeterValue value, string[] tags) : base(name, tags)
        {
            this.value = value;
        }

        public override MeterValue Value
        {
            get { return value; }
        }
    }

    public class CounterValueSource : MetricValueSource<CounterValue>
    {
        private readonly CounterValue value;

        public CounterValueSource(string name, CounterValue value, string[] tags) : base(name, tags)
        {
            this.value = value;
        }

        public override CounterValue Value
        {
            get { return value; }
        }
    }

    /// <summary>A snapshot of a metrics context and its children.</summary>
    public class MetricsData
    {
        public MetricsData(string context, IEnumerable<GaugeValueSource> gauges, IEnumerable<CounterValueSource> counters,
                           IEnumerable<MeterValueSource> meters, IEnumerable<MetricsData> childMetrics)
        {
            Context = context;
            Gauges = gauges;
            Counters = counters;
            Meters = meters;
            ChildMetrics = childMetrics;
        }

        public string Context { get; private set; }
        public IEnumerable<GaugeValueSource> Gauges { get; private set; }
        public IEnumerable<CounterValueSource> Counters { get; private set; }
        public IEnumerable<MeterValueSource> Meters { get; private set; }
        public IEnumerable<MetricsData> ChildMetrics { get; private set; }
    }
}
