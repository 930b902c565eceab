using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    /// <summary>
    /// Scope for settings per learning standard; the scope key encodes the standard and a
    /// single-SCO flag in one integer.
    /// </summary>
    public class SystemLearningStandardConfigurationScope : ConfigurationScope {
        public static int SingleScoOffset = 1000;

        public override string Source { get { return "LearningStandard"; } }

        public SystemLearningStandardConfigurationScope(LearningStandardValue standard, bool singleSco) : base(ConfigurationLevel.SystemLearningStandard, GetScope(standard,singleSco)) { }

        ///<summary>
        /// Returns the numeric value of the learning standard as a string, offset by SingleScoOffset for single SCO scopes.
        ///</summary>
        public static string GetScope(LearningStandardValue standard, bool singleSco)
        {
            // For example a standard with value 3 gives "1003" when single-SCO and "3" otherwise.
            var val = (int)standard;
            val += singleSco ? SingleScoOffset : 0;

            // xAPI has only a single-SCO form, so the multi-SCO key is rejected.
            if (standard == LearningStandardValue.TINCAN && !singleSco)
            {
                throw new System.ArgumentException("singleSco must be true for xAPI (Tin Can) learning standard scope", "singleSco");
            }

            return val.ToString();
        }

        ///<summary>
        /// Get the LearningStandard object. NOTE -- this ignores values that aren't a LearningStandardValue enum.
        /// If getting more info is needed we need to refactor this to be less brittle.
        ///</summary>
        public static LearningStandard GetStandardFromScopeString(string scope)
        {
            int scoValue = int.Parse(scope);
            // Strips the single-SCO offset; this only round-trips while every standard value stays
            // below SingleScoOffset.
            scoValue %= SingleScoOffset;
            return new LearningStandard(scoValue);
        }

        public static bool GetSingleScoFromScopeString(string scope)
        {
            int scoValue = int.Parse(scope);
            // Any key at or above the offset counts as single-SCO, matching how GetScope builds
            // it.
            return scoValue >= SingleScoOffset;
        }
    }
}
