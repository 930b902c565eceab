/*
 * Builds a fresh database holding both the engine's schema and the LMS's tables, seeds one
 * completed engine registration with two activities, then calls the integration's roll-up and
 * checks what it recorded. Execute and Scalar run raw SQL on a new connection to
 * Database.ConnectionString, so that property must be set before either is used. The test rolls
 * the same attempt up twice, then an attempt the engine has no registration for. It reads the
 * results back through the integration's own retrieval, the data context and the user lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.ScormEngineIntegration;
using Npgsql;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// An LMS course launched in the engine: the integration (011, VelreVioDataAccess) rolls the engine's registration of the
    /// attempt up into the LMS's attempt record and the course's completions.
    /// </summary>
    public class ScormRollupTests
    {
        /// <summary>
        /// Runs a statement through Scalar and drops its value.
        /// </summary>
        private static void Execute(string sql)
        {
            Scalar(sql);
        }

        private static long Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Database.ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    object value = command.ExecuteScalar();
                    // No row (null) or a NULL column gives 0; any other value is converted to
                    // long, such as the ID from INSERT … RETURNING.
                    return value == null || value is DBNull ? 0 : Convert.ToInt64(value);
                }
            }
        }

        [Fact]
        public void RollupRecordsThePassedAttemptAndTheCourseCompletionOnceAndIgnoresAnAttemptTheEngineDoesNotHave()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_PG");
            const string name = "brasara_site_tests_rollup";
            using (var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server) { Database = "postgres" }.ConnectionString))
            {
                connection.Open();
                // Dropping and recreating the database each run gives the upgrade an empty
                // database to build on.
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + name, connection).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE " + name, connection).ExecuteNonQuery();
            }
            // Pooling is off, so each connection to this database is closed for real when it is
            // disposed.
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = name, Pooling = false }.ConnectionString;

            // the engine's schema as its installer makes it for this integration (the LMS's registration keys, the fields of
            // VelreVioRegistrationId, are columns of scormregistration); the LMS's tables go beside it
            var parsed = ConsoleAppArguments.Parse(new List<string> { "postgresql", Database.ConnectionString });
            using (var upgrade = new EngineUpgradeManager(new SimpleKeyValueStore("Base")))
            {
                foreach (string setting in parsed.SettingOverrides.Keys)
                {
                    // The settings parsed from the provider name and connection string are handed
                    // to the upgrade manager before it runs.
                    upgrade.SafeConfigurationSet(setting, parsed.SettingOverrides[setting]);
                }
                Assert.False(upgrade.RunUpgrade(parsed.UpgradeType).HasErrors);
            }
            // The LMS's tables and migrations come after the engine's schema, into the same
            // database.
            new DatabaseProvisioning().ProvisionDatabase(false, false);
            Migrations.Run();

            int userId, courseId;
            using (var dc = Database.DataContext())
            {
                var user = new DataImportUser { FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test", NetworkAlias = "mlind" };
                var course = new BrasaRa.DataObjects.Entities.TrainingCourse { Title = "Privacy basics", IsActive = true, ELearningContent = true };
                dc.DataImportUsers.InsertOnSubmit(user);
                dc.TrainingCourses.InsertOnSubmit(course);
                dc.SubmitChanges();
                userId = user.ID;
                courseId = course.ID;
            }

            // the engine's registration of the attempt (completed), with two activities: one passed with a score, one completed
            long registration = Scalar("INSERT INTO scormregistration (engine_tenant_id, completed_dt_utc, user_id, training_course_id, training_course_package_number, attempt_id, assigned, instance_id) "
                + "VALUES (0, '2026-03-02 15:00', " + userId + ", " + courseId + ", 1, 1, 0, 0) RETURNING scorm_registration_id");
            long first = Scalar("INSERT INTO scormactivity (engine_tenant_id, scorm_registration_id, ordinal) VALUES (0, " + registration + ", 1) RETURNING scorm_activity_id");
            long second = Scalar("INSERT INTO scormactivity (engine_tenant_id, scorm_registration_id, ordinal) VALUES (0, " + registration + ", 2) RETURNING scorm_activity_id");
            // Activity 1 has completion 2, success 2 and a scaled score of 0.85; activity 2 has
            // completion 2, success 1 and no score.
            Execute("INSERT INTO scormactivityrt (engine_tenant_id, scorm_activity_id, completion_status, success_status, score_scaled) VALUES (0, " + first + ", 2, 2, 0.85), (0, " + second + ", 2, 1, null)");

            var lms = new VelreVioDataAccess();
            // Rolling up the same attempt twice, with 600 then 900 seconds, must leave one attempt
            // row whose tracked time is the later value, 900.
            Assert.True(lms.ScormRollUp(userId, courseId, 1, 1, 600));
            Assert.True(lms.ScormRollUp(userId, courseId, 1, 1, 900));
            // Attempt 2 has no engine registration, so the roll-up returns false and no attempt
            // row appears for it.
            Assert.False(lms.ScormRollUp(userId, courseId, 1, 2, 60));

            DataRow attempt = lms.ScormCompletionRetrieveByAttempt(userId, courseId, 1, 1).Tables[0].Rows.Cast<DataRow>().Single();
            // The completion date must equal the registration's completed_dt_utc value.
            Assert.Equal(101, Convert.ToInt32(attempt["CompletionStatusID"]));
            Assert.Equal(new DateTime(2026, 3, 2, 15, 0, 0), Convert.ToDateTime(attempt["completion_date"]));
            Assert.Equal(0, lms.ScormCompletionRetrieveByAttempt(userId, courseId, 1, 2).Tables[0].Rows.Count);
            // The new attempt's ID is used to attach an interaction; a positive return is taken as
            // success.
            Assert.True(lms.ScormInteractionAdd(Convert.ToInt32(attempt["ID"]), "q1", "choice", "Pick one", "a", "a", "correct", 30, DateTime.UtcNow, 1, 0) > 0);

            using (var dc = Database.DataContext())
            {
                var row = dc.Scorm_SS_Completions.Single(c => c.user_id == userId);
                Assert.Equal(900, row.total_seconds_tracked);
                // The scaled score 0.85 is stored as 85.
                Assert.Equal(85m, Math.Round(row.Score.Value, 2));
                var completion = dc.TrainingCourseCompletions.Single(c => c.UserID == userId && c.TrainingCourseID == courseId);
                // Single also proves only one course completion was written despite the two
                // roll-ups.
                Assert.Equal(101, completion.TrainingCourseCompletionStatusID);
            }
            Assert.Equal("mlind", lms.UserRetrieve(userId).Tables[0].Rows[0]["networkalias"]);
        }
    }
}
