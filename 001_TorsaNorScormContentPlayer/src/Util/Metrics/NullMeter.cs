/*
 * Meter whose Mark overloads and Reset all do nothing, so callers can hold a Meter and mark it
 * without recording any data.
 */
using Metrics;
using Metrics.MetricData;
using Metrics.Utils;

namespace TorsaNor.ScormContentPlayer.Util.Metrics
{
    public class NullMeter : Meter
    {

        public void Mark() {
            //Do nothing!
        }

        public void Mark(string item)
        {
            //Do nothing!
        }

        public void Mark(long count)
        {
            //Do nothing!
        }

        public void Mark(string item, long count)
        {
            //Do nothing!
        }

        public void Reset()
        {
            //Do nothing!
        }
    }
}
