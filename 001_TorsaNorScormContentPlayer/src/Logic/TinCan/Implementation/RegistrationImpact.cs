/*
 * Holds two flags, summary update and impact, that callers set; a new instance starts with both
 * false.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
    public class RegistrationImpact {
        public bool HasSummaryUpdate { get; set; }
        public bool HasImpact { get; set; }
        public RegistrationImpact() {
            HasSummaryUpdate = false;
            HasImpact = false;
        }
    }
}
