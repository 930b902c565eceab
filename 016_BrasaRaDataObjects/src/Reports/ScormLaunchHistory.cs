using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A launch of a registration, as the content engine records it (the engine's table scormlaunchhistory, read only).</summary>
    public class ScormLaunchHistory
    {
        public string Launch_history_id { get; set; }
        public int? Scorm_registration_id { get; set; }
        public DateTime Launch_time { get; set; }
        public DateTime? Exit_time { get; set; }
        public string Completion { get; set; }
        public string Satisfaction { get; set; }
    }

    public partial class Scorm_SS_Completion
    {
        /// <summary>The engine's registration (scormregistration.scorm_registration_id) of the attempt.</summary>
        public int? Scorm_registration_id { get; set; }
    }

    public partial class DataContext
    {
        public IQueryable<ScormLaunchHistory> ScormLaunchHistories { get { return Db.Set<ScormLaunchHistory>().AsNoTracking(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingScormHistory(ModelBuilder modelBuilder)
        {
            // The engine owns the table (it shares the LMS's database): mapped as a view, so the LMS never creates it.
            modelBuilder.Entity<ScormLaunchHistory>().ToView("scormlaunchhistory").HasKey(h => h.Launch_history_id);
            modelBuilder.Entity<ScormLaunchHistory>().Property(h => h.Launch_history_id).HasColumnName("launch_history_id");
            modelBuilder.Entity<ScormLaunchHistory>().Property(h => h.Scorm_registration_id).HasColumnName("scorm_registration_id");
            modelBuilder.Entity<ScormLaunchHistory>().Property(h => h.Launch_time).HasColumnName("launch_time");
            modelBuilder.Entity<ScormLaunchHistory>().Property(h => h.Exit_time).HasColumnName("exit_time");
            modelBuilder.Entity<ScormLaunchHistory>().Property(h => h.Completion).HasColumnName("completion");
            modelBuilder.Entity<ScormLaunchHistory>().Property(h => h.Satisfaction).HasColumnName("satisfaction");
            modelBuilder.Entity<Scorm_SS_Completion>().Property(c => c.Scorm_registration_id).HasColumnName("scorm_registration_id");
        }
    }
}

namespace BrasaRa.DataObjects
{
    internal static class ScormLearnerLookup
    {
        /// <summary>
        /// The learner lookup that the content engine's integration calls for an LMS registration ([dbo].[User_Retrieve] @ID:
        /// the user's row). Made only when the database has none yet.
        /// </summary>
        internal static void Create(Entities.DataContext dc)
        {
            dc.Db.Database.ExecuteSqlRaw("DO $$ BEGIN IF NOT EXISTS (SELECT 1 FROM pg_proc WHERE proname = 'User_Retrieve') THEN " +
                "CREATE FUNCTION \"User_Retrieve\"(\"ID\" integer) RETURNS SETOF \"DataImportUsers\" AS 'SELECT * FROM \"DataImportUsers\" WHERE \"ID\" = $1' LANGUAGE sql STABLE; " +
                "END IF; END $$");
        }

        /// <summary>
        /// An LMS attempt (Scorm_SS_Completions) written without its engine registration gets it from the engine's registration
        /// table, which keeps the attempt's user, course, package and attempt numbers (the SCORM debugger looks attempts up by it).
        /// </summary>
        internal static void CreateRegistrationLink(Entities.DataContext dc)
        {
            dc.Db.Database.ExecuteSqlRaw(@"CREATE OR REPLACE FUNCTION ""Scorm_SS_Completions_RegistrationLink""() RETURNS trigger AS $$
BEGIN
  IF NEW.scorm_registration_id IS NULL AND to_regclass('scormregistration') IS NOT NULL THEN
    EXECUTE 'SELECT scorm_registration_id FROM scormregistration WHERE user_id = $1 AND training_course_id = $2 AND training_course_package_number = $3 AND attempt_id = $4 ORDER BY scorm_registration_id LIMIT 1'
      INTO NEW.scorm_registration_id USING NEW.user_id, NEW.training_course_id, NEW.training_course_package_number, NEW.attempt_id;
  END IF;
  RETURN NEW;
END $$ LANGUAGE plpgsql");
            dc.Db.Database.ExecuteSqlRaw("DROP TRIGGER IF EXISTS \"Scorm_SS_Completions_RegistrationLink\" ON \"Scorm_SS_Completions\"");
            dc.Db.Database.ExecuteSqlRaw("CREATE TRIGGER \"Scorm_SS_Completions_RegistrationLink\" BEFORE INSERT OR UPDATE ON \"Scorm_SS_Completions\" FOR EACH ROW EXECUTE FUNCTION \"Scorm_SS_Completions_RegistrationLink\"()");
        }
    }
}
