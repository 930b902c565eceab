/*
 * Handles a PUT that applies one setting to a course. It binds the request body as the setting,
 * reads setting, course and tenant ids from the route and optional version and configuration
 * values from the query, turns them into external configuration and package ids, and hands
 * everything to the shared course implementation.
 */
using System;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

private Object PutCourseConfiguration(dynamic parameters) {
    SettingSchema body = this.Bind ();
    string settingId = NancyHelper.GetStringValueOrFirstValue (parameters.settingId, "settingId");
    string courseId = NancyHelper.GetStringValueOrFirstValue (parameters.courseId, "courseId");
    string tenant = NancyHelper.GetStringValueOrFirstValue (parameters.tenant, "tenant");
    // -1 is passed on unchanged when the query carries no version.
    long version = -1;
    if (Request.Query.version.HasValue) {
        version = Request.Query.version;
    }
    var configuration = "";
    if (Request.Query.configuration.HasValue) {
        configuration = NancyHelper.GetStringValueOrFirstValue (Request.Query.configuration, "configuration");
    }
    // The configuration must be parsed first, because the package id parse below depends on it.
    ExternalConfiguration extConfiguration = ExternalIdHelper.ParseExternalConfiguration (configuration, tenant);
    ExternalPackageId extPackageId = ExternalIdHelper.ParseExternalPackageId (courseId, extConfiguration, ExternalIdHelper.Mode.Resource);
    _implementation.putCourseConfiguration(extConfiguration, extPackageId, body, settingId, version);

    // Success is reported as 204 with no response body.
    return HttpStatusCode.NoContent;
}
    }
}
