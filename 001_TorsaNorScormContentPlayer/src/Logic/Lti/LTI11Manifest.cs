/*
 * Builds a manifest for an LTI 1.1 link: it sets the learning standard, then derives package
 * properties from that standard and the given configuration.
 */
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.ScormContentPlayer.Logic.Lti
{
    public class LTI11Manifest : Manifest
    {
        public LTI11Manifest(ExternalConfiguration cfg) : base()
        {
            LearningStandard = new LearningStandard(LearningStandardValue.LTI_11);
            PackageProperties = new PackageProperties(this.LearningStandard, true, cfg);
        }
    }
}
