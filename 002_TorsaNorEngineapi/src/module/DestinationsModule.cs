/*
 * Nancy module mounted at the API root plus "v1" that runs an authentication filter before its
 * routes, which use an IDestinations implementation.
 */
using Nancy;

using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.definition;

namespace TorsaNor.Engine.api.module {
    public partial class DestinationsModule : NancyModule {
        private IDestinations _implementation = new implementation.DestinationsImplementation();
        public DestinationsModule() : base(NancyHelper.ApiRoot + "v1") {
            // The filter is attached to this module's Before pipeline.
            Before += p => Authentication.AuthFilter(this, p);

            RegisterRoutes();
        }
    }
}
