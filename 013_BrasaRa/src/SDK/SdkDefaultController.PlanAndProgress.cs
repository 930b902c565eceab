using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Extensions;
using WebApiThrottle;

namespace BrasaRa.SDK
{
    public partial class SdkDefaultController : ApiController
    {
        /// <summary>
        ///     Gets information about the plan with the specified plan id.
        /// </summary>
        /// <param name="planId">
        ///     The plan id of the plan to retrieve.
        /// </param>
        /// <returns>
        ///     Information about the specified plan.
        /// </returns>
        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/plans/{planId:int}")]
        public PlanData Plan(int planId)
        {
            // Calls Plans with 1 as its first argument and this plan id, then takes the first
            // result or null. What that 1 means is set by Plans, not here.
            return Plans(1, planId).FirstOrDefault();
        }

        /// <summary>
        ///     Gets the progress for plans with the specified page id
        /// </summary>
        /// <param name="page">The page ID</param>
        /// <returns>Plan Progress information from __ReportView_PlanProgress__</returns>
        [HttpGet, Route("sdk/v{version:apiVersion}/plans/progress")]
        public object PlanProgress(int page)
        {
            // Paging is applied to the view query without a ToList first, with 100 rows per page.
            // Which page numbers are valid is decided by Page.
            return Database.DataContext().__ReportView_PlanProgress_s.Page(page, 100);
        }

        /// <summary>
        ///     Gets the course progress for plans with the specified page id
        /// </summary>
        /// <param name="page">The page ID</param>
        /// <returns>Plan Progress courses progress information from __ReportView_PlanProgressForCourses_</returns>
        [HttpGet, Route("sdk/v{version:apiVersion}/plans/progress/courses")]
        public IEnumerable<__ReportView_PlanProgressForCourses_> PlanProgressForCourses(int page)
        {
            // ToList loads every row of the view into memory before paging, so each request reads
            // the whole view; the progress endpoint above pages the query itself. Page size is
            // fixed at 100.
            return Database.DataContext().__ReportView_PlanProgressForCourses_s.ToList().Page(page, 100);
        }

        /// <summary>
        ///     Gets the course credit type progress for plans with the specified page id
        /// </summary>
        /// <param name="page">The page ID</param>
        /// <returns>Plan Progress credit type progress information from __ReportView_PlanProgressForCredits_</returns>
        [HttpGet, Route("sdk/v{version:apiVersion}/plans/progress/credits")]
        public IEnumerable<__ReportView_PlanProgressForCredits_> PlanProgressForCredits(int page)
        {
            // Like the courses endpoint, the whole credits view is materialised before Page takes
            // 100 rows.
            return Database.DataContext().__ReportView_PlanProgressForCredits_s.ToList().Page(page, 100);
        }

        /// <summary>
        ///     Gets the progress for the plan progress with the specified id
        /// </summary>
        /// <param name="planProgressId">The ID of the PlanProgress</param>
        /// <returns>Plan Progress information from __ReportView_PlanProgress__</returns>
        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/plans/progress/{planProgressID:int}")]
        public object PlanProgressDetail(int planProgressId)
        {
            // Both joins and the filter use this one context, so they form a single query.
            var lms = Database.DataContext();
            // Both GroupJoins keep plans with no course or credit rows, giving empty sequences
            // rather than dropping the plan. The filter on PlanProgressID comes after the joins,
            // and FirstOrDefault returns null when no plan progress has that ID.
            return lms.__ReportView_PlanProgress_s
                .GroupJoin(
                    lms.__ReportView_PlanProgressForCourses_s,
                    o => o.PlanProgressID,
                    i => i.PlanProgressID,
                    (o, i) => new
                    {
                        PlanProgress = o,
                        PlanProgressForCourses = i,
                    })
                .GroupJoin(
                    lms.__ReportView_PlanProgressForCredits_s,
                    o => o.PlanProgress.PlanProgressID,
                    i => i.PlanProgressID,
                    (o, i) => new
                    {
                        PlanProgress = o.PlanProgress,
                        PlanProgressForCourses = o.PlanProgressForCourses,
                        PlanProgressForCredits = i,
                    }).FirstOrDefault(p => p.PlanProgress.PlanProgressID == planProgressId);
        }
    }
}
