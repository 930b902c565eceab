using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace BrasaRa.DataObjects
{
    // The data the mobile app's start screen (VelreVio.Learner.API.LearnerDroidController) reads.

    public partial class User
    {
        /// <summary>The signed-in user is an employee (not an external learner).</summary>
        public static bool IsEmployeeUser
        {
            get { return CurrentUserID > 0 && !CurrentUser.IsExternal; }
        }

        /// <summary>The signed-in user runs courses (the Training role, or an administrator).</summary>
        public static bool IsCourseDirector
        {
            get { return UserRole.userIsTraining(); }
        }

        /// <summary>The organisational group the user belongs to: the user's location.</summary>
        public int OrganizationalGroupID
        {
            get { return LocationID; }
        }

        /// <summary>The signed-in user's registration: the registration code used and the agreement to the site's terms.</summary>
        public static UserRegistration CurrentUserGTS()
        {
            return new UserRegistration(CurrentUser);
        }
    }

    /// <summary>A user's registration with the site: the self-registration code the user signed up with, and the terms agreed to.</summary>
    public class UserRegistration
    {
        private readonly User _user;

        internal UserRegistration(User user)
        {
            _user = user;
        }

        /// <summary>The registration token the user signed up with ("" when the user was imported or added).</summary>
        public string RegistrationCode
        {
            get
            {
                using (DataContext dc = Database.DataContext())
                {
                    int userId = _user.ID;
                    return dc.RegistrationTokens.Where(t => t.UserID == userId).OrderByDescending(t => t.DateUsed).Select(t => t.TokenValue).FirstOrDefault() ?? "";
                }
            }
        }

        /// <summary>The user's agreement to the site's terms of service (one for every group).</summary>
        public SchoolAgreement GetCurrentSchoolAgreement(int organizationalGroupID)
        {
            return new SchoolAgreement { ValidAgreement = _user.TermsOfServiceAccepted };
        }

        public class SchoolAgreement
        {
            public bool ValidAgreement;
        }
    }

    public partial class Users
    {
        /// <summary>
        /// The user takes training paid for: employees are, their employer holds the site's licence (the site sells nothing
        /// to anyone else).
        /// </summary>
        public static bool IsEmployeePayingUser(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                return dc.DataImportUsers.Any(u => u.ID == userId && u.IsEmployee && !u.Disabled);
            }
        }

        /// <summary>The signed-in user is an external learner (not an employee).</summary>
        public static bool IsExternalUser
        {
            get { return User.CurrentUserID > 0 && User.CurrentUser.IsExternal; }
        }

        /// <summary>
        /// External learners pay for their assignments under an unpaid-assignment policy; this site sells no training, so
        /// no user is under one.
        /// </summary>
        public static bool HasExternalUnpaidAssignmentPolicy(int userId)
        {
            return false;
        }
    }

    /// <summary>The API request being answered.</summary>
    public static class APIActivityRequest
    {
        /// <summary>Milliseconds since the request came in.</summary>
        public static long AMOUNT_OF_TIME_FOR_TRANSACTION
        {
            get { return HttpContext.Current == null ? 0 : (long)(DateTime.Now - HttpContext.Current.Timestamp).TotalMilliseconds; }
        }
    }

    public class BaseMethods
    {
        /// <summary>Milliseconds from the first time to the second (negative when the second is earlier).</summary>
        public double GetRemainingDuration(DateTime from, DateTime until)
        {
            return (until - from).TotalMilliseconds;
        }
    }

    public partial class TrainingCourses
    {
        /// <summary>The name of the course's picture in ~/Data/TrainingCourseImages (the course ID), or "default" when it has none.</summary>
        public string CoursePicExists(int courseId)
        {
            string file = Path.Combine(Database.DataDirectory, "TrainingCourseImages", courseId + ".png");
            return File.Exists(file) ? courseId.ToString() : "default";
        }
    }

    /// <summary>The discussion walls of the groups: this site keeps none, so there are no posts.</summary>
    public static class TrainingWallConversations
    {
        public static int select_count_totalNewPosts(int userId, int groupId)
        {
            return 0;
        }
    }

    /// <summary>The discussion groups: this site keeps none.</summary>
    public static class TrainingWallGroups
    {
        public static int select_totalGroupsWithAccess(int userId)
        {
            return 0;
        }
    }

    public static class TrainingSubscriptions
    {
        /// <summary>How many courses the user keeps on the wish list.</summary>
        public static int GetSubscriptionsCount(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                return dc.TrainingCourseSubscriptions.Count(s => s.UserID == userId);
            }
        }
    }

    public partial class TrainingLearningPlans
    {
        /// <summary>The plans the user is enrolled in.</summary>
        public List<LearningPlanRow> RetrieveByUser(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                var ids = dc.LearningPlanEnrolledUsers.Where(e => e.UserID == userId && e.Subscribed).Select(e => e.LearningPlanID).ToList();
                return dc.LearningPlans.Where(p => ids.Contains(p.ID) && !p.Deleted).ToList();
            }
        }
    }

    /// <summary>Runs the database's stored functions by name, for the pages that read their results as tables.</summary>
    public class SchoolCenterPortalPrototypeObjectDataSource
    {
        private readonly string _connectionString;

        public SchoolCenterPortalPrototypeObjectDataSource() : this(Database.GetVelreVioConnectionString())
        {
        }

        public SchoolCenterPortalPrototypeObjectDataSource(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// The rows of the function ("[name]" or "name") called with the arguments "@Name=value,@Other=value" (by name).
        /// </summary>
        public DataTable GetObjectBySprocParams(string sprocName, string sprocParams)
        {
            using (var connection = new NpgsqlConnection(_connectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                var arguments = new List<string>();
                int i = 0;
                foreach (Match m in Regex.Matches(sprocParams ?? "", @"@(\w+)\s*=\s*([^,]*)"))
                {
                    string value = m.Groups[2].Value.Trim().Trim('\'');
                    arguments.Add("\"" + m.Groups[1].Value + "\" => @p" + i);
                    int number;
                    command.Parameters.AddWithValue("p" + i, int.TryParse(value, out number) ? (object)number : value);
                    i++;
                }
                command.CommandText = "SELECT * FROM \"" + sprocName.Trim('[', ']', ' ').Replace("\"", "") + "\"(" + string.Join(", ", arguments) + ")";
                var table = new DataTable(sprocName);
                using (var reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }

        /// <summary>The stored functions the mobile app's start screen calls.</summary>
        internal static void CreateFunctions(DataContext dc)
        {
            // Posts needing the user's attention: this site keeps no discussion walls or private messages.
            dc.Db.Database.ExecuteSqlRaw("CREATE OR REPLACE FUNCTION \"rp_User_get_attentionNeededPostsCount\"(\"UserID\" integer) RETURNS TABLE(\"Count\" integer) AS $$ SELECT 0 $$ LANGUAGE sql STABLE");
            // The events still to come that the user is registered for (the column is named as the app reads it).
            dc.Db.Database.ExecuteSqlRaw("CREATE OR REPLACE FUNCTION \"rp_Training_CalendarEvents_select_allByUserIDCount\"(\"userID\" integer) RETURNS TABLE(\"Conversations_Count\" integer) AS $$ "
                + "SELECT COUNT(*)::integer FROM \"TrainingCourseScheduleRegistrants\" r JOIN \"CalendarEvents\" e ON e.\"ID\" = r.\"CalendarEventID\" "
                + "WHERE r.\"UserID\" = \"userID\" AND NOT r.\"IsEventContact\" AND NOT e.\"Cancelled\" AND e.\"StartTimeUTC\" >= (now() AT TIME ZONE 'UTC') $$ LANGUAGE sql STABLE");
        }
    }

    public partial class Database
    {
        /// <summary>A LINQ to SQL context on the LMS database's connection, for the calls that read stored functions through it (FromSqlQuery).</summary>
        public static System.Data.Linq.DataContext LinqDataContext()
        {
            return new System.Data.Linq.DataContext(new NpgsqlConnection(GetVelreVioConnectionString()));
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    public class rp_User_checkUserBoolsResult
    {
        public bool? IsUSAdmin { get; set; }
        public bool IsGroupResponsible { get; set; }
    }

    public class rp_Training_Catalog_select_allUnpaidAssignmentCountResult
    {
        public int? NumUnpaidAssignments { get; set; }
    }

    /// <summary>The count the stored function rp_Training_CalendarEvents_select_allByUserIDCount answers (mapped for LINQ to SQL's GetTable).</summary>
    [System.Data.Linq.Mapping.Table(Name = "rp_Training_CalendarEvents_select_allByUserIDCount")]
    public class SitePap_sp_CalendarEventRetrieveAllByUserIDResult
    {
        [System.Data.Linq.Mapping.Column]
        public int Conversations_Count { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>A context on the same database as the other.</summary>
        public DataContext(DataContext context) : this(context.Db.Database.GetDbConnection().ConnectionString)
        {
        }

        /// <summary>The user's flags: a US administrator; responsible for a discussion group (this site keeps none).</summary>
        public List<rp_User_checkUserBoolsResult> rp_User_checkUserBools(int userId)
        {
            bool isUSAdmin = UserRoleMemberships.Any(r => r.UserID == userId && r.RoleName == "US Administrator");
            return new List<rp_User_checkUserBoolsResult> { new rp_User_checkUserBoolsResult { IsUSAdmin = isUSAdmin, IsGroupResponsible = false } };
        }

        /// <summary>The user's assignments not paid for: this site sells no training, so none.</summary>
        public List<rp_Training_Catalog_select_allUnpaidAssignmentCountResult> rp_Training_Catalog_select_allUnpaidAssignmentCount(int userId)
        {
            return new List<rp_Training_Catalog_select_allUnpaidAssignmentCountResult> { new rp_Training_Catalog_select_allUnpaidAssignmentCountResult { NumUnpaidAssignments = 0 } };
        }
    }

    /// <summary>
    /// The counts of the mobile app's library: the courses the user may take, and those of the user's library (the
    /// e-learning courses the user entered and did not drop): all, in progress, not completed, completed.
    /// </summary>
    public static class TrainingCourseCatalogCounts
    {
        /// <summary>The courses the user may take.</summary>
        public static int GetAllCount(this Table<TrainingCourse> courses, int userId, bool isEmployee)
        {
            using (DataContext dc = Database.DataContext())
            {
                return TrainingCourses.VisibleToLearner(dc, userId).Count();
            }
        }

        private static List<int> Library(DataContext dc, int userId, string searchText)
        {
            var ids = dc.CourseDatas.Where(d => d.UserID == userId && d.DateDropped == null).Select(d => d.CreditCourseID).Distinct().ToList();
            IQueryable<TrainingCourse> library = dc.TrainingCourses.Where(c => ids.Contains(c.ID) && !c.Deleted);
            if (!string.IsNullOrEmpty(searchText))
            {
                string text = searchText.ToLower();
                library = library.Where(c => c.Title.ToLower().Contains(text));
            }
            return library.Select(c => c.ID).ToList();
        }

        private static List<int> Completed(DataContext dc, int userId, List<int> courseIds)
        {
            var done = dc.CourseDatas.Where(d => d.UserID == userId && d.DateCompleted != null && courseIds.Contains(d.CreditCourseID)).Select(d => d.CreditCourseID).ToList();
            done.AddRange(dc.TrainingCourseCompletions.Where(c => c.UserID == userId && courseIds.Contains(c.TrainingCourseID)
                && (c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed)).Select(c => c.TrainingCourseID).ToList());
            return done.Distinct().ToList();
        }

        public static int RetrieveCatalogCount(this Table<TrainingCourse> courses, int userId, string searchText)
        {
            using (DataContext dc = Database.DataContext())
            {
                return Library(dc, userId, searchText).Count;
            }
        }

        public static int RetrieveCatalogCountByCheckedOff(this Table<TrainingCourse> courses, int userId, string searchText)
        {
            using (DataContext dc = Database.DataContext())
            {
                return Completed(dc, userId, Library(dc, userId, searchText)).Count;
            }
        }

        public static int RetrieveCatalogCountByNotCheckedOff(this Table<TrainingCourse> courses, int userId, string searchText)
        {
            using (DataContext dc = Database.DataContext())
            {
                List<int> library = Library(dc, userId, searchText);
                return library.Count - Completed(dc, userId, library).Count;
            }
        }

        /// <summary>The library's courses the user entered and has not completed.</summary>
        public static int RetrieveCatalogCountByCheckInProgress(this Table<TrainingCourse> courses, int userId, string searchText)
        {
            using (DataContext dc = Database.DataContext())
            {
                List<int> library = Library(dc, userId, searchText);
                List<int> completed = Completed(dc, userId, library);
                return dc.CourseDatas.Where(d => d.UserID == userId && d.LastEntered != null && library.Contains(d.CreditCourseID)).Select(d => d.CreditCourseID)
                    .Distinct().ToList().Count(id => !completed.Contains(id));
            }
        }
    }

    public static class LinqTableExtensions
    {
        /// <summary>
        /// The rows of a stored function called as "name @arg={0}, @other={1}", on the table's context's connection, read
        /// into T by column name.
        /// </summary>
        public static IEnumerable<T> FromSqlQuery<T>(this System.Data.Linq.Table<T> table, string query, params object[] args) where T : class, new()
        {
            Match call = Regex.Match(query, @"^\s*\[?(\w+)\]?\s*(.*)$");
            var arguments = new List<string>();
            var result = new List<T>();
            DbConnection connection = table.Context.Connection;
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
            {
                connection.Open();
            }
            try
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    foreach (Match m in Regex.Matches(call.Groups[2].Value, @"@(\w+)\s*=\s*\{(\d+)\}"))
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "p" + m.Groups[2].Value;
                        parameter.Value = args[int.Parse(m.Groups[2].Value)] ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                        arguments.Add("\"" + m.Groups[1].Value + "\" => @p" + m.Groups[2].Value);
                    }
                    command.CommandText = "SELECT * FROM \"" + call.Groups[1].Value + "\"(" + string.Join(", ", arguments) + ")";
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new T();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                                if (property != null && !reader.IsDBNull(i))
                                {
                                    property.SetValue(row, Convert.ChangeType(reader.GetValue(i), Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
                                }
                            }
                            result.Add(row);
                        }
                    }
                }
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
            return result;
        }
    }
}
