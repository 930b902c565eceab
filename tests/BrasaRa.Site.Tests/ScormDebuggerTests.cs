using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.ScormEngineIntegration;
using Npgsql;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The SCORM debugger (Instructor/SCORM/Debugger.aspx) of an LMS registration: the engine and the LMS share one database,
    /// as on the site. The debugger asks the integration for the registration's learner, then looks for the engine's launch
    /// of the registration and the LMS's record of the attempt.
    /// </summary>
    public class ScormDebuggerTests
    {
        [Fact]
        public void DebuggerFindsTheLearnerTheEnginesLaunchAndTheLmsAttemptOfARegistration()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_PG");
            const string name = "brasara_site_tests_debugger";
            using (var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server) { Database = "postgres" }.ConnectionString))
            {
                connection.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + name, connection).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE " + name, connection).ExecuteNonQuery();
            }
            string connectionString = new NpgsqlConnectionStringBuilder(server) { Database = name, Pooling = false }.ConnectionString;

            // The engine's schema, as its installer makes it; the LMS's tables go beside it.
            var parsed = ConsoleAppArguments.Parse(new List<string> { "postgresql", connectionString });
            using (var upgrade = new EngineUpgradeManager(new SimpleKeyValueStore("Base")))
            {
                foreach (string setting in parsed.SettingOverrides.Keys)
                {
                    upgrade.SafeConfigurationSet(setting, parsed.SettingOverrides[setting]);
                }
                Assert.False(upgrade.RunUpgrade(parsed.UpgradeType).HasErrors);
            }
            Database.ConnectionString = connectionString;
            new DatabaseProvisioning().ProvisionDatabase(false, false);
            Migrations.Run();

            int userId;
            using (var dc = Database.DataContext())
            {
                var learner = new DataObjects.Entities.DataImportUser { NetworkAlias = "dbg", EMail = "dbg@example.test", FirstName = "Deb", LastName = "Ugger", LocationID = -9999, PreferredOfficeLocationID = -9999 };
                dc.Users.InsertOnSubmit(learner);
                dc.SubmitChanges();
                userId = learner.ID;
            }

            // The engine's registration of the learner and its launch as the engine records them (local launch time), and the
            // LMS's attempt rolled up from it, which finds its registration by the learner, course, package and attempt.
            DateTime firstAccessUtc = DateTime.UtcNow;
            int registrationNumber;
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                var register = new NpgsqlCommand("INSERT INTO scormregistration (engine_tenant_id, training_course_id, training_course_package_number, user_id, attempt_id, firstaccess_dt_utc) VALUES (0, 1, 1, @user, 1, @utc) RETURNING scorm_registration_id", connection);
                register.Parameters.AddWithValue("user", userId);
                register.Parameters.AddWithValue("utc", firstAccessUtc);
                registrationNumber = Convert.ToInt32(register.ExecuteScalar());
                var launch = new NpgsqlCommand("INSERT INTO scormlaunchhistory (engine_tenant_id, launch_history_id, scorm_registration_id, launch_time, launch_time_utc) VALUES (0, '1', @registration, @local, @utc)", connection);
                launch.Parameters.AddWithValue("registration", registrationNumber);
                launch.Parameters.AddWithValue("local", firstAccessUtc.ToLocalTime());
                launch.Parameters.AddWithValue("utc", firstAccessUtc);
                launch.ExecuteNonQuery();
            }
            using (var dc = Database.DataContext())
            {
                dc.Scorm_SS_Completions.InsertOnSubmit(new DataObjects.Entities.Scorm_SS_Completion { user_id = userId, training_course_id = 1, training_course_package_number = 1, attempt_id = 1, CompletionStatusID = 100, total_seconds_tracked = 42 });
                dc.SubmitChanges();
            }

            // The learner lookup the integration makes for the registration's user.
            System.Data.DataRow user = new VelreVioDataAccess().UserRetrieve(userId).Tables[0].Rows[0];
            Assert.Equal("dbg Deb Ugger", user["networkalias"] + " " + user["firstname"] + " " + user["lastname"]);

            // The debugger's own queries, as it makes them.
            string registrationId = registrationNumber.ToString();
            var db = Database.DataContext();
            Assert.True(db.ScormLaunchHistories.Any(h => h.Scorm_registration_id.ToString() == registrationId &&
                h.Launch_time.AddDays(1) >= firstAccessUtc && h.Launch_time.AddDays(-1) <= firstAccessUtc));
            Assert.False(db.ScormLaunchHistories.Any(h => h.Scorm_registration_id.ToString() == registrationId + "0"));
            Assert.Equal(42, db.Scorm_SS_Completions.First(r => r.Scorm_registration_id.ToString() == registrationId).total_seconds_tracked.ToInt(0));
        }
    }
}
