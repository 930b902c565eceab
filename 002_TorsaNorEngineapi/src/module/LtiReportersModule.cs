/*
 * Nancy module mounted at the API root plus "v1" that runs an authentication filter before its
 * routes, which use an ILtiReporters implementation.
 */
using Nancy;

using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.definition;

namespace TorsaNor.Engine.api.module {
    public partial class LtiReportersModule : NancyModule {
        private ILtiReporters _implementation = new implementation.LtiReportersImplementation();
        public LtiReportersModule() : base(NancyHelper.ApiRoot + "v1") {
            // The filter is attached to this module's Before pipeline.
            Before += p => Authentication.AuthFilter(this, p);

            RegisterRoutes();
        }
    }
}
