/*
 * Timer that records nothing: its time readings are 0, and NewContext returns a default
 * TimerContext.
 */
using System;
using Metrics;
using Metrics.MetricData;
using Metrics.Utils;

namespace TorsaNor.ScormContentPlayer.Util.Metrics
{
    public class NullTimer : Timer
    {

        public long CurrentTime()
        {
            return 0;
        }

        public long EndRecording()
        {
            return 0;
        }

        public TimerContext NewContext(string userValue = null)
        {
            return new TimerContext();
        }

        public void Record(long time, TimeUnit unit, string userValue = null)
        {
            //Do nothing!
        }

        public void Reset()
        {
            //Do nothing!
        }

        public long StartRecording()
        {
            return 0;
        }

        /// <summary>
        /// The action is never invoked, so code passed to Time here does not run at all.
        /// </summary>
        public void Time(Action action, String userValue = null)
        {
            //Do nothing!
        }

        /// <summary>
        /// The function is not run; the result is default(T), such as null or 0, not the function's
        /// value.
        /// </summary>
        public T Time<T>(Func<T> action, String userValue = null)
        {
            return default(T);
        }
    }
}
