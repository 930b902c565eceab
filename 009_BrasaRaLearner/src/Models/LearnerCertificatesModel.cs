/*
 * Builds a paged, display-ready list of the current user's issued certificates and lets them be
 * downloaded. GetCertificates filters the user's CertificatesIssueds rows by a date window, a
 * search text and requested source kinds. The constructor orders that query newest first, maps
 * each row into a CertificateIssued using GetSource, GetSourceTitle, GetSourceUrl and
 * GetSourceCompletionDate, then pages it. DownloadCertificates either reuses the same filter or
 * takes an explicit ID list limited to the current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.Learner.Models
{
    public class LearnerCertificatesModel
    {
        public IEnumerable<CertificateIssued> Certificates;

        /// <summary>
        /// Page is 1-based and paging runs after ordering and projection: page 3 with pageSize 20
        /// skips 40 rows and takes the next 20. Certificates stays a deferred sequence, so the
        /// query runs when it is enumerated.
        /// </summary>
        public LearnerCertificatesModel(List<string> sources, DateTime? startDate, DateTime? endDate, string searchText, int page, int pageSize)
        {
            var currentUserTimeZone = SSTimeZone.Get(User.GetCurrentUser(true).TimeZoneID);
            var certificates = GetCertificates(sources, startDate, endDate, searchText).OrderByDescending(c => c.DateSent);
            Certificates = certificates.Select(c => new CertificateIssued
            {
                Id = c.ID,
                DateSent = TimeZoneUtils.ToLocalTime(currentUserTimeZone, c.DateSent).ToString("MMM d, yyyy h:mm tt"),
                SourceTitle = GetSourceTitle(c),
                SourceUrl = GetSourceUrl(c),
                CertificateName = (c.ResourceID != null ? c.Resource.DisplayName : c.Certificate.Name),
                Source = GetSource(c).ToString(),
                CompletionDate = GetSourceCompletionDate(c, currentUserTimeZone),
            }).Skip((page - 1) * pageSize).Take(pageSize);
        }

        /// <summary>
        /// Dates here are already formatted strings in the viewer's local time, for example "Mar 5,
        /// 2024 3:07 PM".
        /// </summary>
        public class CertificateIssued
        {
            public int Id;
            public string DateSent;
            public string UserFullName;
            public string SourceTitle;
            public string SourceUrl;
            public string CertificateName;
            public string Source;
            public string CompletionDate;
        }

        private static IQueryable<CertificatesIssued> GetCertificates(List<string> sources, DateTime? startDate, DateTime? endDate, string searchText)
        {
            var currentUser = User.GetCurrentUser(true);
            var timeZoneID = currentUser.TimeZoneID;
            // When no dates are given, the window runs from one year before now to one year after
            // now, taken as user-local time.
            var adjustedStartDate = startDate ?? DateTime.Now.AddYears(-1);
            var adjustedEndDate = endDate ?? DateTime.Now.AddYears(1);
            adjustedStartDate = TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(timeZoneID), adjustedStartDate);
            adjustedEndDate = TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(timeZoneID), adjustedEndDate);
            // The end date is converted to UTC first and then moved to the last second of that
            // day, because the filter below uses a strict less-than. An end at midnight becomes
            // 23:59:59 the same day. The extension is skipped when the end equals the value
            // derived from DateTime.MaxValue.
            if (adjustedEndDate != DateTime.MaxValue.ToDateTime(DateTime.MaxValue).Date)
            {
                adjustedEndDate = adjustedEndDate.AddDays(1).AddSeconds(-1);
            }
            // A null or empty search becomes "", which every Contains matches, so no text
            // filtering happens.
            searchText = string.IsNullOrEmpty(searchText) ? "" : searchText.ToLower();
            // Source tags combine with OR, and an empty list keeps every row. "course" only
            // matches courses with no calendar event, so a course taken through an event counts
            // only under "event".
            return Database.DataContext().CertificatesIssueds
                .Where(c => c.UserID == currentUser.ID)
                .Where(c => c.DateSent > adjustedStartDate && c.DateSent < adjustedEndDate)
                .Where(c => c.Certificate.Name.ToLower().Contains(searchText) ||
                            c.TrainingCourse.Title.ToLower().Contains(searchText) ||
                            c.CalendarEvent.Title.ToLower().Contains(searchText) ||
                            c.Resource.DisplayName.ToLower().Contains(searchText) ||
                            c.AdhocCompletion.Title.ToLower().Contains(searchText) ||
                            c.LearningPlanEnrolledUserPeriod.LearningPlanEnrolledUser.LearningPlan.Name.ToLower().Contains(searchText))
                .Where(c => !sources.Any()
                            || sources.Contains("event") && c.CalendarEventID != null
                            || sources.Contains("course") && c.TrainingCourseID != null && c.CalendarEventID == null
                            || sources.Contains("adhoc") && c.AdhocCompletionID != null
                            || sources.Contains("plan") && c.LearningPlanEnrolledUserPeriodID != null
                       );
        }
        
        /// <summary>
        /// Checks run in order and the first match wins. A row with both an event and a plan period
        /// returns "e". A course that fails both instructor-led checks falls through to "v".
        /// </summary>
        private static string GetSource(CertificatesIssued c)
        {
            if (c.Resource != null) return "o"; //Online 
            if (c.AdhocCompletionID != null) return "o"; // Online
            if (c.CalendarEventID != null) return "e"; //Event
            if (c.LearningPlanEnrolledUserPeriodID != null) return "p";  //Plan
            if (c.TrainingCourseID != null && c.TrainingCourse.InstructorLed == true && c.TrainingCourse.ELearningContent == false) return "i"; //Instructor-led classroom
            if (c.TrainingCourseID != null && c.TrainingCourse.InstructorLed == true && c.TrainingCourse.ELearningContent == true) return "b"; // Blend
            return "v"; // Online via LMS
        }

        /// <summary>
        /// A plan period takes precedence over every other link. An ad hoc title is prefixed with
        /// "PlanName - " when it belongs to a plan. A course title such as "ABC-101: Title" is
        /// built only for SCORM or override completions; otherwise the result is "".
        /// </summary>
        private static string GetSourceTitle(CertificatesIssued c)
        {
            if (c.LearningPlanEnrolledUserPeriodID != null)
            {
                return c.LearningPlanEnrolledUserPeriod.LearningPlanEnrolledUser.LearningPlan.Name;
            }
            if (c.AdhocCompletionID != null)
            {
                var sourceTitle = "";
                if (c.AdhocCompletion.LearningPlanID != null)
                    sourceTitle += c.AdhocCompletion.LearningPlan.Name + " - ";
                sourceTitle += !string.IsNullOrEmpty(c.AdhocCompletion.Title) ? c.AdhocCompletion.Title : "External Activity Attachment";
                return sourceTitle;
            }
            if (c.CalendarEventID != null)
            {
                return c.CalendarEvent.Title;
            }
            if (c.Scorm_SS_CompletionID != null || c.TrainingCourseCompletionOverrideID != null)
            {
                return c.TrainingCourse.Prefix + "-" + c.TrainingCourse.Number + ": " + c.TrainingCourse.Title;
            }
            return "";
        }

        /// <summary>
        /// Uses the first source present, in this order: event start time, ad hoc award date, SCORM
        /// completion date, then override date. If none applies, for example a plan-only
        /// certificate, it returns "" instead of a date.
        /// </summary>
        private static string GetSourceCompletionDate(CertificatesIssued c, SSTimeZone tz)
        {
            DateTime? completionDate = null;
            if (c.CalendarEventID != null)
            {
                completionDate = c.CalendarEvent.StartTime;
            }
            else if (c.AdhocCompletionID != null)
            {
                completionDate = c.AdhocCompletion.DateAwarded;
            }
            else if (c.Scorm_SS_CompletionID != null)
            {
                completionDate = c.Scorm_SS_Completion.Completion_date;
            }
            else if (c.TrainingCourseCompletionOverrideID != null)
            {
                completionDate = c.TrainingCourseCompletionOverride.Date;
            }

            return !completionDate.HasValue ? "" : TimeZoneUtils.ToLocalTime(tz, completionDate.Value).ToString("MMM d, yyyy h:mm tt");
        }

        /// <summary>
        /// Returns a relative path. For a resource certificate with no ad hoc completion, the
        /// null-conditional yields just "plans/".
        /// </summary>
        private static string GetSourceUrl(CertificatesIssued c)
        {
            if (c.LearningPlanEnrolledUserPeriodID != null)
            {
                return "plans/" + c.LearningPlanEnrolledUserPeriod.LearningPlanEnrolledUser.LearningPlanID;
            }
            if (c.ResourceID != null || c.AdhocCompletionID != null)
            {
                return "plans/" + c.AdhocCompletion?.LearningPlanID;
            }
            if (c.CalendarEventID != null)
            {
                return "event?id=" + c.CalendarEventID;
            }
            if (c.Scorm_SS_CompletionID != null || c.TrainingCourseCompletionOverrideID != null)
            {
                return "courses/" + c.TrainingCourseID;
            }
            return "";
        }

        /// <summary>
        /// With allSelected the ID list is ignored and the full current filter is downloaded.
        /// Otherwise only the listed IDs that belong to the current user are downloaded.
        /// </summary>
        public static async Task<HttpResponseMessage> DownloadCertificates(List<int> certificateIds, List<string> sources,
            DateTime? startDate = null, DateTime? endDate = null, string searchText = "", bool allSelected = false)
        {
            var dc = Database.DataContext();
            if (!allSelected)
            {
                var currentUser = User.GetCurrentUser(true);
                return await BrasaRa.DataObjects.Certificates.DownloadCertificates(dc.CertificatesIssueds.Where(c => c.UserID == currentUser.ID && certificateIds.Contains(c.ID)).ToList());
            }
            else
            {
                return await BrasaRa.DataObjects.Certificates.DownloadCertificates(GetCertificates(sources, startDate, endDate, searchText).ToList());
            }
        }
    }
}
