/*
 * Upgrades the database in two stages under one process-wide lock. First, CreateMissingTables
 * compares the script EF Core generates from the data context with the tables in the public schema
 * and runs only what the new tables need. Then Apply runs each named data or schema step whose ID
 * is not yet in SystemMigrations, and records it. The tables must come first because Apply reads
 * SystemMigrations. Each step gets its own DataContext, and steps run in the order Run lists them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// Brings the LMS database up to this version: creates the tables it lacks, then applies each data migration once
    /// (recorded in SystemMigrations).
    /// </summary>
    public static class Migrations
    {
        /// <summary>
        /// Static, so concurrent Run calls in one process wait for each other; it does not
        /// coordinate separate processes.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// The ID strings are the records' keys. A recorded step is skipped for good, and changing
        /// its text makes it run again. Some routines appear under two IDs, so they run once more
        /// on databases that recorded only the first; SeedSitePageRoles checks each row first, so a
        /// rerun adds only missing rows.
        /// </summary>
        public static void Run()
        {
            lock (LockObject)
            {
                CreateMissingTables();
                Apply("2026-01-01 Completion statuses", SeedCompletionStatuses);
                Apply("2026-01-01 Cultures", SeedCultures);
                Apply("2026-01-01 Onboarding game", SeedOnboardingGame);
                Apply("2026-12-13 User organisation columns", AddUserOrganisationColumns);
                Apply("2026-12-13 Page roles of the web parts and admin pages", SeedSitePageRoles);
                // The SQL runs immediately, not at SubmitChanges, and IF NOT EXISTS leaves a
                // column that is already there untouched.
                Apply("2026-12-13 Course external id", dc => dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"TrainingCourses\" ADD COLUMN IF NOT EXISTS \"ExternalID\" text"));
                Apply("2026-12-13 Resource expiry and inline display", dc => dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"Resources\" ADD COLUMN IF NOT EXISTS \"ExpirationDate\" timestamp without time zone, ADD COLUMN IF NOT EXISTS \"IsInline\" boolean NOT NULL DEFAULT FALSE, ADD COLUMN IF NOT EXISTS \"InlineHeight\" integer NOT NULL DEFAULT 0"));
                Apply("2026-12-13 Regulatory agency and credit IDs", RegulatoryAgencyCredit.ShareIdSequence);
                Apply("2026-12-13 Functions of the mobile app start screen", SchoolCenterPortalPrototypeObjectDataSource.CreateFunctions);
                Apply("2026-12-13 Learner home widgets", LearnerHomeLists.SeedHomeWidgets);
                Apply("2026-12-13 User contact columns and managers view", ReportViewsUsers.Create);
                Apply("2026-12-13 Report views", ReportViews.Create);
                Apply("2026-12-13 Learner lookup of the content engine", ScormLearnerLookup.Create);
                Apply("2026-12-13 LMS attempts keep their engine registration", ScormLearnerLookup.CreateRegistrationLink);
                Apply("2026-12-13 Credit jurisdictions, page roles of the people chooser and attachment router", DBImport.DataImportMigrations.JurisdictionsAndPageRoles);
                Apply("2026-12-13 Time zones, certificate identities and location time zones", CleMigrations.TimeZonesAndCertificateIdentities);
                Apply("2026-12-13 Procedures of the engine integration", ScormProcedures.Create);
                Apply("2026-12-13 Page role of the site's start page", SeedSitePageRoles);
                Apply("2026-12-13 The everyone audience", SeedEveryoneAudience);
                Apply("2026-12-13 Rollup records a pass as completed successfully", ScormProcedures.Create);
                Apply("2026-12-13 Default name of the plans managers create", SeedManagerCreatedLearningPlanDefaultName);
            }
        }

        /// <summary>Creates every table of the data context that the database does not have yet, with its keys and indexes.</summary>
        internal static void CreateMissingTables()
        {
            // Only the script text is needed, so the context is disposed before the raw connection
            // opens.
            string script;
            using (DataContext dc = Database.DataContext())
            {
                script = dc.Db.Database.GenerateCreateScript();
            }

            // Statements are split where a semicolon ends a line, for both line-ending styles.
            // Empty pieces and surrounding whitespace are dropped.
            var statements = script.Split(new[] { ";\r\n", ";\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Where(s => s.Length > 0).ToList();

            // A plain Npgsql connection runs the statements one by one, with no transaction around
            // them.
            using (var connection = new NpgsqlConnection(Database.GetVelreVioConnectionString()))
            {
                connection.Open();
                var existing = new HashSet<string>();
                // Names of the existing tables in the public schema, compared later exactly as
                // stored.
                using (var command = new NpgsqlCommand("SELECT table_name FROM information_schema.tables WHERE table_schema = 'public'", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        existing.Add(reader.GetString(0));
                    }
                }

                // Tables created in this run; these are the only tables whose other statements get
                // run.
                var created = new HashSet<string>();
                foreach (string statement in statements)
                {
                    // Only a statement that starts with CREATE TABLE and a quoted name counts as a
                    // table. The name is captured without its quotes.
                    Match table = Regex.Match(statement, @"^CREATE TABLE ""([^""]+)""");
                    if (table.Success)
                    {
                        // An existing table is left as it is, even when the model has more
                        // columns; columns are added by later ALTER steps in Run.
                        if (existing.Contains(table.Groups[1].Value))
                        {
                            continue;
                        }
                        created.Add(table.Groups[1].Value);
                    }
                    else
                    {
                        // indexes and foreign keys go with the tables made in this run
                        Match on = Regex.Match(statement, @"(?:ON|ALTER TABLE) ""([^""]+)""");
                        // Runs a statement only if the first quoted name after ON or ALTER TABLE
                        // belongs to a table created earlier in this loop, so the statement must
                        // follow its table in the script. Example: with Users present and Tags
                        // missing, CREATE TABLE Tags and an index ON Tags run, while an index ON
                        // Users is skipped. A statement that names no table this way is skipped
                        // too.
                        if (!on.Success || !created.Contains(on.Groups[1].Value))
                        {
                            continue;
                        }
                    }
                    using (var command = new NpgsqlCommand(statement, connection))
                    {
                        // A failing statement throws out of Run before any Apply step runs, and
                        // the tables made before it stay.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// The check, the migration and the record share one context. Rows the migration queues are
        /// saved together with the SystemMigration row by the single SubmitChanges, whereas raw SQL
        /// has already run. If the migration throws, nothing is recorded and the step runs again
        /// next time. Date is stored in UTC.
        /// </summary>
        private static void Apply(string id, Action<DataContext> migration)
        {
            using (DataContext dc = Database.DataContext())
            {
                if (dc.SystemMigrations.Any(m => m.ID == id))
                {
                    return;
                }
                migration(dc);
                dc.SystemMigrations.InsertOnSubmit(new SystemMigration { ID = id, Completed = true, Date = DateTime.UtcNow });
                dc.SubmitChanges();
            }
        }

        /// <summary>
        /// Each status has a fixed ID and name and is queued only if its ID is absent, so existing
        /// rows are kept whether renamed or not.
        /// </summary>
        private static void SeedCompletionStatuses(DataContext dc)
        {
            foreach (var status in new[] { new { ID = 100, Name = "Started" }, new { ID = 101, Name = "Completed" }, new { ID = 102, Name = "Passed" }, new { ID = 103, Name = "Incomplete" }, new { ID = 104, Name = "Suspended" } })
            {
                if (!dc.TrainingCourseCompletionStatuses.Any(s => s.ID == status.ID))
                {
                    dc.TrainingCourseCompletionStatuses.InsertOnSubmit(new TrainingCourseCompletionStatus { ID = status.ID, Name = status.Name });
                }
            }
        }

        /// <summary>The audience of every user (-9999, which the learner and manager code names), so a course can be given to everyone.</summary>
        private static void SeedEveryoneAudience(DataContext dc)
        {
            // Inserted only when no audience has this ID, so running it again adds nothing.
            if (!dc.Audiences.Any(a => a.ID == -9999))
            {
                dc.Audiences.InsertOnSubmit(new AudienceRow { ID = -9999, Name = "Everyone" });
            }
        }

        /// <summary>The base name that the manager's new plan proposes ("… For 2026"): the global resource GroupLearningPlan's text.</summary>
        private static void SeedManagerCreatedLearningPlanDefaultName(DataContext dc)
        {
            // Checked by name, so a value already set, edited or not, is never overwritten.
            if (!dc.SystemConfigurations.Any(s => s.Name == "ManagerCreatedLearningPlanDefaultName"))
            {
                dc.SystemConfigurations.InsertOnSubmit(new SystemConfigurationSetting { Name = "ManagerCreatedLearningPlanDefaultName", Value = "Team Learning Plan" });
            }
        }

        /// <summary>
        /// Inserts four badges and three levels without checking for existing rows, so it relies on
        /// Apply to run it only once. The badges' points add up to 1 + 5 + 4 + 2 = 12, which is the
        /// PointsRequired of the third level.
        /// </summary>
        private static void SeedOnboardingGame(DataContext dc)
        {
            var badges = new[]
            {
                new OnboardingGameBadge { ID = (int)LearningSiteOnboarding.BadgeID.VisitedYourAchievements, Name = "Achiever", HowTo = "Visit your achievements.", Points = 1 },
                new OnboardingGameBadge { ID = (int)LearningSiteOnboarding.BadgeID.Wishlist5Points, Name = "Wishful", HowTo = "Add a course to your wish list.", Points = 5 },
                new OnboardingGameBadge { ID = (int)LearningSiteOnboarding.BadgeID.SaveToPersonalLearningPlan4Points, Name = "Planner", HowTo = "Save a course to a personal learning plan.", Points = 4 },
                new OnboardingGameBadge { ID = (int)LearningSiteOnboarding.BadgeID.OnlineCoursePreLaunch2Points, Name = "Starter", HowTo = "Start an online course.", Points = 2 }
            };
            foreach (var badge in badges)
            {
                // HowTo_Default keeps a copy of the seeded text alongside HowTo, and every badge
                // starts enabled.
                badge.HowTo_Default = badge.HowTo;
                badge.IsEnabled = true;
                dc.OnboardingGameBadges.InsertOnSubmit(badge);
            }
            dc.OnboardingGameLevels.InsertOnSubmit(new OnboardingGameLevel { ID = 1, Name = "Newcomer", ImageSrc = "/learner/images/level1.png", PointsRequired = 0 });
            dc.OnboardingGameLevels.InsertOnSubmit(new OnboardingGameLevel { ID = 2, Name = "Explorer", ImageSrc = "/learner/images/level2.png", PointsRequired = 5 });
            dc.OnboardingGameLevels.InsertOnSubmit(new OnboardingGameLevel { ID = 3, Name = "Pro", ImageSrc = "/learner/images/level3.png", PointsRequired = 12 });
        }

        /// <summary>Company, Section and Department of the users, for databases whose users table predates them.</summary>
        private static void AddUserOrganisationColumns(DataContext dc)
        {
            // The raw SQL runs immediately, and IF NOT EXISTS keeps it harmless on tables that
            // already have these columns.
            dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"DataImportUsers\" ADD COLUMN IF NOT EXISTS \"Company\" text, ADD COLUMN IF NOT EXISTS \"Section\" text, ADD COLUMN IF NOT EXISTS \"Department\" text");
        }

        /// <summary>The role map rows of the site's start page and the SharePoint web parts (any user) and of the user manager and page-role pages (administrators).</summary>
        private static void SeedSitePageRoles(DataContext dc)
        {
            string[] userPages =
            {
                "~/default.aspx",
                "~/sharepoint/learningsite/plansinprogress.aspx",
                "~/velnolia/learningsite/bestratedvideos.aspx",
                "~/velnolia/learningsite/currentevents.aspx",
                "~/velnolia/learningsite/featuredcourses.aspx",
                "~/velnolia/learningsite/featuredevents.aspx",
                "~/velnolia/learningsite/featuredplans.aspx",
                "~/velnolia/learningsite/featuredvideos.aspx",
                "~/velnolia/learningsite/learningactivityfeed.aspx",
                "~/velnolia/learningsite/learningopportunityfeed.aspx",
                "~/velnolia/learningsite/newcourses.aspx",
                "~/velnolia/learningsite/newplans.aspx",
                "~/velnolia/learningsite/newvideos.aspx",
                "~/velnolia/learningsite/trendingresources.aspx",
                "~/velnolia/learningsite/trendingvideos.aspx",
                "~/velnolia/custom/myrecentactivity.aspx",
                "~/velnolia/custom/recentactivity.aspx",
                "~/velnolia/custom/todolist.aspx",
                "~/velnolia/custom/trainingcourses.aspx",
                "~/velnolia/custom/trainingevents.aspx",
                "~/velnolia/custom/trainingresources.aspx",
                "~/spoc/bestratedvideos.aspx",
                "~/spoc/currentevents.aspx",
                "~/spoc/featuredcourses.aspx",
                "~/spoc/featuredevents.aspx",
                "~/spoc/featuredplans.aspx",
                "~/spoc/featuredvideos.aspx",
                "~/spoc/importantdeadlines.aspx",
                "~/spoc/learningactivityfeed.aspx",
                "~/spoc/learningopportunityfeed.aspx",
                "~/spoc/myrecentactivity.aspx",
                "~/spoc/newcourses.aspx",
                "~/spoc/newplans.aspx",
                "~/spoc/newvideos.aspx",
                "~/spoc/plansinprogress.aspx",
                "~/spoc/recentactivity.aspx",
                "~/spoc/todolist.aspx",
                "~/spoc/trainingcourses.aspx",
                "~/spoc/trainingevents.aspx",
                "~/spoc/trainingresources.aspx",
                "~/spoc/trendingvideos.aspx"
            };
            string[] adminPages = { "~/adminusermanager.aspx", "~/diagnostics/pageroledisplay.aspx", "~/diagnostics/pagerolecoverage.aspx" };
            // Each user page gets one row with role User, and each admin page gets one row per
            // administrator role name: 41 user pages plus 3 times 2 gives 47 candidate rows.
            var rows = userPages.Select(page => new PageRole { Page = page, RoleName = "User" })
                .Concat(adminPages.SelectMany(page => new[] { "US Administrator", "SS Administrator" }.Select(role => new PageRole { Page = page, RoleName = role })));
            foreach (PageRole row in rows)
            {
                // Each page and role pair is checked in the database first, so a second run under
                // another ID adds only the missing rows.
                if (!dc.PageRoles.Any(r => r.Page == row.Page && r.RoleName == row.RoleName))
                {
                    dc.PageRoles.InsertOnSubmit(row);
                }
            }
        }

        private static void SeedCultures(DataContext dc)
        {
            // en-US is added once, enabled and marked localized, only when no culture has that
            // LocaleID.
            if (!dc.Cultures.Any(c => c.LocaleID == "en-US"))
            {
                dc.Cultures.InsertOnSubmit(new Cultures_RetrieveAllResult { LocaleID = "en-US", Name = "English (United States)", IsLocalized = true, IsEnabled = true });
            }
        }
    }
}
