using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// The stored procedures the engine integration (BrasaRa.ScormEngineIntegration.VelreVioDataAccess) calls, as PostgreSQL
    /// functions of the LMS database, which also holds the engine's tables: the LMS's record of an attempt, the rollup of an
    /// attempt from the engine's registration into the LMS, and the attempt's interactions (the learner lookup,
    /// User_Retrieve, is made with the launch history's report views).
    /// </summary>
    internal static class ScormProcedures
    {
        internal static void Create(Entities.DataContext dc)
        {
            var db = dc.Db.Database;
            db.ExecuteSqlRaw("CREATE TABLE IF NOT EXISTS \"Scorm_SS_Interactions\" (\"ID\" serial PRIMARY KEY, \"Scorm_SS_CompletionID\" integer NOT NULL, "
                + "\"InteractionID\" text, \"QuestionType\" text, \"Description\" text, \"CorrectResponse\" text, \"LearnerResponse\" text, \"Result\" text, "
                + "\"Latency\" bigint NOT NULL, \"TimeStampUTC\" timestamp without time zone, \"Weighting\" double precision NOT NULL, \"InteractionIndex\" integer NOT NULL)");

            db.ExecuteSqlRaw("CREATE OR REPLACE FUNCTION \"Scorm_SS_Completion_RetrieveByAttempt\"(\"UserID\" integer, \"TrainingCourseID\" integer, \"TrainingCoursePackageNumber\" integer, \"AttemptID\" integer) "
                + "RETURNS TABLE(\"ID\" integer, \"CompletionStatusID\" integer, completion_date timestamp without time zone) AS $$ "
                + "SELECT c.\"ID\", c.\"CompletionStatusID\", c.\"Completion_date\" FROM \"Scorm_SS_Completions\" c "
                + "WHERE c.user_id = $1 AND c.training_course_id = $2 AND c.training_course_package_number = $3 AND c.attempt_id = $4 $$ LANGUAGE sql STABLE");

            db.ExecuteSqlRaw("CREATE OR REPLACE FUNCTION \"Scorm_SS_Interactions_Add\"(\"Scorm_SS_CompletionID\" integer, \"InteractionID\" text, \"QuestionType\" text, \"Description\" text, "
                + "\"CorrectResponse\" text, \"LearnerResponse\" text, \"Result\" text, \"Latency\" bigint, \"TimeStampUTC\" timestamp without time zone, \"Weighting\" double precision, \"InteractionIndex\" integer) "
                + "RETURNS TABLE(\"ID\" integer) AS $$ INSERT INTO \"Scorm_SS_Interactions\" (\"Scorm_SS_CompletionID\", \"InteractionID\", \"QuestionType\", \"Description\", \"CorrectResponse\", "
                + "\"LearnerResponse\", \"Result\", \"Latency\", \"TimeStampUTC\", \"Weighting\", \"InteractionIndex\") VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11) RETURNING \"ID\" $$ LANGUAGE sql");

            // The engine keeps the LMS's registration keys (user_id, training_course_id, training_course_package_number,
            // attempt_id: the fields of VelreVioRegistrationId) as columns of its registration table. The attempt is
            // completed successfully (101, the integration's CompletedSuccessfully) when the engine completed the registration
            // or a SCO reported completed or passed and none failed; it is 100 (started) until then, 103 (incomplete) when
            // failed. A completion also goes into the course's completions once. 1 when the engine has the registration, 0 when not.
            db.ExecuteSqlRaw(@"CREATE OR REPLACE FUNCTION ""usp_scorm_SS_RollUp""(user_id integer, training_course_id integer, training_course_package_number integer, attempt_id integer, total_seconds_tracked bigint)
RETURNS integer AS $$
DECLARE
  reg bigint; done timestamp without time zone; completed boolean; passed boolean; failed boolean; best numeric; status integer; attempt integer;
BEGIN
  EXECUTE 'SELECT scorm_registration_id, completed_dt_utc FROM scormregistration WHERE user_id = $1 AND training_course_id = $2 AND training_course_package_number = $3 AND attempt_id = $4 LIMIT 1'
    INTO reg, done USING $1, $2, $3, $4;
  IF reg IS NULL THEN
    RETURN 0;
  END IF;
  SELECT bool_or(rt.completion_status = 2), bool_or(rt.success_status = 2), bool_or(rt.success_status = 3), max(rt.score_scaled)
    INTO completed, passed, failed, best
    FROM scormactivity a JOIN scormactivityrt rt ON rt.scorm_activity_id = a.scorm_activity_id WHERE a.scorm_registration_id = reg;
  completed := coalesce(completed, false) OR done IS NOT NULL;
  IF coalesce(failed, false) THEN status := 103;
  ELSIF coalesce(passed, false) OR completed THEN status := 101;
  ELSE status := 100;
  END IF;
  IF status IN (101, 102) AND done IS NULL THEN done := now() AT TIME ZONE 'UTC'; END IF;
  SELECT c.""ID"" INTO attempt FROM ""Scorm_SS_Completions"" c
    WHERE c.user_id = $1 AND c.training_course_id = $2 AND c.training_course_package_number = $3 AND c.attempt_id = $4;
  IF attempt IS NULL THEN
    INSERT INTO ""Scorm_SS_Completions"" (user_id, training_course_id, training_course_package_number, attempt_id, ""CompletionStatusID"", ""Completion_date"", ""Score"", total_seconds_tracked, ""Dropped"")
      VALUES ($1, $2, $3, $4, status, CASE WHEN status IN (101, 102) THEN done END, best * 100, $5, false);
  ELSE
    UPDATE ""Scorm_SS_Completions"" SET ""CompletionStatusID"" = status, ""Completion_date"" = CASE WHEN status IN (101, 102) THEN coalesce(""Completion_date"", done) END,
      ""Score"" = best * 100, total_seconds_tracked = $5 WHERE ""ID"" = attempt;
  END IF;
  IF status IN (101, 102) AND NOT EXISTS (SELECT 1 FROM ""TrainingCourseCompletions"" t WHERE t.""TrainingCourseID"" = $2 AND t.""UserID"" = $1 AND t.""DateCompleted"" = done) THEN
    INSERT INTO ""TrainingCourseCompletions"" (""TrainingCourseID"", ""UserID"", ""TrainingCourseCompletionStatusID"", ""DateCompleted"", ""Score"") VALUES ($2, $1, status, done, best * 100);
  END IF;
  RETURN 1;
END $$ LANGUAGE plpgsql");
        }
    }
}
