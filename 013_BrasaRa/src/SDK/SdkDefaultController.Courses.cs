/*
 * Serves one page of courses: each course is joined with its audiences, departments and tags, each
 * sorted by name, then filtered by whichever optional arguments were given. The filtered rows are
 * paged with a size of 100 and shaped into CourseData, with the joined lists placed under
 * Relationships.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Extensions;

namespace BrasaRa.SDK
{
    public partial class SdkDefaultController : ApiController
    {
        /// <summary>
        /// Returns a page of courses.
        /// </summary>
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/courses")]
        public IEnumerable<CourseData> Courses(int page, int? courseId = null, DateTime? modifiedSince = null, bool? isVisibleToLearningSite = null)
        {
            // GroupJoin keeps every course even when it has no matching rows, and DefaultIfEmpty
            // then gives that course a one-entry sequence holding null instead of an empty one.
            // Each null argument switches its filter off, so calling with only page returns all
            // courses. The filters run before paging, so the page size counts only matching
            // courses.
            var courses = Database.DataContext().__ReportView_Courses_s
                .GroupJoin(Database.DataContext().__ReportView_CourseAudiences_s.OrderBy(o => o.Audience), o => o.CourseID, i => i.CourseID, (o, i) => new
                {
                    Attributes = o,
                    Audiences = i.DefaultIfEmpty()
                })
                .GroupJoin(Database.DataContext().__ReportView_CourseDepartments_s.OrderBy(o => o.Department), o => o.Attributes.CourseID, i => i.CourseID, (o, i) => new
                {
                    o.Attributes,
                    o.Audiences,
                    Departments = i.DefaultIfEmpty()
                })
                .GroupJoin(Database.DataContext().__ReportView_CourseTags_s.OrderBy(o => o.Tag), o => o.Attributes.CourseID, i => i.CourseID, (o, i) => new
                {
                    o.Attributes,
                    o.Audiences,
                    o.Departments,
                    Tags = i.DefaultIfEmpty()
                })
                .Where(o => modifiedSince == null || o.Attributes.DateEdited >= modifiedSince)
                .Where(o => courseId == null || o.Attributes.CourseID == courseId)
                .Where(o => isVisibleToLearningSite == null || o.Attributes.CourseIsVisibleToLearningSite == isVisibleToLearningSite)
                .Page(page, 100)
                .Select(o => new CourseData
                {
                    Attributes = o.Attributes,
                    Relationships = new CourseRelationships
                    {
                        Audiences = o.Audiences,
                        Departments = o.Departments,
                        Tags = o.Tags
                    }
                });

            // Select is deferred, so the projection runs only when the caller enumerates the
            // returned sequence.
            return courses;
        }
    }
}
