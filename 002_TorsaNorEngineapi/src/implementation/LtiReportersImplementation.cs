/*
 * Serves the v1 call that creates an LTI reporter. It converts the v1 reporter schema to v2,
 * passes it to a dispatch service with v1 not-found behavior, and converts the returned id schema
 * back to v1.
 */
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.implementation
{
    public class LtiReportersImplementation : ApiBaseImplementation, definition.ILtiReporters
    {
        private DispatchServiceImplementation v2Implementation = new V1NotFoundBehaviorDispatchServiceImplementation();

        public LtiReporterIdSchema postLtiReporters(ExternalConfiguration configuration, LtiReporterSchema reporterInfo)
        {
            return Conversion.LtiReporterIdSchemaConversionHelper.ToV1(v2Implementation.PostDispatchLtiReporters(configuration, Conversion.LtiReporterSchemaConversionHelper.ToV2(reporterInfo)));
        }
    }
}
