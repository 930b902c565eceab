/*
 * Starts a course import job for a tenant, choosing between a multipart file upload and a JSON
 * request body by the request's content type. Both branches read the same inputs: the tenant route
 * value, the course query value, and optional mayCreateNewVersion and configuration query values.
 * They parse the configuration first, parse the package id against it, and return the
 * implementation's result as JSON. Only the last payload argument differs: the raw body stream or
 * the bound ImportRequestSchema.
 */
using System;
using System.Web;
using System.IO;

using TorsaNor.Engine.api.implementation;

using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util.Streaming;

using TorsaNor.Engine.api.util;

using TorsaNor.Engine.api.model;


namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule:NancyModule
    {
    private dynamic PostCoursesImportJobs(dynamic parameters) 
    { 
    // Lowercasing first makes the check case-insensitive, so "Multipart/form-data" also takes the
    // upload branch; every other content type falls to the JSON branch.
    if(Request.Headers.ContentType.ToLowerInvariant().StartsWith("multipart/")){
        // Handle request with uploaded file content    
        InputStream fileInputStream = new InputStream(Request.Body);
        
    

        
    
    
    
    
    
    
    
        string paramTenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
    
        string headerContentType = NancyHelper.GetStringValueOrFirstValue(Request.Headers.ContentType, "contentType");
    
        string paramCourse = NancyHelper.GetStringValueOrFirstValue(Request.Query.course, "course");
    
        // Defaults to false when the query value is absent; a present value goes through Nancy's
        // dynamic conversion to bool.
        bool paramMayCreateNewVersion = false;
        if (Request.Query.mayCreateNewVersion.HasValue) {
            paramMayCreateNewVersion = Request.Query.mayCreateNewVersion;
        }
    
        // An absent configuration leaves an empty string, which is still passed to the parser
        // along with the tenant.
        string paramConfiguration = "";
        if (Request.Query.configuration.HasValue) {
            paramConfiguration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
        }
    
    
    
    
    
        
            
            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(paramConfiguration,paramTenant);
            
            // The package id depends on the parsed configuration, so these two calls must stay in
            // this order.
            ExternalPackageId externalPackageId   = ExternalIdHelper.ParseExternalPackageId(paramCourse,externalConfiguration, ExternalIdHelper.Mode.Create);
            
            

            return Response.AsJson<ImportRequestResultSchema>(_implementation.postCoursesImportJobs(externalConfiguration             ,headerContentType             ,externalPackageId             ,fileInputStream            ,paramMayCreateNewVersion           ));
    } else {
        // Handle request with JSON request body
        ImportRequestSchema bodyObj = this.Bind();
    

    
    
    
    
    
    
    
    
        string paramTenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
    
        string headerContentType = NancyHelper.GetStringValueOrFirstValue(Request.Headers.ContentType, "contentType");
    
        string paramCourse = NancyHelper.GetStringValueOrFirstValue(Request.Query.course, "course");
    
        bool paramMayCreateNewVersion = false;
        if (Request.Query.mayCreateNewVersion.HasValue) {
            paramMayCreateNewVersion = Request.Query.mayCreateNewVersion;
        }
    
        string paramConfiguration = "";
        if (Request.Query.configuration.HasValue) {
            paramConfiguration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
        }
    
    
    
    
    
        
            
            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(paramConfiguration,paramTenant);
            
            ExternalPackageId externalPackageId   = ExternalIdHelper.ParseExternalPackageId(paramCourse,externalConfiguration, ExternalIdHelper.Mode.Create);
            
            

            // Same call as the upload branch, but it hands over the bound schema instead of a
            // stream.
            return Response.AsJson<ImportRequestResultSchema>(_implementation.postCoursesImportJobs(externalConfiguration             ,headerContentType             ,externalPackageId              ,bodyObj             ,paramMayCreateNewVersion           ));
    }
    }
    }
}
