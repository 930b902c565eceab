/*
 * Answers the web parts' requests with XML text built from the LMS data context. Each public web
 * method hands its work to WithUser, which decrypts the caller's alias with the configured access
 * ID, loads that user, opens a data context without object tracking and runs the method's query. A
 * user who cannot be found gets the CannotAuthenticate string instead of XML. The course, event,
 * plan, resource and activity lists share helpers that count the whole filtered query, take the
 * first numItems rows and put the count ahead of the items. Filters for tags, locations and
 * activity types arrive as comma-separated id strings, and the last group of methods returns flat
 * tag or location fragments, or scripts that post the choices to the parent page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Xml.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.WebServices
{
    using TrainingCourse = BrasaRa.DataObjects.Entities.TrainingCourse;

    /// <summary>
    /// The data of the SharePoint web parts, as XML that the web parts' XSLT stylesheets turn into HTML.
    /// Every call names its user by the network alias encrypted with the site's SharePoint access ID; a value that does
    /// not decrypt to a known user answers "1ERROR: cannot authenticate". Lists carry their total count (NumCourses,
    /// NumEvents, ...) so the web parts can show a "more" button; times are in the user's time zone, as the web parts print them.
    /// The spoc pages call this class in process; the VelnoLia pages call it through the SOAP proxy VelreVioWS.SharePointV2.
    /// </summary>
    [WebService(Namespace = "http://university.example/webservices/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SharePointV2 : System.Web.Services.WebService
    {
        /// <summary>
        /// This is the exact text every method returns instead of XML when the user cannot be
        /// found, and the leading "1ERROR" prefix sets it apart from an XML answer.
        /// </summary>
        public const string CannotAuthenticate = "1ERROR: cannot authenticate";
        /// <summary>
        /// Featured courses, plans and videos are those carrying the tag with this name that is not
        /// retired.
        /// </summary>
        private const string FeaturedTagName = "Featured";

        // the activity types of the activity log shown as learning activity (sign-ins are not shown)
        private static readonly Dictionary<int, string> LearningActivityTypes = Enum.GetValues(typeof(ActivityLog.ActivityTypeID)).Cast<ActivityLog.ActivityTypeID>()
            .Where(t => t != ActivityLog.ActivityTypeID.Login && t != ActivityLog.ActivityTypeID.LoginFailed)
            .ToDictionary(t => (int)t, t => System.Text.RegularExpressions.Regex.Replace(t.ToString(), "(?<=[a-z])(?=[A-Z])", " "));
        // no teaching activity is logged by this data layer
        private static readonly Dictionary<int, string> TeachingActivityTypes = new Dictionary<int, string>();

        #region Authentication

        /// <summary>The user named by the encrypted network alias, or null.</summary>
        private static User Authenticate(string encryptedNetworkAlias)
        {
            // An empty access ID in the configuration makes every call fail authentication, since
            // no alias can be decrypted without it.
            string accessID = new SystemConfiguration().SharePointAccessID;
            if (string.IsNullOrEmpty(accessID) || string.IsNullOrEmpty(encryptedNetworkAlias))
            {
                return null;
            }
            // The alias is decrypted with the access ID as the key; a result that is empty or only
            // whitespace counts as a failure.
            string alias = Encryption.Decrypt(encryptedNetworkAlias, accessID);
            if (string.IsNullOrWhiteSpace(alias))
            {
                return null;
            }
            User user = new User(new User.UserArguments { NetworkAlias = alias });
            // Retrieved tells whether a user with this network alias exists; when none does, the
            // result is null, which WithUser turns into CannotAuthenticate.
            return user.Retrieved ? user : null;
        }

        /// <summary>
        /// This is the shared entry of every web method: it authenticates, then runs answer with
        /// the user and a data context that is disposed once answer returns. Whatever answer
        /// queries must therefore be read before it returns its string.
        /// </summary>
        private static string WithUser(string encryptedNetworkAlias, Func<User, DataContext, string> answer)
        {
            User user = Authenticate(encryptedNetworkAlias);
            if (user == null)
            {
                return CannotAuthenticate;
            }
            using (DataContext dc = Database.DataContext())
            {
                // Object tracking is switched off because these queries only read, which also
                // means entities loaded here cannot be saved through this context.
                dc.ObjectTrackingEnabled = false;
                return answer(user, dc);
            }
        }

        #endregion

        #region Courses

        /// <summary>
        /// The Number element joins prefix and number with no separator, so prefix "AB" and number
        /// "12" give "AB12". Description is left out when it is not asked for, because XElement
        /// skips null content.
        /// </summary>
        private static XElement CourseElement(TrainingCourse c, bool includeDescription)
        {
            return new XElement("Course",
                new XElement("ID", c.ID),
                new XElement("Title", c.Title ?? ""),
                new XElement("Number", (c.Prefix ?? "") + c.Number),
                includeDescription ? new XElement("Description", c.Description ?? "") : null,
                new XElement("Thumbnail", c.UrlToThumbnail ?? ""),
                new XElement("Url", Paths.VelreVioUrl() + "/learner/#/course/" + c.ID));
        }

        /// <summary>
        /// A course must be active, not deleted and not disabled to appear in any of these course
        /// lists or feeds.
        /// </summary>
        private static IQueryable<TrainingCourse> ActiveCourses(DataContext dc)
        {
            return dc.TrainingCourses.Where(c => c.IsActive && !c.Deleted && !c.Disabled);
        }

        /// <summary>The courses meant for the user: those of the audiences the user belongs to, or for everyone (-9999).</summary>
        private static IQueryable<int> MyCourseIDs(DataContext dc, int userID)
        {
            // This stays a query, so the audience test runs inside the database as a subquery
            // rather than over a loaded list.
            var audiences = dc.UserAudiences.Where(a => a.UserID == userID).Select(a => a.AudienceID);
            // Any course linked to audience -9999 is meant for every user, whatever their
            // audiences. A course linked to several of the user's audiences can appear more than
            // once here, but it is used only through Contains.
            return dc.TrainingCourseAudiences.Where(a => audiences.Contains(a.AudienceID) || a.AudienceID == -9999).Select(a => a.TrainingCourseID);
        }

        private static int FeaturedTagID(DataContext dc)
        {
            TagRow tag = dc.Tags.FirstOrDefault(t => t.Name == FeaturedTagName && !t.IsRetired);
            // When no featured tag exists, -1 is returned and the featured queries filter on TagID
            // -1.
            return tag == null ? -1 : tag.ID;
        }

        /// <summary>
        /// The total counts the whole query, while the list holds at most numItems rows. A negative
        /// numItems is treated as 0, which yields the count element with no items. For 30 matching
        /// courses and numItems 5, the result holds 30 and five Course elements.
        /// </summary>
        private static string CourseList(string root, string countTag, IQueryable<TrainingCourse> courses, int numItems, bool includeDescriptions)
        {
            int total = courses.Count();
            var list = courses.Take(Math.Max(numItems, 0)).ToList();
            return new XElement(root, new XElement(countTag, total), list.Select(c => CourseElement(c, includeDescriptions))).ToString();
        }

        /// <summary>
        /// These are active courses carrying the featured tag, sorted by title, with descriptions.
        /// </summary>
        [WebMethod]
        public string GetFeaturedCourses(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int tagID = FeaturedTagID(dc);
                var ids = dc.TrainingCourseTags.Where(t => t.TagID == tagID).Select(t => t.TrainingCourseID);
                return CourseList("FeaturedCourses", "NumCourses", ActiveCourses(dc).Where(c => ids.Contains(c.ID)).OrderBy(c => c.Title), numItems, true);
            });
        }

        /// <summary>
        /// These are active courses, newest first by creation date, with descriptions.
        /// </summary>
        [WebMethod]
        public string GetNewCourses(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                CourseList("NewCourses", "NumCourses", ActiveCourses(dc).OrderByDescending(c => c.DateCreated), numItems, true));
        }

        /// <summary>
        /// The result is the user's audience courses narrowed by tags, search text and course type.
        /// With allTags true, each tag id in tagIDs adds its own filter, so a course must carry
        /// every listed tag; otherwise a course needs any one of them. A courseType of 1 keeps
        /// e-learning courses, 2 keeps instructor-led courses, and any other value keeps all.
        /// </summary>
        [WebMethod]
        public string GetMyTrainingCourses(int numItems, string tagIDs, bool allTags, bool includeCourseDescriptions, string searchText, int courseType, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int userID = user.ID;
                var mine = MyCourseIDs(dc, userID);
                IQueryable<TrainingCourse> courses = ActiveCourses(dc).Where(c => mine.Contains(c.ID));
                foreach (int tagID in AllTagsFilter(tagIDs, allTags))
                {
                    // The copy gives each Where in the loop its own tag id.
                    int id = tagID;
                    courses = courses.Where(c => dc.TrainingCourseTags.Any(t => t.TrainingCourseID == c.ID && t.TagID == id));
                }
                // This list is empty when allTags is true, so only one of the two tag filters ever
                // applies.
                List<int> anyTags = AnyTagsFilter(tagIDs, allTags);
                if (anyTags.Count > 0)
                {
                    courses = courses.Where(c => dc.TrainingCourseTags.Any(t => t.TrainingCourseID == c.ID && anyTags.Contains(t.TagID)));
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Both the search text and the columns are lowercased, so "SaFe" matches a
                    // title that contains "safety".
                    string search = searchText.Trim().ToLower();
                    courses = courses.Where(c => c.Title.ToLower().Contains(search) || c.Description.ToLower().Contains(search));
                }
                if (courseType == 1)
                {
                    courses = courses.Where(c => c.ELearningContent);
                }
                else if (courseType == 2)
                {
                    courses = courses.Where(c => c.InstructorLed == true);
                }
                return CourseList("TrainingCourses", "NumTrainingCourses", courses.OrderBy(c => c.Title), numItems, includeCourseDescriptions);
            });
        }

        /// <summary>
        /// The list holds the user's audience courses that are active and have no completion record
        /// for this user, sorted by title. There is no numItems limit, so NumItems equals the
        /// number of Course elements.
        /// </summary>
        [WebMethod]
        public string GetMyToDoList(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int userID = user.ID;
                // assigned courses (audience) without a completion of the user
                var done = dc.TrainingCourseCompletions.Where(c => c.UserID == userID).Select(c => c.TrainingCourseID);
                // Any completion row for the course removes it, whatever the attempt or date.
                var todo = MyCourseIDs(dc, userID).Where(id => !done.Contains(id));
                var courses = ActiveCourses(dc).Where(c => todo.Contains(c.ID)).OrderBy(c => c.Title).ToList();
                return new XElement("ToDoList", new XElement("NumItems", courses.Count), courses.Select(c => CourseElement(c, false))).ToString();
            });
        }

        /// <summary>
        /// The result lists the user's uncompleted learning-plan periods whose deadline has not
        /// passed, soonest first. NumPlans counts periods, so a plan with two open periods is
        /// counted and listed twice.
        /// </summary>
        [WebMethod]
        public string GetImportantDeadlines(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int userID = user.ID;
                // The deadline is compared with the server's local time, not with UTC as the event
                // methods are.
                DateTime now = DateTime.Now;
                var periods = dc.LearningPlanEnrolledUserPeriods
                    .Where(p => p.LearningPlanEnrolledUser.UserID == userID && p.DateCompleted == null && p.DeadlineDate != null && p.DeadlineDate >= now)
                    .OrderBy(p => p.DeadlineDate)
                    .Select(p => new { p.LearningPlanEnrolledUser.LearningPlanID, p.LearningPlanEnrolledUser.LearningPlan.Name, p.DeadlineDate });
                int total = periods.Count();
                // DeadlineDate uses the "s" pattern (yyyy-MM-ddTHH:mm:ss) of the stored value,
                // with no time-zone conversion.
                return new XElement("ImportantDeadlines", new XElement("NumPlans", total),
                    periods.Take(numItems).ToList().Select(p => new XElement("Deadline",
                        new XElement("ID", p.LearningPlanID), new XElement("Title", p.Name ?? ""),
                        new XElement("DeadlineDate", p.DeadlineDate.Value.ToString("s")),
                        new XElement("Url", Paths.VelreVioUrl() + "/learner/#/plan/" + p.LearningPlanID)))).ToString();
            });
        }

        #endregion

        #region Events

        /// <summary>
        /// Start and end times are converted into the user's time zone before they are formatted
        /// with "s". SeatsAvailable adds the physical and virtual seats, so 3 physical and 10
        /// virtual seats give 13.
        /// </summary>
        private static XElement EventElement(CalendarEvent e, bool includeDescription, SSTimeZone timeZone)
        {
            return new XElement("Event",
                new XElement("ID", e.ID),
                new XElement("Title", e.Title ?? ""),
                includeDescription ? new XElement("Description", e.Description ?? "") : null,
                new XElement("StartTime", TimeZoneUtils.ToLocalTime(timeZone, e.StartTime).ToString("s")),
                new XElement("EndTime", TimeZoneUtils.ToLocalTime(timeZone, e.EndTime).ToString("s")),
                new XElement("Online", e.VirtualMeetingEnabled),
                new XElement("SeatsAvailable", e.PhysicalSeatsAvailable + e.VirtualSeatsAvailable),
                new XElement("Url", Paths.VelreVioUrl() + "/learner/#/event/" + e.ID));
        }

        /// <summary>
        /// This works like CourseList: it counts all events, takes at most numItems of them, and
        /// treats a negative numItems as 0. The user's time zone is passed to every element.
        /// </summary>
        private static string EventList(string root, string countTag, IQueryable<CalendarEvent> events, int numItems, bool includeDescriptions, User user)
        {
            int total = events.Count();
            return new XElement(root, new XElement(countTag, total), events.Take(Math.Max(numItems, 0)).ToList().Select(e => EventElement(e, includeDescriptions, user.ssTimeZone))).ToString();
        }

        /// <summary>
        /// These are featured, not cancelled, top-level events (without a parent) that have not yet
        /// ended, so an event already under way is still listed; they are ordered by start.
        /// </summary>
        [WebMethod]
        public string GetFeaturedEvents(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                DateTime now = DateTime.UtcNow;
                return EventList("FeaturedEvents", "NumEvents", dc.CalendarEvents.Where(e => e.IsFeatured && !e.Cancelled && e.ParentID == null && e.EndTimeUTC >= now).OrderBy(e => e.StartTimeUTC), numItems, true, user);
            });
        }

        /// <summary>
        /// This is the same as the featured list without the featured flag: every top-level, not
        /// cancelled event that has not ended.
        /// </summary>
        [WebMethod]
        public string GetCurrentEvents(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                DateTime now = DateTime.UtcNow;
                return EventList("CurrentEvents", "NumEvents", dc.CalendarEvents.Where(e => !e.Cancelled && e.ParentID == null && e.EndTimeUTC >= now).OrderBy(e => e.StartTimeUTC), numItems, true, user);
            });
        }

        /// <summary>
        /// The result lists top-level events that start between now and numberOfDays days ahead, in
        /// UTC. A numberOfDays of 0 or less leaves a window that matches no later start.
        /// </summary>
        [WebMethod]
        public string GetMyFutureTrainingEvents(int numItems, string tagIDs, bool allTags, string searchText, int numberOfDays, bool includeEventDescriptions,
            bool includeOnlineClasses, string officeLocationIDs, bool includeFullClasses, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                DateTime now = DateTime.UtcNow;
                DateTime until = now.AddDays(numberOfDays);
                IQueryable<CalendarEvent> events = dc.CalendarEvents.Where(e => !e.Cancelled && e.ParentID == null && e.StartTimeUTC >= now && e.StartTimeUTC <= until);
                // The tag ids are always read without the allTags switch, and allTags then chooses
                // between requiring every tag and requiring any tag. An event's tags are those of
                // its training course.
                List<int> tags = AnyTagsFilter(tagIDs, false);
                if (tags.Count > 0)
                {
                    events = allTags
                        ? tags.Aggregate(events, (q, id) => q.Where(e => dc.TrainingCourseTags.Any(t => t.TrainingCourseID == e.TrainingCourseID && t.TagID == id)))
                        : events.Where(e => dc.TrainingCourseTags.Any(t => t.TrainingCourseID == e.TrainingCourseID && tags.Contains(t.TagID)));
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string search = searchText.Trim().ToLower();
                    events = events.Where(e => e.Title.ToLower().Contains(search) || e.Description.ToLower().Contains(search));
                }
                // When online classes are excluded, only events with a physical meeting remain,
                // including events that are both physical and online.
                if (!includeOnlineClasses)
                {
                    events = events.Where(e => e.PhysicalMeetingEnabled);
                }
                if (!includeFullClasses)
                {
                    // A class counts as full only when physical and virtual seats together are 0
                    // or fewer.
                    events = events.Where(e => e.PhysicalSeatsAvailable + e.VirtualSeatsAvailable > 0);
                }
                List<int> locations = IDs(officeLocationIDs);
                // A -1 anywhere in the list turns the location filter off. Otherwise events with
                // no room, or whose room has no location, are dropped.
                if (locations.Count > 0 && !locations.Contains(-1))
                {
                    events = events.Where(e => e.TrainingRoomID != null && e.TrainingRoom.CompanyLocationID != null && locations.Contains(e.TrainingRoom.CompanyLocationID.Value));
                }
                return EventList("TrainingEvents", "NumTrainingEvents", events.OrderBy(e => e.StartTimeUTC), numItems, includeEventDescriptions, user);
            });
        }

        #endregion

        #region Plans

        /// <summary>
        /// The count element is always NumPlans, and it counts the whole query before the first
        /// numItems plans are taken, with a negative numItems treated as 0.
        /// </summary>
        private static string PlanList(string root, IQueryable<LearningPlanRow> plans, int numItems)
        {
            int total = plans.Count();
            return new XElement(root, new XElement("NumPlans", total),
                plans.Take(Math.Max(numItems, 0)).ToList().Select(p => new XElement("Plan",
                    new XElement("ID", p.ID), new XElement("Title", p.Name ?? ""), new XElement("Description", p.Description ?? ""),
                    new XElement("Url", Paths.VelreVioUrl() + "/learner/#/plan/" + p.ID)))).ToString();
        }

        /// <summary>
        /// The featured and new plan lists show only plans that are not deleted, not personal and
        /// public.
        /// </summary>
        private static IQueryable<LearningPlanRow> PublicPlans(DataContext dc)
        {
            return dc.LearningPlans.Where(p => !p.Deleted && !p.IsPersonal && p.Public);
        }

        [WebMethod]
        public string GetFeaturedPlans(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int tagID = FeaturedTagID(dc);
                var ids = dc.LearningPlanTags.Where(t => t.TagID == tagID).Select(t => t.LearningPlanID);
                return PlanList("FeaturedPlans", PublicPlans(dc).Where(p => ids.Contains(p.ID)).OrderBy(p => p.Name), numItems);
            });
        }

        [WebMethod]
        public string GetNewPlans(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) => PlanList("NewPlans", PublicPlans(dc).OrderByDescending(p => p.DateCreated), numItems));
        }

        /// <summary>
        /// This lists the plans in which the user has at least one uncompleted period, by name.
        /// They need not be public, only not deleted.
        /// </summary>
        [WebMethod]
        public string GetPlansInProgress(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int userID = user.ID;
                var open = dc.LearningPlanEnrolledUserPeriods.Where(p => p.LearningPlanEnrolledUser.UserID == userID && p.DateCompleted == null)
                    .Select(p => p.LearningPlanEnrolledUser.LearningPlanID);
                return PlanList("PlansInProgress", dc.LearningPlans.Where(p => !p.Deleted && open.Contains(p.ID)).OrderBy(p => p.Name), numItems);
            });
        }

        #endregion

        #region Videos and resources

        /// <summary>
        /// An external link points straight to its own URL; any other resource links to the learner
        /// site by GUID. A negative numItems gives 0 items, as in the other list helpers.
        /// </summary>
        private static string ResourceList(string root, string countTag, IQueryable<ResourceRow> resources, int numItems)
        {
            int total = resources.Count();
            return new XElement(root, new XElement(countTag, total),
                resources.Take(Math.Max(numItems, 0)).ToList().Select(r => new XElement("Resource",
                    new XElement("ID", r.ID), new XElement("Title", r.DisplayName ?? ""), new XElement("Description", r.Description ?? ""),
                    new XElement("IsVideo", r.IsVideo), new XElement("Views", r.ViewCount), new XElement("Likes", r.LikeCount),
                    new XElement("Url", r.IsExternalLink ? r.ExternalContentUrl : Paths.VelreVioUrl() + "/learner/#/resource/" + r.GUID)))).ToString();
        }

        private static IQueryable<ResourceRow> VisibleResources(DataContext dc)
        {
            // A resource must be active and visible in the learning site to appear in any resource
            // list.
            return dc.Resources.Where(r => r.IsActive && r.IsVisibleInLearningSite);
        }

        [WebMethod]
        public string GetFeaturedVideos(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int tagID = FeaturedTagID(dc);
                // Every resource list uses "NumCourses" as its count element.
                return ResourceList("FeaturedVideos", "NumCourses", VisibleResources(dc).Where(r => r.IsVideo && r.ResourceTags.Any(t => t.TagID == tagID)).OrderBy(r => r.DisplayName), numItems);
            });
        }

        [WebMethod]
        public string GetNewVideos(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                ResourceList("NewVideos", "NumCourses", VisibleResources(dc).Where(r => r.IsVideo).OrderByDescending(r => r.DateUploaded), numItems));
        }

        [WebMethod]
        public string GetBestRatedVideos(int numItems, string encryptedNetworkAlias)
        {
            // Ties in likes are broken by display name, so the order stays stable between calls.
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                ResourceList("BestRatedVideos", "NumCourses", VisibleResources(dc).Where(r => r.IsVideo).OrderByDescending(r => r.LikeCount).ThenBy(r => r.DisplayName), numItems));
        }

        [WebMethod]
        public string GetTrendingVideos(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                ResourceList("TrendingVideos", "NumCourses", VisibleResources(dc).Where(r => r.IsVideo).OrderByDescending(r => r.ViewCount).ThenBy(r => r.DisplayName), numItems));
        }

        [WebMethod]
        public string GetTrendingResources(int numItems, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                ResourceList("TrendingResources", "NumCourses", VisibleResources(dc).OrderByDescending(r => r.ViewCount).ThenBy(r => r.DisplayName), numItems));
        }

        /// <summary>
        /// This returns one Course element per matching course, each holding its e-learning entry,
        /// file attachments and link attachments as Resource elements. Unlike GetMyTrainingCourses,
        /// the search text is matched against titles only.
        /// </summary>
        [WebMethod]
        public string GetMyTrainingResourcesV2(int numItems, string tagIDs, bool allTags, string searchText, bool includeCourseTitles, bool includeCoursesWithoutResources,
            bool includeELearningResources, bool includeFileResources, bool includeLinkResources, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int userID = user.ID;
                var mine = MyCourseIDs(dc, userID);
                IQueryable<TrainingCourse> courses = ActiveCourses(dc).Where(c => mine.Contains(c.ID));
                List<int> tags = AnyTagsFilter(tagIDs, false);
                if (tags.Count > 0)
                {
                    courses = allTags
                        ? tags.Aggregate(courses, (q, id) => q.Where(c => dc.TrainingCourseTags.Any(t => t.TrainingCourseID == c.ID && t.TagID == id)))
                        : courses.Where(c => dc.TrainingCourseTags.Any(t => t.TrainingCourseID == c.ID && tags.Contains(t.TagID)));
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string search = searchText.Trim().ToLower();
                    courses = courses.Where(c => c.Title.ToLower().Contains(search));
                }
                var root = new XElement("TrainingResources");
                int count = 0;
                // All matching courses are loaded and walked, so the count covers every course
                // kept, not just the ones written.
                foreach (TrainingCourse course in courses.OrderBy(c => c.Title).ToList())
                {
                    var resources = new List<XElement>();
                    if (includeELearningResources && course.ELearningContent)
                    {
                        resources.Add(new XElement("Resource", new XElement("Type", "ELearning"), new XElement("Title", course.Title ?? ""),
                            new XElement("Url", Paths.VelreVioUrl() + "/learner/#/course/" + course.ID)));
                    }
                    int courseID = course.ID;
                    // The attachments are read with one query per course.
                    foreach (TrainingCourseFileAttachment file in dc.TrainingCourseFileAttachments.Where(f => f.TrainingCourseID == courseID).ToList())
                    {
                        // A file name that starts with "http" in any case is treated as a link,
                        // and the name itself becomes the Url. Any other name is served by
                        // attachment id.
                        bool isLink = (file.FileName ?? "").StartsWith("http", StringComparison.OrdinalIgnoreCase);
                        if ((isLink && includeLinkResources) || (!isLink && includeFileResources))
                        {
                            resources.Add(new XElement("Resource", new XElement("Type", isLink ? "Link" : "File"), new XElement("Title", file.FileName ?? ""),
                                new XElement("Url", isLink ? file.FileName : Paths.VelreVioUrl() + "/TrainingCourseAttachmentRouter.aspx?id=" + file.ID)));
                        }
                    }
                    // A course with no resources left after the type switches is skipped entirely,
                    // and not counted, unless courses without resources are asked for.
                    if (resources.Count == 0 && !includeCoursesWithoutResources)
                    {
                        continue;
                    }
                    count++;
                    // Only the first numItems kept courses are written, while counting goes on.
                    // For courses A (no resources), B and C with numItems 1, A is skipped, B is
                    // written, and the count ends at 2.
                    if (count <= numItems)
                    {
                        root.Add(new XElement("Course", new XElement("ID", course.ID), includeCourseTitles ? new XElement("Title", course.Title ?? "") : null, resources));
                    }
                }
                // The count is known only after the loop, so AddFirst puts it ahead of the Course
                // elements already added.
                root.AddFirst(new XElement("NumTrainingResources", count));
                return root.ToString();
            });
        }

        #endregion

        #region Activity

        /// <summary>
        /// The total is counted before paging, and the newest numItems entries are loaded. The
        /// names come from the import users table, in one query for just the user ids on this page.
        /// A user with no row there shows an empty name.
        /// </summary>
        private static string ActivityList(string root, IQueryable<ActivityLogEntry> activities, int numItems, bool includePictures, DataContext dc, User user)
        {
            int total = activities.Count();
            // Sorting here overrides any order the caller gave, so every activity list is newest
            // first.
            var list = activities.OrderByDescending(a => a.DateCreated).Take(Math.Max(numItems, 0)).ToList();
            var userIDs = list.Select(a => a.UserID).Distinct().ToList();
            var names = dc.DataImportUsers.Where(u => userIDs.Contains(u.ID)).ToList()
                .ToDictionary(u => u.ID, u => ((u.FirstName ?? "") + " " + (u.LastName ?? "")).Trim());
            return new XElement(root, new XElement("numActivities", total),
                list.Select(a => new XElement("Activity",
                    new XElement("ID", a.ID),
                    new XElement("ActivityTypeID", a.ActivityTypeID),
                    new XElement("ActivityType", ActivityTypeName(a.ActivityTypeID)),
                    new XElement("User", names.ContainsKey(a.UserID) ? names[a.UserID] : ""),
                    includePictures ? new XElement("Picture", Paths.VelreVioUrl() + "/Data/Pictures/" + a.UserID + ".jpg") : null,
                    new XElement("Description", a.Description ?? ""),
                    new XElement("Date", TimeZoneUtils.ToLocalTime(user.ssTimeZone, a.DateCreated).ToString("s"))))).ToString();
        }

        /// <summary>
        /// The id list turns into an IN test in the query, and it leaves out the sign-in types.
        /// </summary>
        private static readonly List<int> LearningActivityTypeIDs = LearningActivityTypes.Keys.ToList();

        /// <summary>
        /// The name is the enum name with spaces inserted between a lowercase and an uppercase
        /// letter, so "AbcDef" becomes "Abc Def". An id in neither table comes back as its number.
        /// </summary>
        private static string ActivityTypeName(int id)
        {
            string name;
            return LearningActivityTypes.TryGetValue(id, out name) || TeachingActivityTypes.TryGetValue(id, out name) ? name : id.ToString();
        }

        /// <summary>
        /// includePictures arrives as text; ToBool with false as the fallback decides whether the
        /// Picture element is added.
        /// </summary>
        [WebMethod]
        public string GetLearningActivityFeed(int numItems, string includePictures, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                ActivityList("LearningActivityFeed", dc.ActivityLogs.Where(a => LearningActivityTypeIDs.Contains(a.ActivityTypeID)), numItems, includePictures.ToBool(false), dc, user));
        }

        /// <summary>The learning opportunities: courses and events recently added to the catalogue, newest first.</summary>
        [WebMethod]
        public string GetLearningOpportunityFeed(int numItems, string includePictures, string encryptedNetworkAlias)
        {
            // The feed merges up to numItems newest active courses with up to numItems soonest
            // upcoming events, sorts them by date with the latest first, and keeps numItems of
            // them. With numItems 2, two courses and two events make four candidates, and the two
            // with the latest dates remain. A course is dated by its creation and an event by its
            // start.
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                DateTime now = DateTime.UtcNow;
                var courses = ActiveCourses(dc).OrderByDescending(c => c.DateCreated).Take(Math.Max(numItems, 0)).ToList()
                    .Select(c => new { Date = c.DateCreated, Element = new XElement("Activity", new XElement("ID", c.ID), new XElement("ActivityType", "New course"),
                        new XElement("Description", c.Title ?? ""), new XElement("Date", TimeZoneUtils.ToLocalTime(user.ssTimeZone, c.DateCreated).ToString("s")), new XElement("Url", Paths.VelreVioUrl() + "/learner/#/course/" + c.ID)) });
                var events = dc.CalendarEvents.Where(e => !e.Cancelled && e.ParentID == null && e.StartTimeUTC >= now).OrderBy(e => e.StartTimeUTC).Take(Math.Max(numItems, 0)).ToList()
                    .Select(e => new { Date = e.StartTime, Element = new XElement("Activity", new XElement("ID", e.ID), new XElement("ActivityType", "Upcoming event"),
                        new XElement("Description", e.Title ?? ""), new XElement("Date", TimeZoneUtils.ToLocalTime(user.ssTimeZone, e.StartTime).ToString("s")), new XElement("Url", Paths.VelreVioUrl() + "/learner/#/event/" + e.ID)) });
                // The total adds every active course to every upcoming event, so it can be far
                // larger than the number of items shown.
                int total = ActiveCourses(dc).Count() + dc.CalendarEvents.Count(e => !e.Cancelled && e.ParentID == null && e.StartTimeUTC >= now);
                return new XElement("LearningOpportunityFeed", new XElement("numActivities", total),
                    courses.Concat(events).OrderByDescending(o => o.Date).Take(Math.Max(numItems, 0)).Select(o => o.Element)).ToString();
            });
        }

        /// <summary>
        /// The result lists learning activity, narrowed to the user's circle unless includeEveryone
        /// is set, then by activity type. An activity type list that is empty or holds -1 applies
        /// no type filter.
        /// </summary>
        [WebMethod]
        public string GetLearningActivity(int numItems, string tagIDs, bool allTags, bool includeEveryone, string activityTypeIDs, string includePictures, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                int userID = user.ID;
                IQueryable<ActivityLogEntry> activities = dc.ActivityLogs.Where(a => LearningActivityTypeIDs.Contains(a.ActivityTypeID));
                if (!includeEveryone)
                {
                    // the user's network: the people who report to the user and the user's manager
                    var network = dc.DataImportUsers.Where(u => u.DirectManagerID == userID).Select(u => u.ID).ToList();
                    // The list holds the ids of users whose direct manager is this user, plus the
                    // user's own id. It is loaded into memory first and then used as an IN test.
                    network.Add(userID);
                    activities = activities.Where(a => network.Contains(a.UserID));
                }
                List<int> types = IDs(activityTypeIDs);
                if (types.Count > 0 && !types.Contains(-1))
                {
                    activities = activities.Where(a => types.Contains(a.ActivityTypeID));
                }
                return ActivityList("LearningActivity", activities, numItems, includePictures.ToBool(false), dc, user);
            });
        }

        /// <summary>
        /// Even after a valid encrypted alias, a networkAlias that differs from the user's own
        /// alias, ignoring case, returns CannotAuthenticate. A null and an empty alias compare as
        /// equal.
        /// </summary>
        [WebMethod]
        public string GetRecentActivityForUser(string networkAlias, int numItems, string activityTypeIDs, string includePictures, string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                // only the signed-in user's own activity: the alias must be the one encrypted
                if (!string.Equals(networkAlias ?? "", user.NetworkAlias ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    return CannotAuthenticate;
                }
                int userID = user.ID;
                IQueryable<ActivityLogEntry> activities = dc.ActivityLogs.Where(a => a.UserID == userID && LearningActivityTypeIDs.Contains(a.ActivityTypeID));
                List<int> types = IDs(activityTypeIDs);
                if (types.Count > 0 && !types.Contains(-1))
                {
                    activities = activities.Where(a => types.Contains(a.ActivityTypeID));
                }
                return ActivityList("RecentActivity", activities, numItems, includePictures.ToBool(false), dc, user);
            });
        }

        #endregion

        #region Lists of tags, activity types and locations

        /// <summary>
        /// The result is a run of &lt;tag&gt;id,name&lt;/tag&gt; fragments with no root element,
        /// and names are HTML-encoded. No tags give an empty string.
        /// </summary>
        private static string Tags(IEnumerable<TagRow> tags)
        {
            var sb = new StringBuilder();
            foreach (TagRow tag in tags)
            {
                sb.Append("<tag>").Append(tag.ID).Append(',').Append(System.Web.HttpUtility.HtmlEncode(tag.Name)).Append("</tag>");
            }
            return sb.ToString();
        }

        [WebMethod]
        public string GetAllTags(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) => Tags(dc.Tags.Where(t => !t.IsRetired).OrderBy(t => t.Name).ToList()));
        }

        [WebMethod]
        public string GetTrainingCourseTags(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                // Only tags linked to at least one course are returned, retired ones excluded,
                // sorted by name.
                var used = dc.TrainingCourseTags.Select(t => t.TagID);
                return Tags(dc.Tags.Where(t => !t.IsRetired && used.Contains(t.ID)).OrderBy(t => t.Name).ToList());
            });
        }

        [WebMethod]
        public string GetTrainingEventTags(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                // an event carries the tags of its course
                var courses = dc.CalendarEvents.Where(e => e.TrainingCourseID != null).Select(e => e.TrainingCourseID.Value);
                var used = dc.TrainingCourseTags.Where(t => courses.Contains(t.TrainingCourseID)).Select(t => t.TagID);
                return Tags(dc.Tags.Where(t => !t.IsRetired && used.Contains(t.ID)).OrderBy(t => t.Name).ToList());
            });
        }

        /// <summary>
        /// Each type is written as two value elements, the id first and then the HTML-encoded name,
        /// with no root element around them.
        /// </summary>
        private static string ActivityTypes(IEnumerable<KeyValuePair<int, string>> types)
        {
            var sb = new StringBuilder();
            foreach (var type in types)
            {
                sb.Append("<activityType><value>").Append(type.Key).Append("</value><value>")
                  .Append(System.Web.HttpUtility.HtmlEncode(type.Value)).Append("</value></activityType>");
            }
            return sb.ToString();
        }

        [WebMethod]
        public string GetLearningActivityTypes(string encryptedNetworkAlias)
        {
            // The teaching table is always empty, so the teaching types give an empty string and
            // the combined list equals the learning list.
            return WithUser(encryptedNetworkAlias, (user, dc) => ActivityTypes(LearningActivityTypes));
        }

        [WebMethod]
        public string GetTeachingActivityTypes(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) => ActivityTypes(TeachingActivityTypes));
        }

        [WebMethod]
        public string GetActivityTypes(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) => ActivityTypes(LearningActivityTypes.Concat(TeachingActivityTypes)));
        }

        [WebMethod]
        public string GetOfficeLocations(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
            {
                var sb = new StringBuilder();
                foreach (CompanyLocation location in dc.CompanyLocations.OrderBy(l => l.Name).ToList())
                {
                    sb.Append("<location>").Append(location.ID).Append(',').Append(System.Web.HttpUtility.HtmlEncode(location.Name)).Append("</location>");
                }
                return sb.ToString();
            });
        }

        #endregion

        #region Post messages (the web part's settings pane reads the choices from its parent page)

        /// <summary>A script that posts {type, items:[{id,title}]} to the page that holds the web part's frame.</summary>
        private static string PostMessage(string type, IEnumerable<KeyValuePair<int, string>> items)
        {
            // The message is serialized twice: first to JSON, then as a JavaScript string literal
            // holding that JSON. The parent therefore receives a string such as
            // {"type":"tags","items":[{"id":3,"title":"A"}]} that it must parse itself.
            var message = new { type, items = items.Select(i => new { id = i.Key, title = i.Value }).ToList() };
            // The script posts only when it runs inside a frame, and '*' lets any parent origin
            // receive the message.
            return "if (window.parent && window.parent !== window) { window.parent.postMessage("
                   + new JavaScriptSerializer().Serialize(new JavaScriptSerializer().Serialize(message)) + ", '*'); }";
        }

        [WebMethod]
        public string GetPostMessageForMyActivityTypes(string encryptedNetworkAlias)
        {
            // Because the teaching types are empty, this posts the same items as the learning
            // activity types, under a different type name.
            return WithUser(encryptedNetworkAlias, (user, dc) => PostMessage("myActivityTypes", LearningActivityTypes.Concat(TeachingActivityTypes)));
        }

        [WebMethod]
        public string GetPostMessageForLearningActivityTypes(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) => PostMessage("learningActivityTypes", LearningActivityTypes));
        }

        [WebMethod]
        public string GetPostMessageForTags(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                PostMessage("tags", dc.Tags.Where(t => !t.IsRetired).OrderBy(t => t.Name).ToList().Select(t => new KeyValuePair<int, string>(t.ID, t.Name))));
        }

        [WebMethod]
        public string GetPostMessageForOfficeLocations(string encryptedNetworkAlias)
        {
            return WithUser(encryptedNetworkAlias, (user, dc) =>
                PostMessage("officeLocations", dc.CompanyLocations.OrderBy(l => l.Name).ToList().Select(l => new KeyValuePair<int, string>(l.ID, l.Name))));
        }

        #endregion

        #region Parameters

        /// <summary>
        /// The text is split on commas, each part is trimmed and parsed, and anything that does not
        /// parse is dropped. Thus "3, x,,7" gives [3, 7], and null or "" gives an empty list.
        /// int.MinValue is the parse fallback, so that value itself can never be passed through.
        /// </summary>
        private static List<int> IDs(string csv)
        {
            return (csv ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim().ToInt(int.MinValue)).Where(i => i != int.MinValue).ToList();
        }

        /// <summary>
        /// This holds the ids only when allTags is true, while AnyTagsFilter holds them only when
        /// it is false, so at most one of the two filters ever applies.
        /// </summary>
        private static List<int> AllTagsFilter(string tagIDs, bool allTags)
        {
            return allTags ? IDs(tagIDs) : new List<int>();
        }

        private static List<int> AnyTagsFilter(string tagIDs, bool allTags)
        {
            return allTags ? new List<int>() : IDs(tagIDs);
        }

        #endregion
    }
}
