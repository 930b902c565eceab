/*
 * Exposes one v1 POST route: it binds the body as an LtiReporterSchema, passes it with the
 * tenant's configuration to the implementation, and returns the result as JSON.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.module
{
    /// <summary>v1 route of ILtiReporters under /{tenant}/ltiReporters.</summary>
    public partial class LtiReportersModule : NancyModule
    {
        private void RegisterRoutes()
        {
            Post["/{tenant}/ltiReporters"] = p =>
                Response.AsJson(_implementation.postLtiReporters(V1Parameters.Configuration(p, Request), this.Bind<LtiReporterSchema>()));
        }
    }
}
