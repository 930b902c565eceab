/*
 * Wraps one users-table row (DataImportUser) in a User whose properties read and write that row in
 * memory. Lookups by id or by one identifying argument load a row and set Retrieved only when one
 * is found, so callers test Retrieved rather than null. Boolean switches live as a JSON dictionary
 * in the row's Settings column, parsed once into _settings and rewritten on each change. The
 * sign-in paths find the user, check the PBKDF2 hash where a password is given, and stamp
 * LastLogin. Save inserts or updates the row; the other members open their own DataContext for
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using BrasaRa.DataObjects.Entities;
using Newtonsoft.Json;

namespace BrasaRa.DataObjects
{
    /// <summary>A person of the LMS: a row of the users table (DataImportUsers) with its roles and preferences.</summary>
    public partial class User
    {
        /// <summary>
        /// Only the first non-blank member is used, checked in the order Email, NetworkAlias,
        /// ExternalId, Guid.
        /// </summary>
        public class UserArguments
        {
            public string Email { get; set; }
            public string NetworkAlias { get; set; }
            public string ExternalId { get; set; }
            public string Guid { get; set; }
        }

        /// <summary>
        /// A User always holds a row, so every property can be read before or without a load. Load
        /// replaces it only with a non-null row.
        /// </summary>
        private DataImportUser _row = new DataImportUser { LocationID = -9999, PreferredOfficeLocationID = -9999 };
        /// <summary>
        /// Parsed form of _row.Settings, null until the first GetSetting.
        /// </summary>
        private Dictionary<string, bool> _settings;

        /// <summary>
        /// Gives an empty user with Retrieved false; Login returns one of these on failure.
        /// </summary>
        public User()
        {
        }

        /// <summary>Finds the user by the first argument given: e-mail, network alias, external id or sign-in GUID.</summary>
        public User(UserArguments arguments)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Tracking is off because the row is only read here; later writes go through other
                // contexts.
                dc.ObjectTrackingEnabled = false;
                IQueryable<DataImportUser> users = dc.DataImportUsers;
                DataImportUser row = null;
                if (!string.IsNullOrWhiteSpace(arguments.Email))
                {
                    // Trimmed and lowercased, and compared with the lowercased column, so case and
                    // surrounding spaces don't matter; NetworkAlias below works the same way.
                    string email = arguments.Email.Trim().ToLower();
                    row = users.FirstOrDefault(u => u.EMail.ToLower() == email);
                }
                else if (!string.IsNullOrWhiteSpace(arguments.NetworkAlias))
                {
                    string alias = arguments.NetworkAlias.Trim().ToLower();
                    row = users.FirstOrDefault(u => u.NetworkAlias.ToLower() == alias);
                }
                else if (!string.IsNullOrWhiteSpace(arguments.ExternalId))
                {
                    // ExternalId is trimmed but compared exactly, case included.
                    string externalId = arguments.ExternalId.Trim();
                    row = users.FirstOrDefault(u => u.ExternalID == externalId);
                }
                else if (!string.IsNullOrWhiteSpace(arguments.Guid))
                {
                    Guid guid;
                    // A Guid string that does not parse leaves row null, so the user is not
                    // retrieved.
                    if (System.Guid.TryParse(arguments.Guid.Trim(), out guid))
                    {
                        row = users.FirstOrDefault(u => u.LoginGuid == guid);
                    }
                }
                // When no argument is given or nothing matches, row is null and the default row
                // stays.
                Load(row);
            }
        }

        /// <summary>
        /// Sets Retrieved only for a found row; a null row leaves the object as it was.
        /// </summary>
        private void Load(DataImportUser row)
        {
            if (row != null)
            {
                _row = row;
                Retrieved = true;
            }
        }

        /// <summary>
        /// True after a successful load or after Save.
        /// </summary>
        public bool Retrieved { get; private set; }

        /// <summary>
        /// ID and UserID are two names for the same column, as are eMail and EMail below.
        /// </summary>
        public int ID { get { return _row.ID; } set { _row.ID = value; } }
        public int UserID { get { return _row.ID; } set { _row.ID = value; } }
        public string FirstName { get { return _row.FirstName; } set { _row.FirstName = value; } }
        public string LastName { get { return _row.LastName; } set { _row.LastName = value; } }
        /// <summary>
        /// Each missing part counts as empty and the result is trimmed, so a null first name and
        /// last name "Lee" give "Lee".
        /// </summary>
        public string FullName { get { return ((_row.FirstName ?? "") + " " + (_row.LastName ?? "")).Trim(); } }
        /// <summary>
        /// With an empty first name, only the last name is returned, with no comma.
        /// </summary>
        public string FullNameLastFirst { get { return string.IsNullOrEmpty(_row.FirstName) ? (_row.LastName ?? "") : (_row.LastName ?? "") + ", " + _row.FirstName; } }
        public string eMail { get { return _row.EMail; } set { _row.EMail = value; } }
        public string EMail { get { return _row.EMail; } set { _row.EMail = value; } }
        public string NetworkAlias { get { return _row.NetworkAlias; } set { _row.NetworkAlias = value; } }
        public string ExternalID { get { return _row.ExternalID; } set { _row.ExternalID = value; } }
        public string WorkPhone { get { return _row.WorkPhone; } set { _row.WorkPhone = value; } }
        public string LearningSiteOnboardingGameAlert { get { return _row.LearningSiteOnboardingGameAlert; } set { _row.LearningSiteOnboardingGameAlert = value; } }
        public string JobTitle { get { return _row.JobTitle; } set { _row.JobTitle = value; } }
        public int LocationID { get { return _row.LocationID; } set { _row.LocationID = value; } }
        public string Location { get { return _row.Location; } set { _row.Location = value; } }
        public bool LocationSetByUser { get { return _row.LocationSetByUser; } set { _row.LocationSetByUser = value; } }
        public DateTime? DateHired { get { return _row.DateHired; } set { _row.DateHired = value; } }
        public int? DirectManagerID { get { return _row.DirectManagerID; } set { _row.DirectManagerID = value; } }
        /// <summary>
        /// An id of 0 or below counts as no manager.
        /// </summary>
        public bool HasManager { get { return _row.DirectManagerID.HasValue && _row.DirectManagerID.Value > 0; } }
        public bool Disabled { get { return _row.Disabled; } set { _row.Disabled = value; } }
        public int TimeZoneID { get { return _row.TimeZoneID; } set { _row.TimeZoneID = value; } }
        /// <summary>
        /// An empty stored value reads as the system default language, so setting null or "" makes
        /// reads follow that default.
        /// </summary>
        public string PreferredLanguage { get { return string.IsNullOrEmpty(_row.PreferredLanguage) ? new SystemConfiguration().DefaultLanguage : _row.PreferredLanguage; } set { _row.PreferredLanguage = value; } }
        public int PreferredOfficeLocationID { get { return _row.PreferredOfficeLocationID; } set { _row.PreferredOfficeLocationID = value; } }
        public string CustomFieldValue1 { get { return _row.CustomFieldValue1; } set { _row.CustomFieldValue1 = value; } }
        public string CustomFieldValue2 { get { return _row.CustomFieldValue2; } set { _row.CustomFieldValue2 = value; } }
        public string CustomFieldValue3 { get { return _row.CustomFieldValue3; } set { _row.CustomFieldValue3 = value; } }
        public string CustomFieldValue4 { get { return _row.CustomFieldValue4; } set { _row.CustomFieldValue4 = value; } }
        public string CustomFieldValue5 { get { return _row.CustomFieldValue5; } set { _row.CustomFieldValue5 = value; } }
        public string CustomFieldValue6 { get { return _row.CustomFieldValue6; } set { _row.CustomFieldValue6 = value; } }
        public string CustomFieldValue7 { get { return _row.CustomFieldValue7; } set { _row.CustomFieldValue7 = value; } }
        public string CustomFieldValue8 { get { return _row.CustomFieldValue8; } set { _row.CustomFieldValue8 = value; } }
        public string CustomFieldValue9 { get { return _row.CustomFieldValue9; } set { _row.CustomFieldValue9 = value; } }
        public string CustomFieldValue10 { get { return _row.CustomFieldValue10; } set { _row.CustomFieldValue10 = value; } }

        /// <summary>
        /// Any value that does not parse as a policy name, including null, reads as Off.
        /// </summary>
        private static SystemConfiguration.ManagerApprovalPolicyValue Policy(string value)
        {
            SystemConfiguration.ManagerApprovalPolicyValue policy;
            return Enum.TryParse(value, out policy) ? policy : SystemConfiguration.ManagerApprovalPolicyValue.Off;
        }

        /// <summary>Whether this user, as a manager, approves the courses the reports take.</summary>
        public SystemConfiguration.ManagerApprovalPolicyValue TrainingCourseApprovalPolicy
        {
            get { return Policy(_row.TrainingCourseApprovalPolicy); }
            // Stores the enum name, which Policy parses back on read.
            set { _row.TrainingCourseApprovalPolicy = value.ToString(); }
        }

        /// <summary>Whether this user, as a manager, approves the events the reports register for.</summary>
        public SystemConfiguration.ManagerApprovalPolicyValue CalendarEventApprovalPolicy
        {
            get { return Policy(_row.CalendarEventApprovalPolicy); }
            set { _row.CalendarEventApprovalPolicy = value.ToString(); }
        }

        /// <summary>The course approval policy of the user's manager (Off when the user has none).</summary>
        public SystemConfiguration.ManagerApprovalPolicyValue ManagerTrainingCourseApprovalPolicy
        {
            // Costs one database read on each access. If no manager row is found, the empty user's
            // stored value goes through Policy like any other.
            get { return HasManager ? Get(DirectManagerID.Value, true).TrainingCourseApprovalPolicy : SystemConfiguration.ManagerApprovalPolicyValue.Off; }
        }

        /// <summary>The user's assistants (who may act for the user).</summary>
        public List<SharedModels.FilterItem> GetUsersImpersonatedBy()
        {
            // Two queries: the assistant ids, then their user rows. ToList runs before the
            // projection so the name is built in memory, and an assistant id with no user row is
            // left out.
            int id = ID;
            using (DataContext dc = Database.DataContext())
            {
                var ids = dc.UserAssistants.Where(a => a.UserID == id).Select(a => a.AssistantUserID).ToList();
                return dc.DataImportUsers.Where(u => ids.Contains(u.ID)).ToList()
                    .Select(u => new SharedModels.FilterItem { Id = u.ID, Text = ((u.FirstName ?? "") + " " + (u.LastName ?? "")).Trim() }).ToList();
            }
        }

        /// <summary>
        /// Replaces the whole list in one SubmitChanges. Existing rows are deleted and the given
        /// ones inserted; null clears every assistant, the user's own id is skipped and duplicates
        /// are kept once, so [5, 5, 7, own id] stores 5 and 7.
        /// </summary>
        public void SaveUsersImpersonatedBy(List<SharedModels.FilterItem> assistants)
        {
            int id = ID;
            using (DataContext dc = Database.DataContext())
            {
                dc.UserAssistants.DeleteAllOnSubmit(dc.UserAssistants.Where(a => a.UserID == id));
                foreach (var assistant in (assistants ?? new List<SharedModels.FilterItem>()).Where(a => a.Id != id).GroupBy(a => a.Id).Select(g => g.First()))
                {
                    dc.UserAssistants.InsertOnSubmit(new UserAssistant { UserID = id, AssistantUserID = assistant.Id });
                }
                dc.SubmitChanges();
            }
        }

        /// <summary>
        /// Looked up on every access from the stored TimeZoneID.
        /// </summary>
        public SSTimeZone ssTimeZone { get { return SSTimeZone.Get(TimeZoneID); } }

        /// <summary>True when someone has this user as direct manager.</summary>
        public bool IsManager
        {
            get
            {
                int id = ID;
                using (DataContext dc = Database.DataContext())
                {
                    // Only enabled users count, so someone whose reports are all disabled is not a
                    // manager.
                    return dc.DataImportUsers.Any(u => u.DirectManagerID == id && !u.Disabled);
                }
            }
        }

        /// <summary>
        /// The JSON is parsed only when the cache is null, so later direct changes to _row.Settings
        /// are not seen by this instance. A missing key reads false, as does a stored false.
        /// </summary>
        private bool GetSetting(string name)
        {
            if (_settings == null)
            {
                _settings = string.IsNullOrEmpty(_row.Settings) ? new Dictionary<string, bool>() : JsonConvert.DeserializeObject<Dictionary<string, bool>>(_row.Settings);
            }
            bool value;
            return _settings.TryGetValue(name, out value) && value;
        }

        private void SetSetting(string name, bool value)
        {
            // Called to make sure the cache is loaded, so the keys already stored survive when the
            // dictionary is written back; without it _settings could still be null here.
            GetSetting(name);
            _settings[name] = value;
            // Writes every switch back into the row; Save persists it.
            _row.Settings = JsonConvert.SerializeObject(_settings);
        }

        /// <summary>
        /// Each switch's JSON key is the property's own name.
        /// </summary>
        public bool Social_IsAnonymous { get { return GetSetting("Social_IsAnonymous"); } set { SetSetting("Social_IsAnonymous", value); } }
        public bool Social_IncludeEveryone { get { return GetSetting("Social_IncludeEveryone"); } set { SetSetting("Social_IncludeEveryone", value); } }
        public bool Social_HideMyAttachmentViews { get { return GetSetting("Social_HideMyAttachmentViews"); } set { SetSetting("Social_HideMyAttachmentViews", value); } }
        public bool Social_HideMyELearningCompletions { get { return GetSetting("Social_HideMyELearningCompletions"); } set { SetSetting("Social_HideMyELearningCompletions", value); } }
        public bool Social_HideMyELearningViews { get { return GetSetting("Social_HideMyELearningViews"); } set { SetSetting("Social_HideMyELearningViews", value); } }
        public bool Social_HideMyEventAttendance { get { return GetSetting("Social_HideMyEventAttendance"); } set { SetSetting("Social_HideMyEventAttendance", value); } }
        public bool Social_HideMyEventRegistrations { get { return GetSetting("Social_HideMyEventRegistrations"); } set { SetSetting("Social_HideMyEventRegistrations", value); } }
        public bool Social_HideMyInstructorFeedback { get { return GetSetting("Social_HideMyInstructorFeedback"); } set { SetSetting("Social_HideMyInstructorFeedback", value); } }
        public bool Social_HideMyLearningPlanCompletions { get { return GetSetting("Social_HideMyLearningPlanCompletions"); } set { SetSetting("Social_HideMyLearningPlanCompletions", value); } }
        public bool Social_HideMyLearningPlanEnrollments { get { return GetSetting("Social_HideMyLearningPlanEnrollments"); } set { SetSetting("Social_HideMyLearningPlanEnrollments", value); } }
        public bool Social_HideMyTrainingCourseFeedback { get { return GetSetting("Social_HideMyTrainingCourseFeedback"); } set { SetSetting("Social_HideMyTrainingCourseFeedback", value); } }
        public bool Social_HideMyWishLists { get { return GetSetting("Social_HideMyWishLists"); } set { SetSetting("Social_HideMyWishLists", value); } }
        public bool StartInLearningSite { get { return GetSetting("StartInLearningSite"); } set { SetSetting("StartInLearningSite", value); } }
        public bool TermsOfServiceAccepted { get { return GetSetting("TermsOfServiceAccepted"); } set { SetSetting("TermsOfServiceAccepted", value); } }

        /// <summary>The signed-in user's id (the forms ticket's name), or -1.</summary>
        public static int CurrentUserID
        {
            // Returns -1 with no HTTP context, no principal or an unauthenticated one. Otherwise
            // the identity name is converted with ToInt, passing -1 as its fallback.
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null || context.User == null || !context.User.Identity.IsAuthenticated)
                {
                    return -1;
                }
                return context.User.Identity.Name.ToInt(-1);
            }
        }

        public static User CurrentUser
        {
            get { return GetCurrentUser(true); }
        }

        /// <summary>
        /// With id -1 no row matches, so an anonymous request gets an unretrieved User.
        /// </summary>
        public static User GetCurrentUser(bool currentUserOnly = false)
        {
            return Get(CurrentUserID, currentUserOnly);
        }

        /// <summary>
        /// Never returns null; check Retrieved to know whether the id exists.
        /// </summary>
        public static User Get(int id, bool currentUserOnly)
        {
            User user = new User();
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                user.Load(dc.DataImportUsers.FirstOrDefault(u => u.ID == id));
            }
            return user;
        }

        public static User GetByUserID(int id)
        {
            return Get(id, true);
        }

        /// <summary>
        /// A failed lookup and a wrong password both return a fresh empty User, so the caller
        /// cannot tell them apart. Success stamps LastLogin in the database.
        /// </summary>
        public static User Login(string email, string password)
        {
            User user = new User(new UserArguments { Email = email });
            if (!user.Retrieved || !VerifyPassword(password, user._row.PasswordHash))
            {
                return new User();
            }
            user.UpdateLastLogin();
            return user;
        }

        /// <summary>
        /// The GUID is cleared when it is used, so a second attempt with it finds no user. Because
        /// the constructor's context was read-only, the row is fetched again here with tracking on
        /// before writing.
        /// </summary>
        public static User LoginViaDisposableGUID(string guid)
        {
            User user = new User(new UserArguments { Guid = guid });
            if (user.Retrieved)
            {
                // the GUID signs in once
                using (DataContext dc = Database.DataContext())
                {
                    int id = user.ID;
                    DataImportUser row = dc.DataImportUsers.First(u => u.ID == id);
                    row.LoginGuid = null;
                    row.LastLogin = DateTime.UtcNow;
                    dc.SubmitChanges();
                }
            }
            return user;
        }

        /// <summary>
        /// Matches the alias alone, trimmed and ignoring case. A miss returns the unretrieved user
        /// without touching LastLogin.
        /// </summary>
        public static User LoginViaNetworkAlias(string networkAlias)
        {
            User user = new User(new UserArguments { NetworkAlias = networkAlias });
            if (user.Retrieved)
            {
                user.UpdateLastLogin();
            }
            return user;
        }

        /// <summary>Stores the password's salted hash (PBKDF2); the password itself is not kept.</summary>
        public void SetPassword(string password)
        {
            // The salt is 16 random bytes and the key is 32 bytes from 10000 iterations. Base64
            // makes these 24 and 44 characters, so the stored value is 69 characters with the
            // colon. VerifyPassword must use the same iterations and length, or no password
            // matches. Only _row changes; Save persists it.
            byte[] salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                _row.PasswordHash = Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }

        private static bool VerifyPassword(string password, string stored)
        {
            // A missing password, a missing hash or a hash with no colon, such as a user whose
            // password was never set, fails before any hashing.
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(stored) || stored.IndexOf(':') < 0)
            {
                return false;
            }
            // The part before the first colon is the salt, and the part after it is the expected
            // key.
            string[] parts = stored.Split(':');
            byte[] salt = Convert.FromBase64String(parts[0]);
            byte[] expected = Convert.FromBase64String(parts[1]);
            byte[] actual;
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                actual = pbkdf2.GetBytes(32);
            }
            // The length difference is folded into diff, so keys of different length never match.
            // Each byte pair is ORed in rather than returning at the first mismatch, so every byte
            // is compared.
            int diff = expected.Length ^ actual.Length;
            for (int i = 0; i < Math.Min(expected.Length, actual.Length); i++)
            {
                diff |= expected[i] ^ actual[i];
            }
            return diff == 0;
        }

        /// <summary>Inserts the user or writes its columns back.</summary>
        public void Save()
        {
            // An ID of 0 or below marks a new user: it is reset to 0 and inserted. Any other ID
            // updates the existing row through dc.Db.Update.
            using (DataContext dc = Database.DataContext())
            {
                if (_row.ID <= 0)
                {
                    _row.ID = 0;
                    dc.DataImportUsers.InsertOnSubmit(_row);
                }
                else
                {
                    dc.Db.Update(_row);
                }
                dc.SubmitChanges();
            }
            // Marks the object as backed by a database row from now on.
            Retrieved = true;
        }

        /// <summary>
        /// Writes only LastLogin, through SetTime, to the stored row; the in-memory _row is not
        /// changed.
        /// </summary>
        public void UpdateLastLogin()
        {
            SetTime(ID, u => u.LastLogin = DateTime.UtcNow);
        }

        /// <summary>
        /// Uses the userId passed in, not this object's ID.
        /// </summary>
        public void TrackSession(int userId)
        {
            SetTime(userId, u => u.LastRequest = DateTime.UtcNow);
        }

        /// <summary>
        /// Loads the row in a fresh tracked context, applies the change and submits. An unknown id
        /// does nothing.
        /// </summary>
        private static void SetTime(int userId, Action<DataImportUser> set)
        {
            using (DataContext dc = Database.DataContext())
            {
                DataImportUser row = dc.DataImportUsers.FirstOrDefault(u => u.ID == userId);
                if (row != null)
                {
                    set(row);
                    dc.SubmitChanges();
                }
            }
        }

        /// <summary>The user's roles, always with "User".</summary>
        public string[] RoleNames()
        {
            int id = ID;
            using (DataContext dc = Database.DataContext())
            {
                // "User" goes first when it is absent in any casing: ["Admin"] becomes ["User",
                // "Admin"], while ["user", "Admin"] is returned unchanged.
                List<string> roles = dc.UserRoleMemberships.Where(r => r.UserID == id).Select(r => r.RoleName).ToList();
                if (!roles.Contains("User", StringComparer.OrdinalIgnoreCase))
                {
                    roles.Insert(0, "User");
                }
                return roles.ToArray();
            }
        }

        /// <summary>
        /// An unknown name gives "" rather than null. Like the setter, it takes userId as an
        /// argument rather than using this object's ID.
        /// </summary>
        public string Preferences(int userId, string name)
        {
            using (DataContext dc = Database.DataContext())
            {
                UserPreference row = dc.UserPreferences.FirstOrDefault(p => p.UserID == userId && p.Name == name);
                return row == null ? "" : row.Value;
            }
        }

        /// <summary>
        /// Inserts the preference when absent and updates it otherwise, so there is at most one row
        /// per user and name written through here.
        /// </summary>
        public void Preferences(int userId, string name, string value)
        {
            using (DataContext dc = Database.DataContext())
            {
                UserPreference row = dc.UserPreferences.FirstOrDefault(p => p.UserID == userId && p.Name == name);
                if (row == null)
                {
                    dc.UserPreferences.InsertOnSubmit(new UserPreference { UserID = userId, Name = name, Value = value });
                }
                else
                {
                    row.Value = value;
                }
                dc.SubmitChanges();
            }
        }
    }
}
