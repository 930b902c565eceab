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
        private static readonly object LockObject = new object();

        public static void Run()
        {
            lock (LockObject)
            {
                CreateMissingTables();
                Apply("2026-01-01 Completion statuses", SeedCompletionStatuses);
                Apply("2026-01-01 Cultures", SeedCultures);
            }
        }

        /// <summary>Creates every table of the data context that the database does not have yet, with its keys and indexes.</summary>
        internal static void CreateMissingTables()
        {
            string script;
            using (DataContext dc = Database.DataContext())
            {
                script = dc.Db.Database.GenerateCreateScript();
            }

            var statements = script.Split(new[] { ";\r\n", ";\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Where(s => s.Length > 0).ToList();

            using (var connection = new NpgsqlConnection(Database.GetVelreVioConnectionString()))
            {
                connection.Open();
                var existing = new HashSet<string>();
                using (var command = new NpgsqlCommand("SELECT table_name FROM information_schema.tables WHERE table_schema = 'public'", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        existing.Add(reader.GetString(0));
                    }
                }

                var created = new HashSet<string>();
                foreach (string statement in statements)
                {
                    Match table = Regex.Match(statement, @"^CREATE TABLE ""([^""]+)""");
                    if (table.Success)
                    {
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
                        if (!on.Success || !created.Contains(on.Groups[1].Value))
                        {
                            continue;
                        }
                    }
                    using (var command = new NpgsqlCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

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

        private static void SeedCultures(DataContext dc)
        {
            if (!dc.Cultures.Any(c => c.LocaleID == "en-US"))
            {
                dc.Cultures.InsertOnSubmit(new Cultures_RetrieveAllResult { LocaleID = "en-US", Name = "English (United States)", IsLocalized = true, IsEnabled = true });
            }
        }
    }
}
