/*
 * Serves a versioned GET endpoint for SDK clients that returns one page of plans, each with its
 * audiences, courses, departments and tags. The class attributes set the API version, throttle
 * requests through WebApiThrottle and add license and OAuth2 checks for the SDK API service.
 */
using Microsoft.Web.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using WebApiThrottle;
using BrasaRa.DataObjects.Attributes.FilterAttributes;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.OAuth2;
using System.Web;

namespace BrasaRa.SDK
{
    [ApiVersion("1.0")]
    [EnableThrottling(PerSecond = 1)]
    [RequireSdkLicense]
    [RequireOAuth2(ServiceTypes.SdkApi)]
    public partial class SdkDefaultController : ApiController
    {
        /// <summary>
        /// Each filter argument left null imposes no restriction, so a request with only page
        /// returns every plan, paged.
        /// </summary>
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/plans")]
        public IEnumerable<PlanData> Plans(int page, int? planId = null, DateTime? modifiedSince = null, bool? learnersCanOptIn = null)
        {
            // Every call gets its own data context from Database.DataContext.
            DataContext d = Database.DataContext();

            // Each GroupJoin attaches, by PlanID, the plan's related rows as a sorted group;
            // courses sort by display sequence, then prefix, number and title. The three filters
            // run after the joins and before paging, so the page holds only matching plans. Page
            // takes the requested page number with a default count of 100, and only the paged rows
            // are shaped into PlanData.
            return d.__ReportView_Plans_s
                    .GroupJoin(d.__ReportView_PlanAudiences_s.OrderBy(o => o.Audience), o => o.PlanID, i => i.PlanID, (o, i) => new { Attributes = o, Audiences = i }).DefaultIfEmpty()
                    .GroupJoin(d.__ReportView_PlanCourses_s.OrderBy(o => o.DisplaySequenceNumber).ThenBy(o => o.Prefix).ThenBy(o => o.Number).ThenBy(o => o.Title), o => o.Attributes.PlanID, i => i.PlanID, (o, i) => new { o.Attributes, o.Audiences, Courses = i }).DefaultIfEmpty()
                    .GroupJoin(d.__ReportView_PlanDepartments_s.OrderBy(o => o.Department), o => o.Attributes.PlanID, i => i.PlanID, (o, i) => new { o.Attributes, o.Audiences, o.Courses, Departments = i }).DefaultIfEmpty()
                    .GroupJoin(d.__ReportView_PlanTags_s.OrderBy(o => o.Tag), o => o.Attributes.PlanID, i => i.PlanID, (o, i) => new { o.Attributes, o.Audiences, o.Courses, o.Departments, Tags = i }).DefaultIfEmpty()
                    .Where(p => modifiedSince == null || p.Attributes.DateEdited >= modifiedSince)
                    .Where(p => learnersCanOptIn == null || p.Attributes.LearnersCanOptIn == learnersCanOptIn)
                    .Where(p => (planId == null || p.Attributes.PlanID == planId))
                    .Page(page, defaultCount: 100)
                    .Select(o => new PlanData
                    {
                        Attributes = o.Attributes,

                        Relationships = new PlanRelationships
                        {
                            Audiences = o.Audiences,
                            Courses = o.Courses,
                            Departments = o.Departments,
                            Tags = o.Tags
                        }
                    });
        }
    }
}
