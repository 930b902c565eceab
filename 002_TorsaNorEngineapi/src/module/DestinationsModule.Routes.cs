/*
 * Maps each v1 destination route onto one call of _implementation. Every route first turns the
 * tenant path value and the optional configuration query value into an ExternalConfiguration
 * through V1Parameters.Configuration. It then adds the path's destinationId, optional query
 * strings or a bound body as the call needs. Reads serialize the call's result with
 * Response.AsJson, while writes answer 204 No Content, so a client gets no body from them.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    /// <summary>v1 routes of IDestinations under /{tenant}/destinations (the dispatch zip is ZipModule's).</summary>
    public partial class DestinationsModule : NancyModule
    {
        private void RegisterRoutes()
        {
            Get["/{tenant}/destinations"] = p =>
            {
                // The configuration is kept in a local because OptionalCourse needs it to parse
                // courseId; a missing or empty courseId gives null rather than a parsed id.
                var configuration = V1Parameters.Configuration(p, Request);
                // The more and since values are passed as raw strings, or null when absent; this
                // layer does no parsing or checking of either.
                return Response.AsJson(_implementation.getDestinations(configuration, V1Parameters.OptionalCourse(Request, configuration),
                    V1Parameters.Optional(Request, "more"), V1Parameters.Optional(Request, "since")));
            };
            Post["/{tenant}/destinations"] = p =>
            {
                // C# evaluates arguments left to right, so the configuration is parsed before Bind
                // reads the body; a failure there stops the call before any binding happens.
                _implementation.postDestinations(V1Parameters.Configuration(p, Request), this.Bind<DestinationListSchema>());
                return HttpStatusCode.NoContent;
            };
            Delete["/{tenant}/destinations"] = p =>
            {
                // The id query value is optional and reaches deleteDestinations as null when the
                // query lacks it.
                _implementation.deleteDestinations(V1Parameters.Configuration(p, Request), V1Parameters.Optional(Request, "id"));
                return HttpStatusCode.NoContent;
            };
            Get["/{tenant}/destinations/{destinationId}"] = p =>
                Response.AsJson(_implementation.getDestination(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId")));
            Put["/{tenant}/destinations/{destinationId}"] = p =>
            {
                _implementation.putDestination(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId"), this.Bind<DestinationSchema>());
                return HttpStatusCode.NoContent;
            };
            Delete["/{tenant}/destinations/{destinationId}"] = p =>
            {
                _implementation.deleteDestination(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId"));
                return HttpStatusCode.NoContent;
            };
            Get["/{tenant}/destinations/{destinationId}/dispatches"] = p =>
                Response.AsJson(_implementation.getDestinationDispatches(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId"),
                    V1Parameters.Optional(Request, "more"), V1Parameters.Optional(Request, "since")));
            Delete["/{tenant}/destinations/{destinationId}/dispatches"] = p =>
            {
                _implementation.deleteDestinationDispatches(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId"));
                return HttpStatusCode.NoContent;
            };
            Post["/{tenant}/destinations/{destinationId}/dispatches/enabled"] = p =>
            {
                // The body binds to a bare boolean rather than to a schema object.
                _implementation.postDestinationDispatchesEnabled(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId"), this.Bind<bool>());
                return HttpStatusCode.NoContent;
            };
            Post["/{tenant}/destinations/{destinationId}/dispatches/registrationInstancing"] = p =>
            {
                _implementation.postDestinationDispatchesRegistrationInstancing(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId"), this.Bind<bool>());
                return HttpStatusCode.NoContent;
            };
            // The integer count is wrapped in IntegerResultSchema, so the JSON is an object with a
            // Result member rather than a bare number.
            Get["/{tenant}/destinations/{destinationId}/dispatches/registrationCount"] = p =>
                Response.AsJson(new IntegerResultSchema { Result = _implementation.getDestinationDispatchesRegistrationCount(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId")) });
            Delete["/{tenant}/destinations/{destinationId}/dispatches/registrationCount"] = p =>
            {
                _implementation.deleteDestinationDispatchesRegistrationCount(V1Parameters.Configuration(p, Request), NancyHelper.GetStringValueOrFirstValue(p.destinationId, "destinationId"));
                return HttpStatusCode.NoContent;
            };
        }
    }
}
