/*
 * Creates a registration from a POST request and answers 204 No Content. Form-encoded bodies
 * supply the registration id, package id and credit flag as form fields, while any other body is
 * model-bound into a RegistrationSchema. Both paths take the tenant from the route and the course
 * version and configuration name from the query. They turn tenant and configuration into an
 * ExternalConfiguration and pass it to the matching _implementation.postRegistrations overload.
 */
using System;
using System.IO;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        private dynamic PostRegistrations(dynamic parameters)
        {
            // The header is lowercased and compared as a whole, so only an exact form-encoded type
            // takes this branch; a value with extra parameters, such as a charset, goes to the
            // bound path instead.
            if (Request.Headers.ContentType.ToLowerInvariant() == "application/x-www-form-urlencoded")
            {
                InputStream stream = new InputStream(Request.Body);

                var tenantName = (string)NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                // When the query has no courseVersion, -1 is passed on.
                long courseVersion = -1;
                if (Request.Query.courseVersion.HasValue)
                {
                    courseVersion = Request.Query.courseVersion;
                }
                var configurationName = "";
                if (Request.Query.configuration.HasValue)
                {
                    configurationName = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                var registrationString = (string)NancyHelper.GetStringValueOrFirstValue(Request.Form.registration, "registration");
                var packageIdString = (string)NancyHelper.GetStringValueOrFirstValue(Request.Form.packageId, "packageId");
                // Credit defaults to true unless the form gives forCredit.
                var forCredit = true;
                if (Request.Form.forCredit.HasValue)
                {
                    forCredit = Request.Form.forCredit;
                }
                
                // The configuration is parsed first because both id parsers below take it as
                // input.
                ExternalConfiguration config = ExternalIdHelper.ParseExternalConfiguration(configurationName, tenantName);
                ExternalPackageId packageId =
                    ExternalIdHelper.ParseExternalPackageId(packageIdString, config, ExternalIdHelper.Mode.Other);
                // The registration id is parsed in Create mode, whereas the package id above uses
                // Other mode.
                ExternalRegistrationId registrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationString,
                    config, ExternalIdHelper.Mode.Create);

                _implementation.postRegistrations(config, courseVersion,
                    forCredit, packageId, registrationId);

                return HttpStatusCode.NoContent;
            }

            // Bind maps the request body onto RegistrationSchema; the steps after it repeat the
            // form branch's route and query handling.
            RegistrationSchema registration = this.Bind();

            var tenantNameParameter = (string)NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            long courseVersionParameter = -1;
            if (Request.Query.courseVersion.HasValue)
            {
                courseVersionParameter = Request.Query.courseVersion;
            }
            var configurationNameParameter = "";
            if (Request.Query.configuration.HasValue)
            {
                configurationNameParameter = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            ExternalConfiguration configParameter =
                ExternalIdHelper.ParseExternalConfiguration(configurationNameParameter, tenantNameParameter);
            _implementation.postRegistrations(configParameter, courseVersionParameter, registration);

            return HttpStatusCode.NoContent;
        }
    }
}
