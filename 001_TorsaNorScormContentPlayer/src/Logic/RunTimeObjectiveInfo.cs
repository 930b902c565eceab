/*
 * Wraps one activity runtime objective and exposes its identifier, statuses and score as strings,
 * reading the wrapped object on each access.
 */
using System.Globalization;
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class RunTimeObjectiveInfo
    {
        private ActivityRunTimeObjective obj;

        public RunTimeObjectiveInfo(ActivityRunTimeObjective obj)
        {
            this.obj = obj;
        }

        public string Identifier
        {
            get
            {
                return obj.Identifier;
            }
        }

        public string CompletionStatus
        {
            get
            {
                return obj.CompletionStatus.ToString();
            }
        }

        public string Score
        {
            get
            {
                // Scales the raw score by 100 and formats it with the invariant culture, so the
                // decimal separator stays a period; 0.5 yields "50".
                return (obj.ScoreRaw * 100.0).ToString(CultureInfo.InvariantCulture);
            }
        }

        public string SuccessStatus
        {
            get
            {
                return obj.SuccessStatus.ToString();
            }
        }
    }
}
