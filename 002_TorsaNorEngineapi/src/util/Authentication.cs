/*
 * Guards API v1 requests. It rejects the request when v1 is disabled and grants a root credential
 * when authentication checks are turned off. Otherwise it parses the Authorization header and asks
 * the integration layer whether the caller may use this method on this tenant-relative path. It
 * returns null when access is granted, a 401 response for an unparseable header, and a 403
 * response when access is denied.
 */
using Nancy;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util;
using Nancy.Extensions;
using System;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.api.util {

    public class Authentication
    {
        public static Response AuthFilter(NancyModule module, NancyContext ctx)
        {
            // Disabled v1 is signalled by throwing rather than by returning a response, so the
            // status code comes from the error handling pipeline.
            if (!ConfigurationManager.GetBaseSettings().ApiEnableV1)
            {
                throw new ForbiddenException("Api v1 is not enabled.");
            }
            if (ConfigurationManager.GetBaseSettings().ApiDoNotCheckAuthentication)
            {

                // Skipping the checks still stores a credential, so downstream code finds one
                // either way.
                CredentialContextStorage.SetCredential(Credential.BuildRootCredential("ApiDoNotCheckAuthentication"));
                return null;
            }

            
            var allowed = false;
            var hdr = ctx.Request.Headers.Authorization;
            // Strips the module path and then the tenant segment. With module path "/api/v1" and
            // request path "/api/v1/acme/courses/x", the first step gives "acme/courses/x", the
            // tenant becomes "acme", and pathParams ends as "courses/x".
            var pathParams = ctx.Request.Path.Substring(module.ModulePath.Length + 1); //+1 to account for leading slash
            string methodType = ctx.Request.Method;
            var tenantName = pathParams.Split('/')[0];
            pathParams = System.Net.WebUtility.HtmlDecode(pathParams.Substring(tenantName.Length + 1)); //+1 to account for leading slash

            // A missing configuration query parameter becomes an empty string before it is parsed
            // against the tenant.
            string configuration = module.Request.Query.configuration.HasValue ? module.Request.Query.configuration : "";
            var apiId = ExternalIdHelper.ParseExternalConfiguration(configuration, tenantName);

            string[] headerParams;
            try
            {
                headerParams = HeaderAuthentication.ParseHeader(hdr);
            }
            catch (ArgumentException e)
            {
                var message = new MessageSchema();
                message.Message = "Failed to parse authentication header: " + e.Message;
                var response = module.Response.AsJson(message);
                // The Basic challenge header tells the client to resend the request with
                // credentials.
                response.Headers.Add("WWW-Authenticate", "Basic");
                response.StatusCode = HttpStatusCode.Unauthorized;
                return response;
            }
            // The first two parsed header values are passed on along with the parsed
            // configuration, the HTTP method and the decoded path.
            allowed = Integration.Implementation.IsAllowed(headerParams[0], headerParams[1], apiId, methodType, pathParams);

            if (!allowed)
            {
                
                var resultMsg = new MessageSchema();
                resultMsg.Message = "Forbidden";

                var response = module.Response.AsJson(resultMsg);
                response.StatusCode = HttpStatusCode.Forbidden;
                return response;
            }
            
            CredentialContextStorage.SetCredential(Credential.BuildRootCredential("IsAllowed v1"));
            return null;
        }
    }
}
