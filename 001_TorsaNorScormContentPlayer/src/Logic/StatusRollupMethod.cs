/*
 * Pairs a StatusRollupMethodValue with a threshold score, built from the enum, an int or manifest
 * text, and ToString names the method in title case. The score is stored exactly as given and
 * never checked against the method, so it is kept even for methods that do not use a threshold. A
 * bad int throws ScormContentPlayerApplicationException and bad text throws
 * ManifestFormatException.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct StatusRollupMethod
    {
        public StatusRollupMethodValue Value;
        /// <summary>
        /// Holds whatever the caller passed; no constructor limits its range or ties it to the
        /// chosen method.
        /// </summary>
        public double ThresholdScore;
        public StatusRollupMethod(StatusRollupMethodValue value, double thresholdScore)
        {
            Value = value;
            ThresholdScore = thresholdScore;
        }

        /// <summary>
        /// The threshold is only assigned once the int passes Enum.IsDefined; an undefined int
        /// throws before either field is set.
        /// </summary>
        public StatusRollupMethod(int value, double thresholdScore)
        {
            if(Enum.IsDefined(typeof(StatusRollupMethodValue), value))
            {
                Value = (StatusRollupMethodValue)value;
                ThresholdScore = thresholdScore;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "Status Rollup Method"));
            }
        }
            
        /// <summary>
        /// Matching is on the lowercased, trimmed phrase, so ToString output such as "Complete When
        /// All Units Are Passed" parses back to the same value.
        /// </summary>
        public StatusRollupMethod(string vocab, double thresholdScore)
        {

            switch(vocab.ToLowerInvariant().Trim())
            {
                case "status provided by course":
                    Value = StatusRollupMethodValue.STATUS_PROVIDED_BY_COURSE;
                    break;
                case "complete when all units complete":
                    Value = StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE;
                    break;
                // Two phrases share one case label, so text using either wording becomes
                // COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED, and ToString afterwards always
                // gives the "And Not Failed" wording.
                case "complete when all units complete and not failed":
                case "complete when all units satisfactorily complete":
                    // 'complete when all units satisfactorily complete' is deprecated, but found in cam test cases
                    Value = StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED;
                    break;
                case "complete when threshold score is met":
                    Value = StatusRollupMethodValue.COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET;
                    break;
                case "complete when all units complete and threshold score is met":
                    Value = StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET;
                    break;
                case "complete when all units are passed":
                    Value = StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_ARE_PASSED;
                    break;
                default:
                    throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Status Rollup Method"));
            }
            // Reached only after a successful match, because the default case throws first.
            ThresholdScore = thresholdScore;
        }

        /// <summary>
        /// Title-cased phrases are returned; a Value outside the six named members throws.
        /// </summary>
        public override string ToString()
        {
            switch(Value)
            {
                case StatusRollupMethodValue.STATUS_PROVIDED_BY_COURSE:
                    return "Status Provided By Course";
                case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE:
                    return "Complete When All Units Complete";
                case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED:
                    return "Complete When All Units Complete And Not Failed";
                case StatusRollupMethodValue.COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET:
                    return "Complete When Threshold Score Is Met";
                case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET:
                    return "Complete When All Units Complete And Threshold Score Is Met";
                case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_ARE_PASSED:
                    return "Complete When All Units Are Passed";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Status Rollup Method"));
            }
        }

    }
}
