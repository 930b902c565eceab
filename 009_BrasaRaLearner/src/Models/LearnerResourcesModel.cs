/*
 * Builds one page of the learner's resource listing, mixing stored resources and on-demand
 * training courses the current user can see. The constructor fills the filter lists only for page
 * 1 and records whether GetResourcesToMigrate returns any rows, then calls GetResources with a
 * data context it owns. GetResources narrows a resource query and a course query in step with the
 * same sponsor, tag, audience and search criteria and takes the top page*pageSize rows of each. It
 * then merges and re-sorts them in memory, cuts out the requested page, and adds localized dates
 * and per-user completion, like and evaluation data. PopulateFilters expects three result tables,
 * in the order departments, audiences, tags.
 */
using ImageResizer;
using NinjaNye.SearchExtensions;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using TrainingCourse = BrasaRa.DataObjects.Entities.TrainingCourse;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.SharedModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace BrasaRa.Learner.Models
{
    /// <summary>
    /// Page model: the page's items in Resources, the three filter lists (left null unless the
    /// constructor was called with page 1), and the migration flag.
    /// </summary>
    public class LearnerResourcesModel
    {
        public List<Resource> Resources;
        public List<FilterItem> AudienceFilters;
        public List<FilterItem> SponsorFilters;
        public List<FilterItem> TagFilters;
        public bool ResourcesAvailableToMigrate;

        /// <summary>
        /// One row type for both sources; ResourceType is "v" for a video resource, "o" for any
        /// other resource and "c" for a training course, and the later steps branch on that value.
        /// </summary>
        public class Resource
        {
            public int ResourceID;
            public string DisplayName;
            public string Title;
            public string FileName;
            public string ResourceType;
            public DateTime DateCreated;
            public string DateCreatedLocalized;
            public DateTime DateUpdated;
            public string DateUpdatedLocalized;
            public DateTime DateUploaded;
            public string DateUploadedLocalized;
            public int LikeCount;
            public int CommentCount;
            public int ViewCount;
            public int DurationInSeconds;
            public string Description;
            public int VideoCourseID;
            public string PrefixAndNumber;
            public Guid GUID;
            public List<Department> Departments;
            public int ThirdPartyProfileID;
            public TrainingCourseRatings.RatingInfo RatingInfo;
            public int Duration;
            public string FormattedDuration;
            public bool ELearningContent;
            public bool HasGenericContent;

            /// <summary>
            /// Per-user fields filled in only after paging, so they are looked up just for the
            /// items actually returned.
            /// </summary>
            public bool Completed;
            public bool Viewed;
            public int? TrainingCourseCompletionStatusID;
            public string TrainingCourseCompletionStatus;
            public bool Liked;
            public int? PendingEvaluationSubmissionID;
        }

        public class Department
        {
            public int ID;
            public string Name;
            public string ColorCode;
        }

        /// <summary>
        /// Filter lists are built before the resource query, so the two database reads are
        /// independent of each other.
        /// </summary>
        public LearnerResourcesModel(List<int> sponsors, List<int> tags, List<int> audiences, string searchText, 
            string sort, string order, string rType, int page, int pageSize)
        {
            // Filter options are only needed when a listing is first shown, so later pages skip
            // this extra query and leave the filter lists null.
            if (page == 1)
            {
                PopulateFilters(searchText, sponsors, audiences, tags);
            }

            // An empty type becomes "a", which matches neither "v" nor "d" in GetResources, so
            // videos, other resources and courses are all listed.
            if (String.IsNullOrEmpty(rType))
            {
                rType = "a";
            }

            ResourcesAvailableToMigrate = new DataObjects.Resources()
                        .GetResourcesToMigrate(String.Empty).Tables[0].Rows.Count > 0;

            // GetResources runs its follow-up queries for likes, completions and submissions on
            // this context, and all of them finish before it is disposed.
            using (var dc = DataObjects.Database.DataContext())
            {
                Resources =
                    GetResources(
                        sponsors,
                        tags,
                        audiences,
                        rType,
                        searchText,
                        sort,
                        order,
                        pageSize,
                        page, dc: dc);
            }

        }

        /// <summary>
        /// Starts from the shared course query and keeps courses that have an on-demand type other
        /// than None and published on-demand content, and that are either not instructor-led or are
        /// instructor-led but also carry e-learning content.
        /// </summary>
        public static IQueryable<TrainingCourse> GetOnDemandCourses(DataContext dc, List<int> userAudienceIds)
        {
            var query = LearnerCoursesModel.GetCoursesBaseQueryable(dc);

            return query.Where(tc => tc.OnDemandContentType != (int)TrainingCourse.OnDemandContentTypes.None
                                     && tc.HasPublishedOnDemandContent
                                     && (tc.InstructorLed != true
                                         || (tc.ELearningContent && tc.InstructorLed == true)));
        }

        /// <summary>
        /// Results are built in three stages: both queries are filtered and sorted in the database,
        /// up to page*pageSize rows of each are loaded, and then the merged list is sorted again
        /// and paged in memory. credits and dc are optional; a null or empty filter list applies no
        /// filter.
        /// </summary>
        public static List<Resource> GetResources(
            List<int> sponsors,
            List<int> tags,
            List<int> audiences,
            string rType,
            string searchText,
            string sort,
            string order,
            int pageSize,
            int page,
            List<int> credits = null,
            DataContext dc = null)
        {
            var currentUser = DataObjects.User.GetCurrentUser(true);
            var currentUserId = currentUser.UserID;

            // When no context is passed in, a new one is created here and used for every query
            // below.
            dc = dc ?? DataObjects.Database.DataContext();
            // Materialized to a list so the Contains calls below run against a fixed set of IDs.
            var userAudienceIds =
                dc.UserAudiences.Where(ua => ua.UserID == currentUserId)
                .Select(ua => ua.AudienceID)
                .ToList();

            // A resource is visible when it is active, shown on the learning site, and shares an
            // audience with the user or carries audience ID -9999 regardless of the user's
            // audiences.
            var resourcesQueryable =
                    dc.Resources
                    .Where(r => r.IsActive
                        && r.IsVisibleInLearningSite
                        && (r.ResourceAudiences.Select(ra => ra.AudienceID).Any(id => userAudienceIds.Contains(id))
                            || r.ResourceAudiences.Select(ra => ra.AudienceID).Contains(-9999)));

            var tcQueryable = GetOnDemandCourses(dc, userAudienceIds);

            // Each filter is applied to both queries so resources and courses stay comparable;
            // within one filter a single match is enough, and separate filters are combined with
            // AND.
            if (!sponsors.IsNullOrEmpty())
            {
                resourcesQueryable =
                    resourcesQueryable
                        .Where(r => r.ResourceDepartments.Any(rd => sponsors.Contains(rd.DepartmentID)));

                tcQueryable =
                    tcQueryable
                        .Where(
                            tc =>
                                tc.TrainingCourseDepartments.Any(tcd => sponsors.Contains(tcd.DepartmentID)));
            }

            if (!tags.IsNullOrEmpty())
            {
                resourcesQueryable =
                    resourcesQueryable
                        .Where(r => r.ResourceTags.Any(rt => tags.Contains(rt.TagID)));

                tcQueryable =
                    tcQueryable
                        .Where(
                            tc =>
                                tc.TrainingCourseTags.Any(tct => tags.Contains(tct.TagID)));
            }

            if (!audiences.IsNullOrEmpty())
            {
                resourcesQueryable =
                    resourcesQueryable
                        .Where(r => r.ResourceAudiences.Any(ra => audiences.Contains(ra.AudienceID)));

                tcQueryable =
                    tcQueryable
                        .Where(
                            tc =>
                                tc.TrainingCourseAudiences.Any(tca => audiences.Contains(tca.AudienceID)));
            }

            // Resources carry no credits, so any credit filter empties the resource side entirely.
            // Courses must list a selected credit that awards a positive regular or self-study
            // amount.
            if (!credits.IsNullOrEmpty())
            {
                resourcesQueryable = resourcesQueryable.Where(r => false);

                tcQueryable =
                    tcQueryable.Where(tc => tc.TrainingCourseCredits.Any(tcc => credits.Contains(tcc.CreditID) && (tcc.CreditsAwarded > 0 || tcc.SelfStudyCreditsAwarded > 0)));
            }

            // The text is split on spaces and every term must appear. Courses are searched on
            // "Prefix-Number Title", the same text later shown as their DisplayName.
            if (!searchText.IsNullOrEmpty())
            {
                resourcesQueryable = resourcesQueryable
                    .Search(r => r.DisplayName)
                    .ContainingAll(searchText.Split(' '));

                tcQueryable =
                    tcQueryable.Search(tc => tc.Prefix + "-" + tc.Number + " " + tc.Title)
                        .ContainingAll(searchText.Split(' '));
            }

            // "v" keeps only video resources and "d" only non-video ones; courses are not narrowed
            // here, but with "d" they are dropped after loading.
            if (rType == "v")
            {
                resourcesQueryable =  resourcesQueryable.Where(r => r.IsVideo);
            }
            else if (rType == "d")
            {
                resourcesQueryable = resourcesQueryable.Where(r => r.IsVideo == false);
            }

            // Sorting in the database matters because Take(rangeMax) must pick the top rows for
            // the requested order. "v" sorts only resources, since courses have no view count, and
            // an unrecognized sort value leaves both queries unordered.
            switch (sort)
            {
                case "a":
                    resourcesQueryable = order == "asc"
                        ? resourcesQueryable.OrderBy(r => r.DisplayName)
                        : resourcesQueryable.OrderByDescending(r => r.DisplayName);
                    tcQueryable = order == "asc"
                        ? tcQueryable.OrderBy(tc => tc.Prefix + "-" + tc.Number + " " + tc.Title)
                        : tcQueryable.OrderByDescending(tc => tc.Prefix + "-" + tc.Number + " " + tc.Title);
                    break;

                case "n":
                    resourcesQueryable = order == "asc"
                        ? resourcesQueryable.OrderBy(r => r.DateCreated)
                        : resourcesQueryable.OrderByDescending(r => r.DateCreated);
                    tcQueryable = order == "asc"
                        ? tcQueryable.OrderBy(r => r.DateCreated)
                        : tcQueryable.OrderByDescending(r => r.DateCreated);
                    break;

                case "u":
                    resourcesQueryable = order == "asc"
                        ? resourcesQueryable.OrderBy(r => r.DateUpdated)
                        : resourcesQueryable.OrderByDescending(r => r.DateUpdated);
                    tcQueryable = order == "asc"
                        ? tcQueryable.OrderBy(r => r.DateEdited)
                        : tcQueryable.OrderByDescending(r => r.DateEdited);
                    break;

                case "v":
                    resourcesQueryable = order == "asc"
                        ? resourcesQueryable.OrderBy(r => r.ViewCount)
                        : resourcesQueryable.OrderByDescending(r => r.ViewCount);
                    break;
            }

            // Each source supplies at most page*pageSize rows, which is enough for the merged top
            // page*pageSize. Example: page 3 with pageSize 10 loads up to 30 resources and 30
            // courses, merges up to 60, sorts them and keeps items 21 to 30.
            var rangeMax = page * pageSize;

            // Resources fill both Title and DisplayName from the display name and keep their GUID
            // for the like lookup; the department list comes back in the same projection.
            var dataSetResources =
                resourcesQueryable
                    .Select(r => new Resource
                    {
                        ResourceID = r.ID,
                        DisplayName = r.DisplayName,
                        Title = r.DisplayName,
                        FileName = r.FileName,
                        GUID = r.GUID,
                        DateCreated = r.DateCreated,
                        DateUpdated = r.DateUpdated,
                        DateUploaded = r.DateUploaded,
                        CommentCount = r.CommentCount,
                        LikeCount = r.LikeCount,
                        ViewCount = r.ViewCount,
                        ResourceType = r.IsVideo ? "v" : "o",
                        Departments = r.ResourceDepartments.Select(rd => new Department
                        {
                            ColorCode = rd.Department.ColorCode,
                            ID = rd.DepartmentID,
                            Name = rd.Department.Name
                        }).ToList()
                    })
                    .Take(
                        rangeMax)
                    .ToList();

            // Courses reuse the Resource shape: VideoCourseID holds the course ID, DateUploaded
            // repeats DateCreated, and DisplayName is "Prefix-Number Title", so course and
            // resource names sort together.
            var dataSetTC =
                tcQueryable
                    .Select(tc => new Resource
                    {
                        ResourceType = "c",
                        DisplayName = tc.Prefix + "-" + tc.Number + " " + tc.Title,
                        Title = tc.Title,
                        DateCreated = tc.DateCreated,
                        DateUpdated = (DateTime)tc.DateEdited,
                        DateUploaded = tc.DateCreated,
                        VideoCourseID = tc.ID,
                        PrefixAndNumber = tc.Prefix + "-" + tc.Number,
                        ThirdPartyProfileID = tc.ThirdPartyProfileID.ToInt(),
                        ELearningContent = tc.ELearningContent,
                        HasGenericContent = tc.HasGenericContent,
                        DurationInSeconds = tc.DurationInSeconds,
                        Departments =
                            tc.TrainingCourseDepartments.Select(tcd => new Department
                            {
                                ColorCode = tcd.Department.ColorCode,
                                ID = tcd.DepartmentID,
                                Name = tcd.Department.Name
                            }).ToList()
                    })
                    .Take(rangeMax)
                    .ToList();

            // With "d" the loaded courses are discarded, leaving only non-video resources.
            var dataSetList = rType == "d" ? dataSetResources : dataSetResources.Concat(dataSetTC).ToList();

            // Concatenation breaks the database order, so the merged list is sorted again by the
            // same key. For "v" every course has ViewCount 0, so courses gather at the low end.
            switch (sort)
            {
                case "a":
                    dataSetList = ((order == "asc")
                        ? dataSetList.OrderBy(r => r.DisplayName).ToList()
                        : dataSetList.OrderByDescending(r => r.DisplayName).ToList());
                    break;

                case "n":
                    dataSetList = ((order == "asc")
                        ? dataSetList.OrderBy(r => r.DateCreated).ToList()
                        : dataSetList.OrderByDescending(r => r.DateCreated).ToList());
                    break;

                case "u":
                    dataSetList = ((order == "asc")
                        ? dataSetList.OrderBy(r => r.DateUpdated).ToList()
                        : dataSetList.OrderByDescending(r => r.DateUpdated).ToList());
                    break;

                case "v":
                    dataSetList = ((order == "asc")
                        ? dataSetList.OrderBy(r => r.ViewCount).ToList()
                        : dataSetList.OrderByDescending(r => r.ViewCount).ToList());
                    break;
            }

            // Paging happens only after merging and sorting, so the page reflects the combined
            // order of both sources.
            dataSetList = dataSetList.Page(page, pageSize).ToList();

            // Only the courses on this page are looked up, which keeps the completion and
            // submission queries bounded by the page size.
            var courseIds = dataSetList.Where(i => i.ResourceType.Equals("c")).Select(i => i.VideoCourseID).ToList();

            // The status table is loaded whole so that status names can be matched in memory
            // inside the loop.
            var trainingCourseCompletionStatuses = dc.TrainingCourseCompletionStatuses.ToList();

            var trainingCourseCompletions = dc.TrainingCourseCompletions
                .Where(tcc => tcc.UserID == currentUser.UserID
                                    && courseIds.Contains(tcc.TrainingCourseID))
                                    .ToList();

            // Likes are keyed by the resource GUID in ParentID, so only non-course items are
            // collected here.
            var guids = dataSetList.Where(i => !i.ResourceType.Equals("c")).Select(i => i.GUID).ToList();

            var userLikes = dc.Likes.Where(l => l.UserID == currentUserId && guids.Contains(l.ParentID)).ToList();

            // Loads the user's evaluation submissions for this page's courses; the loop below
            // takes the first one found for each course.
            var pendingSubmissions = dc.EvaluationSubmissions.Where(s => s.UserID == currentUser.UserID && courseIds.Contains(s.CourseID)).ToList();

            foreach (var item in dataSetList)
            {
                var tzi = currentUser.ssTimeZone;

                // Each stored date is converted to the user's time zone and formatted as a long
                // date-time string.
                item.DateCreatedLocalized = Convert.ToDateTime(item.DateCreated).ToLocalTime(tzi).GetLongDateTimeString(tzi);
                item.DateUpdatedLocalized = Convert.ToDateTime(item.DateUpdated).ToLocalTime(tzi).GetLongDateTimeString(tzi);
                item.DateUploadedLocalized = Convert.ToDateTime(item.DateUploaded).ToLocalTime(tzi).GetLongDateTimeString(tzi);

                // Resources never receive a course ID, so their 0 becomes -1; a course whose ID is
                // 0 would also become -1.
                item.VideoCourseID = item.VideoCourseID == 0 ? -1 : item.VideoCourseID;

                if (item.ResourceType == "c")
                {
                    // Builds text such as " 1h 2m 5s" and then strips zero parts. Example: 3725
                    // seconds gives "1h 2m 5s" and 125 seconds gives "2m 5s"; " 10m" survives
                    // because the space does not come right before its zero.
                    item.FormattedDuration = new TimeSpan(0, 0, item.DurationInSeconds.ToInt()).ToString(@"\ h\h\ m\m\ s\s").Replace(" 0h", "").Replace(" 0m", "").Replace(" 0s", "").Trim();

                    // Any completion record marks the course as completed; when several exist, the
                    // first one found supplies the status.
                    var completion = trainingCourseCompletions.FirstOrDefault(c => c.TrainingCourseID == item.VideoCourseID);
                    item.Completed = completion != null;

                    if (completion != null)
                    {
                        item.TrainingCourseCompletionStatusID = completion.TrainingCourseCompletionStatusID;
                        item.TrainingCourseCompletionStatus = trainingCourseCompletionStatuses.FirstOrDefault(s => s.ID == completion.TrainingCourseCompletionStatusID)?.Status;
                    }

                    item.PendingEvaluationSubmissionID = pendingSubmissions.FirstOrDefault(s => s.CourseID == item.VideoCourseID)?.ID;

                    // Rating details are fetched only for courses that have a submission, which
                    // costs one call per such course.
                    if (item.PendingEvaluationSubmissionID != null)
                    {
                        item.RatingInfo = TrainingCourseRatings.RatingInfo.ForCourse(item.VideoCourseID);
                    }
                }
                else
                {
                    // Resources are liked when the user has a like whose ParentID equals the
                    // resource GUID.
                    item.Liked = userLikes.Any(c => c.ParentID == item.GUID);
                }
            }

            return dataSetList;
        }

        /// <summary>
        /// The stored procedure's three tables are read by position, and the FilterType in the
        /// first row of each table must match what is expected, otherwise an exception is thrown;
        /// an empty table leaves an empty list.
        /// </summary>
        public void PopulateFilters(string searchText, List<int> selectedSponsors, List<int> selectedAudiences, List<int> selectedTags)
        {
            var currentUser = DataObjects.User.GetCurrentUser(true);

            var dataSet = new DataObjects.Resources()
                        .RetrieveResourceFiltersForLearner(currentUser.ID, searchText, selectedTags, 
                            selectedAudiences, selectedSponsors);

            SponsorFilters = new List<FilterItem>();
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                if (dataSet.Tables[0].Rows[0]["FilterType"].ToString() != "Department")
                {
                    throw new Exception("retrieved filter type is invalid");
                }

                // Only sponsor (department) filters carry a color code.
                SponsorFilters = dataSet.Tables[0].Rows.Cast<DataRow>().Select(row => new FilterItem
                {
                    Id = row["ID"].ToInt(),
                    Text = row["Name"].ToString(),
                    Color = row["ColorCode"].ToString(),
                }).ToList();
            }

            AudienceFilters = new List<FilterItem>();
            if (dataSet.Tables[1].Rows.Count > 0)
            {
                if (dataSet.Tables[1].Rows[0]["FilterType"].ToString() != "Audience")
                {
                    throw new Exception("retrieved filter type is invalid");
                }
                AudienceFilters = dataSet.Tables[1].Rows.Cast<DataRow>().Select(row => new FilterItem
                {
                    Id = row["ID"].ToInt(),
                    Text = row["Name"].ToString()
                }).ToList();
            }

            TagFilters = new List<FilterItem>();
            if (dataSet.Tables[2].Rows.Count > 0)
            {
                if (dataSet.Tables[2].Rows[0]["FilterType"].ToString() != "Tag")
                {
                    throw new Exception("retrieved filter type is invalid");
                }

                TagFilters = dataSet.Tables[2].Rows.Cast<DataRow>().Select(row => new FilterItem
                {
                    Id = row["ID"].ToInt(),
                    Text = row["Name"].ToString()
                }).ToList();
            }
        }

        /// <summary>
        /// Parses text in the form "id|color,id|color" into departments, with -1 passed to ToInt as
        /// its fallback value. An entry without '|' makes idAndColor[1] throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static List<Department> GetDepartmentList(string departmentList)
        {
            return departmentList.Split(',')
                .Select(dept => dept.Split('|'))
                .Select(idAndColor =>
                    new Department
                    {
                        ID = idAndColor[0].ToInt(-1),
                        ColorCode = idAndColor[1]
                    })
                .ToList();
        }
    }
}
