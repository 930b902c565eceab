using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using BrasaRa.DataObjects.Entities;
using Newtonsoft.Json;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// The activity streams read from the activity log: pages of entries (ActivityType, ObjectID, UserID, ActivityTime,
    /// Social_IsAnonymous, FormatValues) and the message that tells of one entry. The link type says where the
    /// message's links lead.
    /// </summary>
    public abstract class Activities
    {
        public enum LINK_TYPES
        {
            Learner,
            MyActivity,
            Manager,
            SharePoint
        }

        protected readonly LINK_TYPES LinkType;

        protected Activities(LINK_TYPES linkType)
        {
            LinkType = linkType;
        }

        /// <summary>The activity types this stream shows, with the verb that tells of each.</summary>
        protected abstract Dictionary<int, string> Verbs { get; }

        /// <summary>One page (skip entries, then pageSize) of the entries of the given types by the given users (null: anyone), newest first.</summary>
        protected DataSet Page(IEnumerable<int> types, List<int> userIds, int pageSize, int skip)
        {
            List<int> typeIds = types.ToList();
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                IQueryable<ActivityLogEntry> entries = dc.ActivityLogs.Where(a => typeIds.Contains(a.ActivityTypeID));
                if (userIds != null)
                {
                    entries = entries.Where(a => userIds.Contains(a.UserID));
                }
                List<ActivityLogEntry> page = entries.OrderByDescending(a => a.DateCreated).Skip(Math.Max(skip, 0)).Take(Math.Max(pageSize, 0)).ToList();
                // the person an entry tells of: the one it targets (the employee assigned a plan), else the one who did it
                Func<ActivityLogEntry, int> person = a => a.TargetUserID ?? a.UserID;
                List<int> posters = page.Select(person).Distinct().ToList();
                Dictionary<int, bool> anonymous = dc.DataImportUsers.Where(u => posters.Contains(u.ID)).ToList()
                    .ToDictionary(u => u.ID, u => !string.IsNullOrEmpty(u.Settings) && u.Settings.Contains("\"Social_IsAnonymous\":true"));
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Activities", page,
                    DataTables.Col<ActivityLogEntry>("ActivityType", a => a.ActivityTypeID),
                    DataTables.Col<ActivityLogEntry>("ObjectID", a => a.ObjectID),
                    DataTables.Col<ActivityLogEntry>("UserID", a => person(a)),
                    DataTables.Col<ActivityLogEntry>("ActivityTime", a => a.DateCreated),
                    DataTables.Col<ActivityLogEntry>("Social_IsAnonymous", a => anonymous.ContainsKey(person(a)) && anonymous[person(a)]),
                    DataTables.Col<ActivityLogEntry>("FormatValues", a => JsonConvert.SerializeObject(new[] { a.Description ?? "", person(a).ToString() }))));
                return ds;
            }
        }

        /// <summary>The user and the people of the user's network: the user's manager, the manager's other reports and the user's reports.</summary>
        protected static List<int> Network(int userID)
        {
            using (DataContext dc = Database.DataContext())
            {
                int? managerId = dc.DataImportUsers.Where(u => u.ID == userID).Select(u => u.DirectManagerID).FirstOrDefault();
                List<int> ids = dc.DataImportUsers
                    .Where(u => u.DirectManagerID == userID || (managerId != null && (u.ID == managerId || u.DirectManagerID == managerId)))
                    .Select(u => u.ID).ToList();
                ids.Add(userID);
                return ids.Distinct().ToList();
            }
        }

        /// <summary>
        /// The message of one entry as HTML (the person links to their profile unless anonymous) and as plain text.
        /// formatValues is the JSON array the page of entries gave (the entry's description, then the id of the person it tells
        /// of, who is named in place of userID, the reader's id that the feeds give).
        /// </summary>
        public string GetFormattedMessage(out int? visibleToLocationID, out string privilegeTokenSchedule, out string plainText, int activityType, int userID, int objectID,
            string formatValues = null, bool isAnonymous = false, string returnUserInfo = null, SSTimeZone timeZone = null)
        {
            visibleToLocationID = null;
            privilegeTokenSchedule = null;
            string[] values = string.IsNullOrEmpty(formatValues) ? new string[0] : JsonConvert.DeserializeObject<string[]>(formatValues);
            string verb;
            if (!Verbs.TryGetValue(activityType, out verb))
            {
                verb = "did";
            }
            if (values.Length > 1)
            {
                userID = values[1].ToInt(userID);
            }
            string who = isAnonymous ? "Someone" : User.Get(userID, false).FullName;
            string what = values.Length > 0 && !string.IsNullOrEmpty(values[0]) ? values[0] : "#" + objectID;
            plainText = HttpUtility.HtmlEncode(who + " " + verb + " " + what);
            string personLink = isAnonymous || LinkType == LINK_TYPES.SharePoint
                ? HttpUtility.HtmlEncode(who)
                : "<a href=\"" + Paths.VelreVioUrl() + "/learner/#/profile/" + userID + "\">" + HttpUtility.HtmlEncode(who) + "</a>";
            return personLink + " " + HttpUtility.HtmlEncode(verb) + " <b>" + HttpUtility.HtmlEncode(what) + "</b>";
        }
    }

    /// <summary>The learning activity of the user's network (or of everyone): wish lists and learning plan enrolments as logged.</summary>
    public class SocialActivities : Activities
    {
        private static readonly Dictionary<int, string> SocialVerbs = new Dictionary<int, string>
        {
            { (int)ActivityLog.ActivityTypeID.AddSubscription, "added to the wish list" },
            { (int)ActivityLog.ActivityTypeID.LearningPlanAdd, "enrolled in the learning plan" },
            { (int)ActivityLog.ActivityTypeID.AssignedLearningPlan, "was assigned the learning plan" },
            { (int)ActivityLog.ActivityTypeID.UserAssignedPlan, "was assigned the learning plan" },
            { (int)ActivityLog.ActivityTypeID.UserAssignedFreePlan, "was assigned the learning plan" }
        };

        public SocialActivities(LINK_TYPES linkType) : base(linkType)
        {
        }

        protected override Dictionary<int, string> Verbs { get { return SocialVerbs; } }

        /// <summary>
        /// A page of the learning activity the user may see. The include switches choose the kinds shown (kinds this data
        /// layer does not log give no entries); includeEveryone widens the stream from the user's network to everyone.
        /// </summary>
        public DataSet RetrieveActivities(int userID, bool includeMine, int page, int pageSize, string searchText, bool onlyMine, int activityTypeID,
            bool includeEveryone, bool includeWishLists, bool includeEventRegistrations, bool includeEventAttendance, bool includeInstructorFeedback,
            bool includeTrainingCourseFeedback, bool includeELearningViews, bool includeELearningCompletions, bool includeAttachmentViews,
            bool includeLearningPlanEnrollments, bool includeLearningPlanCompletions, bool includeHidden, int skip)
        {
            var types = new List<int>();
            if (includeWishLists)
            {
                types.Add((int)ActivityLog.ActivityTypeID.AddSubscription);
            }
            if (includeLearningPlanEnrollments)
            {
                types.AddRange(new[] { ActivityLog.ActivityTypeID.LearningPlanAdd, ActivityLog.ActivityTypeID.AssignedLearningPlan, ActivityLog.ActivityTypeID.UserAssignedPlan, ActivityLog.ActivityTypeID.UserAssignedFreePlan }.Cast<int>());
            }
            if (activityTypeID > 0)
            {
                types = types.Where(t => t == activityTypeID).ToList();
            }
            List<int> users = onlyMine ? new List<int> { userID } : includeEveryone ? null : Network(userID);
            if (users != null && !includeMine)
            {
                users.Remove(userID);
            }
            return Page(types, users, pageSize, skip);
        }
    }

    /// <summary>The teaching activity (courses, events, plans, tags created or updated, resources uploaded): none is logged by this data layer.</summary>
    public class TeachingActivities : Activities
    {
        public TeachingActivities(LINK_TYPES linkType) : base(linkType)
        {
        }

        protected override Dictionary<int, string> Verbs { get { return new Dictionary<int, string>(); } }

        /// <summary>A page of the teaching activity of the kinds chosen, at the office location (0 or less: all).</summary>
        public DataSet RetrieveActivities(int userID, bool includeMine, int page, int pageSize, string searchText, bool onlyMine,
            bool includeCourseCreations, bool includeCourseUpdates, bool includeEventCreations, bool includeEventUpdates,
            bool includeLearningPlanCreations, bool includeLearningPlanUpdates, bool includeTagCreations, bool includeTagUpdates,
            bool includeResourceUploads, int officeLocationID, int skip)
        {
            return Page(Verbs.Keys, onlyMine ? new List<int> { userID } : null, pageSize, skip);
        }
    }
}
