/*
 * Handles a course import link request: gathers the tenant, the course and optional query values,
 * builds an external configuration and package id from them, and returns the implementation's
 * result as JSON.
 */
using System.Dynamic;
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;
using Sharpility.Extensions;
using TorsaNor.Engine;
using TorsaNor.Engine.api;
using NodaTime;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module {
    /// <summary>
    /// Courses
    ///  API that provides the ability to manage and report on courses.
    /// </summary>
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;
        
        private object GetCoursesImportLink(dynamic parameters)
        {
            string tenantName = NancyHelper.GetStringValueOrFirstValue( parameters.tenant, "tenant" );
            // The tenant comes from the route parameters, while the course id comes from the query
            // string.
            string courseId = NancyHelper.GetStringValueOrFirstValue( Request.Query.course, "course" );
            string redirectUrl = "";
            // When redirectUrl or configuration is absent from the query, it stays an empty string
            // and is passed on as one.
            if(( Request.Query.redirectUrl.HasValue )) { redirectUrl = NancyHelper.GetStringValueOrFirstValue( Request.Query.redirectUrl, "redirectUrl" ); }
            string configuration = "";
            if(( Request.Query.configuration.HasValue )) { configuration = NancyHelper.GetStringValueOrFirstValue( Request.Query.configuration, "configuration" ); }
            // Parse the tenant and course (external) ids
            ExternalConfiguration ec = ExternalIdHelper.ParseExternalConfiguration(configuration, tenantName);
            // Parsing the course id uses the configuration parsed just above, so these two calls
            // must stay in this order.
            ExternalPackageId id = ExternalIdHelper.ParseExternalPackageId(courseId, ec, ExternalIdHelper.Mode.Create);
            
            // This method sets no status other than OK.
            return Response.AsJson(_implementation.getCoursesImportLink(ec, id, redirectUrl), HttpStatusCode.OK);
        }
    }
}
