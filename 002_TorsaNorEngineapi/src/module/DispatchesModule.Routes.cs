/*
 * Maps each v1 dispatch route onto one call of _implementation, in the same shape as the
 * destination routes. The tenant and optional configuration query value become an
 * ExternalConfiguration first, and the dispatchId path value and any query strings or bound body
 * follow. Reads return the call's result as JSON, and writes return 204 No Content with no body.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    /// <summary>v1 routes of IDispatches under /{tenant}/dispatches (the dispatch zip is ZipModule's).</summary>
    public partial class DispatchesModule : NancyModule
    {
        private void RegisterRoutes()
        {
            Get["/{tenant}/dispatches"] = p =>
            {
                var configuration = V1Parameters.Configuration(p, Request);
                // A courseId query value narrows by course only when it is present and non-empty;
                // OptionalCourse parses it against the same configuration, and otherwise null is
                // passed.
                return Response.AsJson(_implementation.getDispatches(configuration, V1Parameters.OptionalCourse(Request, configuration),
                    V1Parameters.Optional(Request, "more"), V1Parameters.Optional(Request, "since")));
            };
            Post["/{tenant}/dispatches"] = p =>
            {
                _implementation.postDispatches(V1Parameters.Configuration(p, Request), this.Bind<DispatchListSchema>());
                return HttpStatusCode.NoContent;
            };
            Delete["/{tenant}/dispatches"] = p =>
            {
                // Without an id query value, the call receives null.
                _implementation.deleteDispatches(V1Parameters.Configuration(p, Request), V1Parameters.Optional(Request, "id"));
                return HttpStatusCode.NoContent;
            };
            // The dispatchId comes from the path capture; the configuration comes from the same
            // tenant and query parsing as every other route.
            Get["/{tenant}/dispatches/{dispatchId}"] = p =>
                Response.AsJson(_implementation.getDispatch(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId")));
            Put["/{tenant}/dispatches/{dispatchId}"] = p =>
            {
                _implementation.putDispatch(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId"), this.Bind<DispatchSchema>());
                return HttpStatusCode.NoContent;
            };
            Delete["/{tenant}/dispatches/{dispatchId}"] = p =>
            {
                _implementation.deleteDispatch(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId"));
                return HttpStatusCode.NoContent;
            };
            Get["/{tenant}/dispatches/{dispatchId}/enabled"] = p =>
                Response.AsJson(_implementation.getDispatchEnabled(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId")));
            // The enabled flag arrives as a bare JSON boolean body, read by Bind<bool>.
            Put["/{tenant}/dispatches/{dispatchId}/enabled"] = p =>
            {
                _implementation.putDispatchEnabled(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId"), this.Bind<bool>());
                return HttpStatusCode.NoContent;
            };
            // Unlike the destination count, this result is serialized as returned, with no
            // IntegerResultSchema wrapper.
            Get["/{tenant}/dispatches/{dispatchId}/registrationCount"] = p =>
                Response.AsJson(_implementation.getDispatchRegistrationCount(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId")));
            Delete["/{tenant}/dispatches/{dispatchId}/registrationCount"] = p =>
            {
                _implementation.deleteDispatchRegistrationCount(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId"));
                return HttpStatusCode.NoContent;
            };
            Get["/{tenant}/dispatches/{dispatchId}/lti"] = p =>
                Response.AsJson(_implementation.getDispatchLti(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId")));
            // Seven optional, lowercase query values are passed by position, so their order here
            // must match the parameters of getDispatchLaunchPage, and each is null when absent.
            // For example, a query of only learnerid=42 yields null for every argument but
            // learnerid, the third.
            Get["/{tenant}/dispatches/{dispatchId}/launchPage"] = p =>
                Response.AsJson(_implementation.getDispatchLaunchPage(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.dispatchId, "dispatchId"),
                    V1Parameters.Optional(Request, "dispatchtype"), V1Parameters.Optional(Request, "fname"), V1Parameters.Optional(Request, "learnerid"),
                    V1Parameters.Optional(Request, "lname"), V1Parameters.Optional(Request, "pipeurl"), V1Parameters.Optional(Request, "redirecturl"),
                    V1Parameters.Optional(Request, "regid")));
        }
    }
}
