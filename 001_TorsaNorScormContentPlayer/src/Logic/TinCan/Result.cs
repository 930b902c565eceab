/*
 * Models a statement result and its score. Result compares score, success, completion, response,
 * duration and extensions, and its Validate checks the duration format before delegating to the
 * score. Score validates its four optional numbers against each other: the scaled value must lie
 * in [-1, 1], and raw must sit within whichever of min and max are present.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// A Result in Tin Can.
    /// </summary>
    public class Result : Extensible, IValidatable
    {
        private Score score;
        private NullableBoolean success;
        private NullableBoolean completion;
        private string response;
        private string duration;

        public Result() { }

        public override bool Equals(object obj) {
            Result o = obj as Result;
            if (o == null)
                return false;

            // ExtensionsEqual adds extensions to the comparison, while GetHashCode below leaves
            // them out; equal results still hash alike because every hashed field is also compared
            // here.
            return object.Equals(score, o.score) &&
                object.Equals(success, o.success) &&
                object.Equals(completion, o.completion) &&
                object.Equals(response, o.response) &&
                object.Equals(duration, o.duration) &&
                ExtensionsEqual(this, o);
        }

        public override int GetHashCode() {
            return CommonFunctions.GenerateHashCode(new object[] {
                score,
                success,
                completion,
                response,
                duration
            });
        }

        public override void Validate() {
            base.Validate();
            // A null or empty duration is allowed; any other value must be a well-formed ISO 8601
            // duration such as "PT1H30M".
            if (!string.IsNullOrEmpty(duration) && !ValidationHelper.IsIso8601DurationWellFormed(duration))
                throw new Util.Exceptions.ValidationException("'" + duration + "' is not a valid ISO 8601 Duration string.");
            // Score is the only nested value validated here, and a null score passes.
            object[] objs = { Score };
            foreach (object o in objs)
            {
                if (o != null && o is IValidatable)
                    ((IValidatable)o).Validate();
            }
        }

        public Score Score {
            get { return score; }
            set { score = value; }
        }

        public NullableBoolean Success {
            get { return success; }
            set { success = value; }
        }

        public NullableBoolean Completion {
            get { return completion; }
            set { completion = value; }
        }

        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public string Response {
            get { return response; }
            set { response = value; }
        }

        public string Duration {
            get { return duration; }
            set { duration = value; }
        }
    }

    /// <summary>
    /// Holds four optional numbers, each a NullableDouble where null means absent; equality and the
    /// hash cover all four.
    /// </summary>
    public class Score : IValidatable
    {
        private NullableDouble scaled;
        private NullableDouble raw;
        private NullableDouble min;
        private NullableDouble max;

        public Score() { }

        public override bool Equals(object obj) {
            Score o = obj as Score;
            if (o == null)
                return false;

            return object.Equals(o.scaled, scaled) &&
                   object.Equals(o.raw, raw) &&
                   object.Equals(o.min, min) &&
                   object.Equals(o.max, max);
        }

        public override int GetHashCode() {
            return CommonFunctions.GenerateHashCode(new object[] {
                scaled,
                raw,
                min,
                max
            });
        }

        /// <summary>
        /// Checks run in the order scaled, min/max, raw, so the first rule broken is the one
        /// reported.
        /// </summary>
        public void Validate() {
            if (Scaled != null)
            {
                // Both bounds are inclusive: 1.0 and -1.0 pass, while 1.01 fails.
                if (Scaled.Value < -1 || Scaled.Value > 1)
                    throw new Util.Exceptions.ValidationException("Scaled score must be between -1.0 and 1.0 (inclusive)");
            }
            if (Min != null && Max != null)
            {
                // Equal bounds are accepted, for example min 5 and max 5; only a max below the min
                // fails.
                if (Max.Value < Min.Value)
                    throw new Util.Exceptions.ValidationException("Maximum score must be higher than minimum score");
            }
            // Raw is checked only against the bounds that are set. With min 0 and max 100, a raw
            // of 101 fails the max test; with only max 100 set, a raw of -5 passes.
            if (Raw != null)
            {
                if (Max != null && Raw.Value > Max.Value)
                    throw new Util.Exceptions.ValidationException("Raw score cannot be above the given max");
                if (Min != null && Raw.Value < Min.Value)
                    throw new Util.Exceptions.ValidationException("Raw score cannot be below given min");
            }
        }

        public NullableDouble Scaled {
            get { return scaled; }
            set { scaled = value; }
        }

        public NullableDouble Raw {
            get { return raw; }
            set { raw = value; }
        }

        public NullableDouble Min {
            get { return min; }
            set { min = value; }
        }

        public NullableDouble Max {
            get { return max; }
            set { max = value; }
        }
    }
}
