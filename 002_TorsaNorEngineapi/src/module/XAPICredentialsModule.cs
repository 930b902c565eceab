/*
 * Serves five HTTP routes for a tenant's xAPI credentials under the API root plus "v1": replace
 * one, list them, delete one, fetch one and create one. Each handler reads the tenant route
 * segment and the optional "configuration" query value, and passes both to ExternalIdHelper to
 * build an ExternalConfiguration. It then hands that context, along with any id, body or paging
 * values, to the IXAPICredentials implementation. It turns the result into a status code or a JSON
 * body. The authentication filter is registered as a Before hook, so it runs ahead of every one of
 * these routes.
 */
namespace TorsaNor.Engine.api.module
{

    using System;
    using Nancy;
    using Nancy.ModelBinding;
    using definition;
    using model;
    using util;
    using TorsaNor.ScormContentPlayer.Logic;

    public class XAPICredentialsModule : NancyModule
    {
        #region Private Properties

        /// <summary>
        /// Gets the implementation
        /// </summary>
        private IXAPICredentials _implementation { get; set; } = new implementation.XAPICredentialsImplementation();

        #endregion Private Properties

        #region Constructors and Destructors

        /// <summary>
        /// Registers the xAPI credentials routes behind the authentication filter
        /// </summary>
        public XAPICredentialsModule()
            : base(NancyHelper.ApiRoot + "v1")
        {
            // In Nancy, a non-null response from a Before hook ends the request before the matched
            // route runs.
            Before += p => Authentication.AuthFilter(this, p);

            Put["/{tenant}/xapiCredentials/{xapiCredentialsId}"] = parameters =>
            {
                // The request body is bound onto the schema before any route or query values are
                // read.
                XapiCredentialsSchema entityBody = this.Bind();
                String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                String xapiCredentialsId = NancyHelper.GetStringValueOrFirstValue(parameters.xapiCredentialsId, "xapiCredentialsId");
                // When the query value is absent, it defaults to an empty string, so the parse
                // call below never receives null.
                String configuration = "";
                if (Request.Query["configuration"].HasValue)
                {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                // This context, built from the configuration and the tenant, is what scopes every
                // implementation call in this module.
                ExternalConfiguration context = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
                // The implementation's numeric result is cast straight to Nancy's HttpStatusCode,
                // so it becomes the response status with no body.
                return (Nancy.HttpStatusCode)_implementation.putXapiCredentials(context, entityBody, xapiCredentialsId);
            };

            Get["/{tenant}/xapiCredentials"] = parameters =>
            {
                String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

                String configuration = "";
                if (Request.Query["configuration"].HasValue)
                {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }

                // When "since" is absent, it stays an empty string rather than null.
                String since = "";
                if (Request.Query["since"].HasValue)
                {
                    since = NancyHelper.GetStringValueOrFirstValue(Request.Query.since, "since");
                }

                // When "more" is absent, it likewise stays an empty string.
                String more = "";
                if (Request.Query["more"].HasValue)
                {
                    more = NancyHelper.GetStringValueOrFirstValue(Request.Query.more, "more");
                }


                ExternalConfiguration context = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
                // The list call takes "more" before "since", the reverse of the order they are
                // read in. The result is serialised as XapiCredentialsListSchema with status 200.
                return this.Response.AsJson<XapiCredentialsListSchema>(_implementation.getXapiCredentials(context, more, since), HttpStatusCode.OK);
            };


            Delete["/{tenant}/xapiCredentials/{xapiCredentialsId}"] = parameters =>
            {
                String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                String xapiCredentialsId = NancyHelper.GetStringValueOrFirstValue(parameters.xapiCredentialsId, "xapiCredentialsId");
                String configuration = "";
                if (Request.Query["configuration"].HasValue)
                {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                ExternalConfiguration context = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
                // The implementation's result is not used. The route replies 204 whenever this
                // call returns without throwing.
                _implementation.deleteXapiCredentials(context, xapiCredentialsId);
                return HttpStatusCode.NoContent;
            };

            Get["/{tenant}/xapiCredentials/{xapiCredentialsId}"] = parameters =>
            {
                String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                String xapiCredentialsId = NancyHelper.GetStringValueOrFirstValue(parameters.xapiCredentialsId, "xapiCredentialsId");
                String configuration = "";
                if (Request.Query["configuration"].HasValue)
                {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                ExternalConfiguration context = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
                // This uses the id overload of getXapiCredentials, as opposed to the paging
                // overload used by the list route.
                return this.Response.AsJson<XapiCredentialsSchema>(_implementation.getXapiCredentials(context, xapiCredentialsId), HttpStatusCode.OK);
            };

            Post["/{tenant}/xapiCredentials"] = parameters =>
            {
                // The create body uses its own post schema, and the route carries no id.
                XapiCredentialsPostSchema entityBody = this.Bind();
                String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

                String configuration = "";
                if (Request.Query["configuration"].HasValue)
                {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }

                ExternalConfiguration context = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
                // The implementation's StringResultSchema is returned as JSON with status 200.
                return this.Response.AsJson<StringResultSchema>(_implementation.postXapiCredentials(context, entityBody), HttpStatusCode.OK);
            };
        }
        #endregion
    }

}
