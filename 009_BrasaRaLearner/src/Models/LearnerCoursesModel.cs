/*
 * Builds one page of the learner course catalogue for the signed-in user, along with the filter
 * lists shown beside it. The constructor first sets a resources warning flag, then fills the
 * sponsor, audience, tag and course-type filters from a three-table DataSet, and finally loads the
 * courses. GetFilteredCourses opens a data context and hands it to GetCourses. GetCourses starts
 * from the base query of active courses visible to the user's audiences, narrows it by each
 * non-empty filter, then sorts and pages it. It then turns the rows into Course objects, reading
 * pending evaluations for the page in a single batched query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NinjaNye.SearchExtensions;
using BrasaRa.DataObjects;
using static BrasaRa.DataObjects.Resources;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.DataObjects.Entities;
using TrainingCourse = BrasaRa.DataObjects.Entities.TrainingCourse;
using EvaluationSubmission = BrasaRa.DataObjects.Entities.EvaluationSubmission;

namespace BrasaRa.Learner.Models
{
    public class LearnerCoursesModel
    {
        public List<Course> Courses;
        public List<FilterItem> AudienceFilters;
        public List<FilterItem> SponsorFilters;
        public List<FilterItem> TagFilters;
        public List<FilterItem> CourseTypeFilters;

        /// <summary>
        /// Set to true only when the user is an administrator, learning-site resources are disabled
        /// in configuration, and at least one resource exists.
        /// </summary>
        public bool ShowResourcesWarning = false;

        /// <summary>
        /// A flattened row for the course list, filled only by the projection at the end of
        /// GetCourses.
        /// </summary>
        public class Course
        {
            public int ID;
            public string Prefix;
            public int Number;
            public string Title;
            public string FullTitle;
            /// <summary>
            /// True when the current user has a completion record with Complete status for this
            /// course; other users' completions are ignored.
            /// </summary>
            public bool Completed;
            public TrainingCourseRatings.RatingInfo RatingInfo;
            public bool IsFeedbackDesired;
            public int Duration;
            /// <summary>
            /// Hour, minute and second parts with zero parts dropped, e.g. 3725 seconds gives "1h
            /// 2m 5s", 300 seconds gives " 0h 5m 0s" trimmed to "5m", and 0 seconds gives an empty
            /// string.
            /// </summary>
            public string FormattedDuration;
            public bool ELearningContent;
            public bool HasGenericContent;
            public bool InstructorLed;
            public bool IsAssessment;
            /// <summary>
            /// Single-letter code where assessment wins first ("a"), then both e-learning and
            /// instructor-led ("b"), then e-learning only ("v"), otherwise "i".
            /// </summary>
            public string TypeId;
            public int ThirdPartyProfileID;
            /// <summary>
            /// Keeps the stored URL when the third-party profile ID is 0, the URL is already set,
            /// or the course has no resources; otherwise it points to the resource viewer for the
            /// first linked resource.
            /// </summary>
            public string ThirdPartyUrl;
            public DateTime DateCreated;
            public DateTime DateEdited;
            public string DateCreatedLocalized;
            public string DateEditedLocalized;
            /// <summary>
            /// ID of a to-do evaluation for this user and course dated within the last 24 hours;
            /// stays null when course ratings are disabled or none match.
            /// </summary>
            public int? PendingEvaluationSubmissionID;
            public List<Department> Departments;
            public List<ResourceListItem> Resources;
        }

        public class Department
        {
            public int Id;
            public string Name;
            public string ColorCode;
        }

        /// <summary>
        /// Filters are filled before courses, and both rely on the current user; courseTypes must
        /// be non-null because PopulateFilters calls Count on it.
        /// </summary>
        public LearnerCoursesModel(List<int> courseTypes, List<int> sponsors, List<int> tags, List<int> audiences, List<int> credits, string searchText, string sort, string order, int pageSize, int page = 1)
        {
            User currentUser = User.GetCurrentUser();
            SystemConfiguration config = new SystemConfiguration();

            if (BrasaRa.DataObjects.UserRole.userIsAdministrator() && !config.isEnabledLearningSiteResources && Database.DataContext().Resources.Any())
            {
                ShowResourcesWarning = true;
            }

            PopulateFilters(currentUser.ID, courseTypes,searchText, sponsors, tags, audiences);
            Courses = GetFilteredCourses(courseTypes,sponsors, audiences, tags, credits, searchText, pageSize, page, sort, order);
        }

        public void PopulateFilters(int userID, List<int> courseTypes, string searchText, List<int> selectedSponsors, List<int> selectedTags, List<int> selectedAudiences)
        {
            TrainingCourses tc = new TrainingCourses();
            // The e-learning-only flag is true only when exactly one course type is selected and
            // it is ELearning; e.g. [ELearning, Assessment] passes false.
            System.Data.DataSet ds = tc.RetrieveTrainingCourseFiltersForLearner(userID, courseTypes.Count()==1 && courseTypes[0]==(int)DataObjects.TrainingCourse.TrainingCourseType.ELearning,
                                                                                searchText:searchText, selectedTags: selectedTags, selectedAudiences: selectedAudiences, selectedSponsors: selectedSponsors);

            SponsorFilters = new List<FilterItem>();
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Tables are expected in a fixed order (0 Department, 1 Audience, 2 Tag), and only
                // the first row's FilterType is checked; an empty table leaves its list empty
                // instead of throwing.
                if (ds.Tables[0].Rows[0]["FilterType"].ToString() != "Department") { throw new Exception("retrieved filter type is invalid"); };
                SponsorFilters = (from DataRow row in ds.Tables[0].Rows
                                  select new FilterItem()
                                  {
                                      // Converts the ID with -1 as the fallback value passed to
                                      // ToInt.
                                      Id = ExtensionMethods.ToInt(row["ID"], -1),
                                      Text = row["Name"].ToString(),
                                      Color = row["ColorCode"].ToString()
                                  }
                            ).ToList();
            }

            AudienceFilters = new List<FilterItem>();
            if (ds.Tables[1].Rows.Count > 0)
            {
                if (ds.Tables[1].Rows[0]["FilterType"].ToString() != "Audience") { throw new Exception("retrieved filter type is invalid"); };
                AudienceFilters = (from DataRow row in ds.Tables[1].Rows
                                   select new FilterItem()
                                   {
                                       Id = ExtensionMethods.ToInt(row["ID"], -1),
                                       Text = row["Name"].ToString()
                                   }
                            ).ToList();
            }

            TagFilters = new List<FilterItem>();
            if (ds.Tables[2].Rows.Count > 0)
            {
                if (ds.Tables[2].Rows[0]["FilterType"].ToString() != "Tag") { throw new Exception("retrieved filter type is invalid"); };
                TagFilters = (from DataRow row in ds.Tables[2].Rows
                              select new FilterItem()
                              {
                                  Id = ExtensionMethods.ToInt(row["ID"], -1),
                                  Text = row["Name"].ToString()
                              }
                            ).ToList();
            }

            // A fixed list of three choices, with no database read; the combined Both type is not
            // offered here even though GetCourses handles it.
            CourseTypeFilters = new List<FilterItem>()
            {
                new FilterItem{ Id=(int)DataObjects.TrainingCourse.TrainingCourseType.ELearning, Text=DataUtils.GetGlobalResource("Video")},
                new FilterItem{ Id=(int)DataObjects.TrainingCourse.TrainingCourseType.InstructorLed, Text=DataUtils.GetGlobalResource("InstructorLed")},
                new FilterItem{ Id=(int)DataObjects.TrainingCourse.TrainingCourseType.Assessment, Text=DataUtils.GetGlobalResource("Assessment")}
            };
        }

        /// <summary>
        /// With the defaults, page 1 and a page size of Int32.MaxValue return every match. The
        /// context is disposed on return, which is why GetCourses must materialize everything it
        /// needs with ToList first.
        /// </summary>
        public static List<Course> GetFilteredCourses(List<int> courseTypes, List<int> selectedSponsorFilterIDs, List<int> selectedAudienceFilterIDs,
            List<int> selectedTagFilterIDs, List<int> selectedCreditFilterIDs, string searchText, int pageSize = Int32.MaxValue, int page = 1, string sort = "", string order = "")
        {
            using (DataContext dc = Database.DataContext())
            {
                return GetCourses(courseTypes, selectedSponsorFilterIDs, selectedAudienceFilterIDs, selectedTagFilterIDs, selectedCreditFilterIDs, searchText, page, pageSize, sort, order, dc);
            }
        }

        /// <summary>
        /// Courses must be active, not deleted and not disabled, and must be linked to at least one
        /// of the user's audiences or to audience ID -9999, which matches whatever audiences the
        /// user has.
        /// </summary>
        public static IQueryable<TrainingCourse> GetCoursesBaseQueryable(DataContext dc)
        {
            //filter by audience
            int userId = User.GetCurrentUser().ID;
            // The audience IDs are materialized into a list first, so the Contains call below runs
            // against an in-memory list.
            List<int> userAudienceIds = dc.UserAudiences.Where(ua => ua.UserID == userId).Select(ua => ua.AudienceID).ToList();

            //Filter LINQ to SQL query to show courses for current user
            return dc.TrainingCourses.Where(tc => tc.IsActive && !tc.Deleted && !tc.Disabled)
                .Where(tc => tc.TrainingCourseAudiences.Any(tca => userAudienceIds.Contains(tca.AudienceID) || tca.AudienceID == -9999));
        }

        /// <summary>
        /// When no context is passed, one is created here and is not disposed by this method.
        /// </summary>
        public static List<Course> GetCourses(List<int> courseTypes, List<int> sponsors, List<int> audiences, List<int> tags, List<int> credits, string searchText, int page, int pageSize, string sort, string order, DataContext dc = null)
        {
            int currentUserId = User.CurrentUserID;
            SystemConfiguration config = new SystemConfiguration();
            // Cut-off for pending evaluations, 24 hours before now in UTC.
            var yesterday = DateTime.UtcNow.Subtract(TimeSpan.FromHours(24));
            bool publishFeedback = config.PublishCourseFeedback;
            string rootUrl = Paths.ApplicationRootUrl();
            SSTimeZone userTimeZone = User.GetCurrentUser().ssTimeZone;

            dc = dc ?? Database.DataContext();

            IQueryable<TrainingCourse> query = GetCoursesBaseQueryable(dc);

            //Filter by sponsors
            if (!sponsors.IsNullOrEmpty())
            {
                // Each non-empty filter adds another Where, so separate filters combine as AND,
                // while IDs within one filter combine as OR through Any/Contains.
                query = query.Where(tc => tc.TrainingCourseDepartments.Any(tcd => sponsors.Contains(tcd.DepartmentID)));
            }

            //Filter by tags
            if (!tags.IsNullOrEmpty())
            {
                query = query.Where(tc => tc.TrainingCourseTags.Any(tct => tags.Contains(tct.TagID)));
            }

            //Filter courses by audience
            if (!audiences.IsNullOrEmpty())
            {
                query = query.Where(tc => tc.TrainingCourseAudiences.Any(tca => audiences.Contains(tca.AudienceID)));
            }

            //Filter by credits
            if (!credits.IsNullOrEmpty())
            {
                // A credit only counts if the course actually awards it, either as regular or
                // self-study credits above zero.
                query = query.Where(tc => tc.TrainingCourseCredits.Any(tcc => credits.Contains(tcc.CreditID) && (tcc.CreditsAwarded > 0 || tcc.SelfStudyCreditsAwarded > 0)));
            }

            //Filter by course types
            if (!courseTypes.IsNullOrEmpty())
            {
                var hasElearning = courseTypes.Contains((int)DataObjects.TrainingCourse.TrainingCourseType.ELearning);
                var isBoth = courseTypes.Contains((int)DataObjects.TrainingCourse.TrainingCourseType.Both);
                var isAssessment = courseTypes.Contains((int)DataObjects.TrainingCourse.TrainingCourseType.Assessment);
                // Only one branch applies, in the order Both, Assessment, ELearning, then
                // instructor-led. For example, [ELearning, Assessment] returns assessments only,
                // and a list holding only InstructorLed or unknown values falls through to
                // instructor-led.
                query = query.Where(tc => isBoth ? tc.ELearningContent && tc.InstructorLed == true
                        : (isAssessment ? tc.IsAssessment
                        : (hasElearning ? tc.ELearningContent
                        : tc.InstructorLed == true)));
            }

            //Filter by search text
            if (!searchText.IsNullOrEmpty())
            {
                // The text is split on single spaces, and every piece must appear in the string
                // "Prefix - Number Title"; e.g. "safety 101" needs both words.
                query = query.Search(tc => tc.Prefix + " - " + tc.Number + " " + tc.Title).ContainingAll(searchText.Split(' '));
            }

            // Sort codes are "a" for title, "n" for creation date and "u" for edit date. Only the
            // exact value "desc" sorts descending, and order must be non-null for these three
            // codes.
            switch (sort)
            {
                case "a":
                    query = order.Equals("desc") ? query.OrderByDescending(tc => tc.Title) : query.OrderBy(tc => tc.Title); break;
                case "n":
                    query = order.Equals("desc") ? query.OrderByDescending(tc => tc.DateCreated) : query.OrderBy(tc => tc.DateCreated); break;
                case "u":
                    query = order.Equals("desc") ? query.OrderByDescending(tc => tc.DateEdited) : query.OrderBy(tc => tc.DateEdited); break;
                default:
                    // Sorts by prefix and number joined as text, so "ABC10" comes before "ABC9".
                    query = query.OrderBy(tc => tc.Prefix + tc.Number);
                    break;
            }

            // Sorting is applied before paging so each page is stable. ToList runs the query, and
            // everything after this point works on the fetched page.
            var courseList = query.Page(page, pageSize).ToList();
            //load relevant records from database to avoid multiple db queries
            List<int> courseIds = courseList.Select(tc => tc.ID).ToList();
            // Loads all qualifying evaluations for the page in one query, so the projection below
            // looks them up in memory instead of querying once per course.
            List<EvaluationSubmission> evaluations = dc.EvaluationSubmissions.Where(e => e.UserID == currentUserId && courseIds.Contains(e.CourseID) && e.IsTodo && !e.IsDeleted && e.Date >= yesterday).ToList();
            // IsFeedbackDesired and RatingInfo both require feedback publishing to be enabled and
            // an evaluation form to be set. Resource and department lists come from each course's
            // linked records, and every resource URL opens the resource viewer with both the
            // resource ID and the course ID. Dates are converted to the user's time zone before
            // they are formatted.
            return courseList
                .Select(tc => new Course
                {
                    ID = tc.ID,
                    Prefix = tc.Prefix,
                    Number = tc.Number,
                    Title = tc.Title,
                    Completed = tc.TrainingCourseCompletions.Any(tcc => tcc.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete && tcc.UserID == currentUserId),
                    IsFeedbackDesired = (publishFeedback && tc.EvaluationFormID.HasValue),
                    Duration = tc.DurationInSeconds,
                    ELearningContent = tc.ELearningContent,
                    HasGenericContent = tc.HasGenericContent,
                    InstructorLed = tc.InstructorLed.ToBool(),
                    IsAssessment = tc.IsAssessment,
                    ThirdPartyProfileID = tc.ThirdPartyProfileID.ToInt(),
                    Departments = tc.TrainingCourseDepartments.Select(tcd => new Department { ColorCode = tcd.Department.ColorCode, Id = tcd.DepartmentID, Name = tcd.Department.Name }).ToList(),
                    ThirdPartyUrl = (tc.ThirdPartyProfileID == 0 || !tc.ThirdPartyUrl.IsNullOrEmpty() || !tc.TrainingCourseResources.Any()) ? tc.ThirdPartyUrl : (rootUrl + "Learner/ResourceViewer.aspx?rid=" + tc.TrainingCourseResources.First().ResourceID.ToString() + "&cid=" + tc.ID),

                    Resources = tc.TrainingCourseResources.Select(tcr => new ResourceListItem()
                    {
                        TrainingCourseID = tc.ID,
                        TrainingCourseResourceID = tcr.ID,
                        ResourceID = tcr.ResourceID,
                        DisplayName = tcr.Resource.DisplayName,
                        IsExternalLink = tcr.Resource.IsExternalLink,
                        ExternalContentUrl = tcr.Resource.ExternalContentUrl,
                        IsVisibleInLearningSite = tcr.Resource.IsVisibleInLearningSite,
                        IsRetired = !tcr.Resource.IsActive,
                        FileName = tcr.Resource.FileName,
                        TrainingCourseContentID = null,
                        TrainingCourseContentVersionID = null,
                        Url = rootUrl + "Learner/ResourceViewer.aspx?rid=" + tcr.ResourceID.ToString() + "&cid=" + tc.ID,
                    }).ToList(),
                    DateCreated = tc.DateCreated,
                    DateEdited = tc.DateEdited,

                    DateCreatedLocalized = DataUtils.GetLongDateTimeString(tc.DateCreated.ToLocalTime(userTimeZone), userTimeZone),
                    DateEditedLocalized = DataUtils.GetLongDateTimeString(tc.DateEdited.ToLocalTime(userTimeZone), userTimeZone),

                    PendingEvaluationSubmissionID = config.EnableCourseRatings ? evaluations.FirstOrDefault(e => e.CourseID == tc.ID)?.ID : null,
                    FullTitle = string.Format("{0} - {1}: {2}", tc.Prefix, tc.Number, tc.Title),
                    RatingInfo = publishFeedback && tc.EvaluationFormID.HasValue ? TrainingCourseRatings.RatingInfo.ForCourse(tc.ID) : null,
                    FormattedDuration = new TimeSpan(0, 0, tc.DurationInSeconds).ToString("' 'h'h 'm'm 's's'").Replace(" 0h", "").Replace(" 0m", "").Replace(" 0s", "").Trim(),
                    TypeId = tc.IsAssessment ? "a" : (tc.InstructorLed.ToBool() && tc.ELearningContent ? "b" : (tc.ELearningContent ? "v" : "i"))
                }).ToList();
        }
    }
}
