using System;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.definition
{
    /// <summary>
    /// API v1 contract of LtiReportersImplementation (the v1 model's schemas).
    /// </summary>
    public interface ILtiReporters
    {
        LtiReporterIdSchema postLtiReporters(ExternalConfiguration configuration, LtiReporterSchema reporterInfo);
    }
}
