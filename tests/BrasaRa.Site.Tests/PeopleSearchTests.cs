/*
 * Runs the data classes behind several site pages against a fresh database from
 * DataImportTests.UseDatabase: user searches with the filter strings the people chooser builds,
 * saved searches and their terms, a bulk job-title edit, and course-attachment versions. Each test
 * seeds rows through the data context, calls the methods the pages call, and compares the IDs or
 * columns returned. The helpers add users, take the ID column from a DataSet, and pad filter
 * arrays to the size PeopleSearch takes.
 */
using System;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The people chooser (peoplechooser.aspx): its filter text, as the page builds it, finds the users; searches are saved
    /// with their terms. Also the user manager's bulk edit and the course attachment router's content versions.
    /// </summary>
    public class PeopleSearchTests
    {
        /// <summary>
        /// Inserts one DataImportUser and returns the ID the database assigned on SubmitChanges;
        /// the optional values default to null and to enabled.
        /// </summary>
        private static int AddUser(string first, string last, string email, string jobTitle = null, DateTime? hired = null, int? managerId = null, bool disabled = false)
        {
            using (var dc = Database.DataContext())
            {
                var user = new DataImportUser { FirstName = first, LastName = last, EMail = email, JobTitle = jobTitle, DateHired = hired, DirectManagerID = managerId, Disabled = disabled };
                dc.DataImportUsers.InsertOnSubmit(user);
                dc.SubmitChanges();
                return user.ID;
            }
        }

        /// <summary>
        /// Reads the ID column of the first table in row order, so assertions on it also check the
        /// order of the results.
        /// </summary>
        private static int[] Ids(DataSet data)
        {
            return data.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["ID"]).ToArray();
        }

        /// <summary>
        /// PeopleSearch takes 11 filter slots; given values fill from slot 0 and the rest stay
        /// empty, e.g. Filters("a") gives "a" followed by ten empty strings. More than 11 values
        /// make CopyTo throw.
        /// </summary>
        private static string[] Filters(params string[] given)
        {
            var filters = Enumerable.Repeat(string.Empty, 11).ToArray();
            given.CopyTo(filters, 0);
            return filters;
        }

        [Fact]
        public void ChooserFindsUsersByTheFiltersItBuildsAndKeepsASavedSearch()
        {
            DataImportTests.UseDatabase();
            // Mara manages Ola and Kari, and Per is disabled with no hire date; the hire dates
            // (three years, 10 days, 5 days ago) drive the 30-day filter below.
            int mara = AddUser("Mara", "Lind", "mara@example.test", "Partner", DateTime.UtcNow.AddYears(-3));
            int ola = AddUser("Ola", "Berg", "ola@example.test", "Associate", DateTime.UtcNow.AddDays(-10), mara);
            int kari = AddUser("Kari", "O'Neil", "kari@example.test", "Clerk", DateTime.UtcNow.AddDays(-5), mara);
            int per = AddUser("Per", "Berget", "per@example.test", "Associate", null, null, true);
            using (var dc = Database.DataContext())
            {
                dc.Audiences.InsertOnSubmit(new AudienceRow { Name = "Litigation" });
                dc.SubmitChanges();
                int audience = dc.Audiences.Single(a => a.Name == "Litigation").ID;
                dc.UserAudiences.InsertOnSubmit(new UserAudience { UserID = kari, AudienceID = audience });
                dc.UserRoleMemberships.InsertOnSubmit(new UserRoleMembership { UserID = ola, RoleName = "US Scheduler" });
                dc.SubmitChanges();
            }
            var users = new DataFrameworkUsers();

            // "Users.LastName  IN('lind','O''Neil')" as the page writes it: values match in any case
            Assert.Equal(new[] { mara, kari }, Ids(users.PeopleSearch(Filters("Users.LastName  IN('LIND','O''Neil')"), "", "", false, true, false, false)));
            // Per is not a Partner either, but he is disabled and the fourth argument is false, so
            // only Ola and Kari come back.
            Assert.Equal(new[] { ola, kari }, Ids(users.PeopleSearch(Filters("Users.JobTitle NOT IN('Partner')"), "", "", false, true, false, false)));
            // disabled users only when asked for
            Assert.Equal(new[] { ola, per }, Ids(users.PeopleSearch(Filters("Users.JobTitle  IN('Associate')"), "", "", true, true, false, false)));
            // "litigation" is matched to the "Litigation" audience in another case, and the
            // returned list must work inside IN (...) even though "nobody" names no audience.
            string audienceIds = new Audiences().GetIDListFromNameList("litigation; nobody", ";");
            Assert.Equal(new[] { kari }, Ids(users.PeopleSearch(Filters("AudienceID IN (" + audienceIds + ")"), "", "", false, true, false, false)));
            // Role names resolve to IDs the same way; only Ola holds US Scheduler.
            Assert.Equal(new[] { ola }, Ids(users.PeopleSearch(Filters("RoleID IN (" + new Roles().GetIDListFromNameList("US Scheduler", ";") + ")"), "", "", false, true, false, false)));
            // The upper-case address still finds Mara, and filtering on her as manager yields her
            // reports, Ola and Kari.
            Assert.Equal(new[] { ola, kari }, Ids(users.PeopleSearch(Filters("ManagerUserID IN (" + users.GetIDListFromEmailList("MARA@example.test") + ")"), "", "", false, true, false, false)));
            // hired in the last 30 days (the page's SQL Server date text), less an exclusion, plus an addition
            var hired = Filters();
            // Slot 10 takes its own leading AND; within 30 days are Ola (10 days) and Kari (5
            // days), not Mara.
            hired[10] = " AND Users.DateHired >= DATEADD(day, -30, CAST(GETUTCDATE() AS DATE)) ";
            // Kari, the second argument, is left out and Mara, the third, is added after the
            // filtered rows, giving Ola then Mara.
            Assert.Equal(new[] { ola, mara }, Ids(users.PeopleSearch(hired, kari.ToString(), mara.ToString(), false, true, false, false)));
            // A filter holding a statement separator is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => users.PeopleSearch(Filters("1=1; DROP TABLE x"), "", "", false, true, false, false));

            // the terms the search field's auto-suggest offers
            Assert.Equal(new[] { "Associate" }, new Users().RetrieveSearchTerms("Users.JobTitle", "ASSO", 1, 10, false, true).Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["SearchTerm"]).ToArray());

            // AddNew starts a row and Save returns its ID, which the term below needs as
            // SavedSearchID.
            var search = new SavedSearch();
            search.AddNew();
            search.Name = "Litigators";
            search.UserID = mara;
            search.ExcludedIDs = per.ToString();
            int id = search.Save();
            var term = new SavedSearchTerm();
            term.AddNew();
            term.SavedSearchID = id;
            term.FieldName = "Users.LastName";
            term.SearchTerms = "Lind; Berg";
            term.Save();
            // Ola, who did not save the search, still sees it, with its owner's name and CanDelete
            // 0.
            DataRow saved = new SavedSearches().RetrieveAll(ola).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("Mara Lind", saved["UserName"]);
            Assert.Equal(0, saved["CanDelete"]);
            Assert.Equal("Lind; Berg", new SavedSearchTerms().RetrieveAllForSearch(id).Tables[0].Rows[0]["SearchTerms"]);
            // Delete takes the saved search's ID; afterwards the owner's list is empty.
            search.Delete(id);
            Assert.Empty(new SavedSearches().RetrieveAllForUser(mara).Tables[0].Rows.Cast<DataRow>());
        }

        [Fact]
        public void UserManagerBulkEditChangesEachChosenUserAndItsListsShowTheNewValues()
        {
            DataImportTests.UseDatabase();
            int mara = AddUser("Mara", "Lind", "mara@example.test", "Partner");
            int ola = AddUser("Ola", "Berg", "ola@example.test", "Associate");
            // what AdminUserManager.SaveChanges does for each ticked user when a new job title is typed
            foreach (int id in new[] { mara, ola })
            {
                var framework = new DataFrameworkUsers();
                // The DataFrameworkUsers instance holds the loaded user in its user field, and
                // Save writes the new title back.
                framework.user = User.Get(id, true);
                framework.user.JobTitle = "Counsel";
                framework.user.Save();
            }
            Assert.Equal("Counsel", User.Get(mara, true).JobTitle);
            // Once both users are changed, RetrieveAllJobTitles lists only Counsel; Partner and
            // Associate no longer appear.
            Assert.Equal(new[] { "Counsel" }, new DataFrameworkUsers().RetrieveAllJobTitles().Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["JobTitle"]).ToArray());
        }

        [Fact]
        public void AttachmentRouterFindsTheNewestVersionOfAnAttachmentAndRecordsTheAccess()
        {
            DataImportTests.UseDatabase();
            int learner = AddUser("Mara", "Lind", "mara@example.test");
            int attachment;
            using (var dc = Database.DataContext())
            {
                // Course 7 and package 2 reappear below in the file URL and in TrackContentAccess.
                var file = new TrainingCourseFileAttachment { TrainingCourseID = 7, FileName = "handout.pdf", PackageNumber = 2, VersionNumber = 1 };
                dc.TrainingCourseFileAttachments.InsertOnSubmit(file);
                dc.SubmitChanges();
                attachment = file.ID;
                dc.TrainingCourseContentVersions.InsertOnSubmit(new TrainingCourseContentVersion { TrainingCourseFileAttachmentID = attachment, VersionNumber = 1, DisplayName = "Handout", FileName = "handout.pdf", DateCreated = DateTime.UtcNow });
                // Version 2 is the newest and carries MigratedResourceID 40.
                dc.TrainingCourseContentVersions.InsertOnSubmit(new TrainingCourseContentVersion { TrainingCourseFileAttachmentID = attachment, VersionNumber = 2, DisplayName = "Handout 2026", FileName = "handout 2026.pdf", DateCreated = DateTime.UtcNow, MigratedResourceID = 40 });
                dc.SubmitChanges();
            }

            var files = new TrainingCourseFileAttachments(7);
            // The view is narrowed to this attachment and sorted newest version first, so row 0 is
            // version 2.
            DataView view = files.Retrieve(true, true).Tables[0].DefaultView;
            view.RowFilter = "ID = " + attachment;
            view.Sort = "VersionNumber DESC";
            Assert.Equal("Handout 2026", view[0]["DisplayName"]);
            // The newest version's MigratedResourceID, 40, is expected.
            Assert.Equal(40, files.GetMigratedResourceID(attachment, -1));
            // The URL is made from course 7, package "2" and the file name, with the space encoded
            // as %20.
            Assert.EndsWith("Data/TrainingCourses/7/Attachments/2/handout%202026.pdf", files.GetFileURL("handout 2026.pdf", "2"));
            int version = (int)view[0]["TrainingCourseContentVersionID"];
            Assert.Equal("Handout 2026", files.RetrieveContentVersion(version).Tables[0].Rows[0]["DisplayName"]);

            // Records the learner's access to version 2; the query below reads that row back.
            new TrainingCourseFileAttachments().TrackContentAccess(7, learner, version, 2, "Handout 2026", false);
            using (var dc = Database.DataContext())
            {
                Assert.Equal(version, dc.TrainingCourseContentAccesses.Single(a => a.UserID == learner).TrainingCourseContentVersionID);
            }
        }
    }
}
