/*
 * Checks that both interaction reports turn the engine's stored result codes into readable
 * results. The test sets up its own site database and adds a learner and a course through the data
 * context. It then writes an engine registration, one activity and three interactions with raw SQL
 * on a separate connection. Finally it reads both reports, filtered by that course.
 */
using System;
using System.IO;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Instructor.Models;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>The saved reports ScormInteractions and ScormInteractionsGrouped: the learners' answers as the engine recorded them.</summary>
    public class ScormInteractionsReportTests
    {
        [Fact]
        public void InteractionReportsNameEachResultAndShowANumericResultsValue()
        {
            // The database name and a temp folder unique to this run go in; the returned
            // connection string is used for the raw engine inserts below.
            string connectionString = LmsCourseInEngineTests.UseSite("brasara_site_tests_interactions", Path.Combine(Path.GetTempPath(), "brasara-site-tests-" + Guid.NewGuid().ToString("N")));
            int userId, courseId;
            using (var dc = Database.DataContext())
            {
                var user = new DataImportUser { FirstName = "Ines", LastName = "Quiz", EMail = "ines@example.test", NetworkAlias = "iquiz" };
                var course = new DataObjects.Entities.TrainingCourse { Title = "Quiz course", IsActive = true, ELearningContent = true };
                dc.DataImportUsers.InsertOnSubmit(user);
                dc.TrainingCourses.InsertOnSubmit(course);
                dc.SubmitChanges();
                userId = user.ID;
                courseId = course.ID;
            }
            // as the engine stores them: the number of its result (1 correct, 2 incorrect, 5 a numeric result) and the numeric value
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                // The registration is keyed by learner, course, package 1 and attempt 1; RETURNING
                // hands back the generated ID that the activity refers to.
                long registration = Convert.ToInt64(new NpgsqlCommand("INSERT INTO scormregistration (engine_tenant_id, user_id, training_course_id, training_course_package_number, attempt_id, assigned, instance_id) "
                    + "VALUES (0, " + userId + ", " + courseId + ", 1, 1, 0, 0) RETURNING scorm_registration_id", connection).ExecuteScalar());
                long activity = Convert.ToInt64(new NpgsqlCommand("INSERT INTO scormactivity (engine_tenant_id, scorm_registration_id, ordinal) VALUES (0, " + registration + ", 1) RETURNING scorm_activity_id", connection).ExecuteScalar());
                // Three interactions in index order: q1 with result '1', q2 with '2', and q3 with
                // '5' and a numeric value of 0.5; the reports must show these as correct,
                // incorrect and 0.5.
                new NpgsqlCommand("INSERT INTO scormactivityrtinteraction (engine_tenant_id, scorm_activity_id, interaction_index, interaction_id, type, result, result_numeric) VALUES "
                    + "(0, " + activity + ", 0, 'q1', 2, '1', 0), (0, " + activity + ", 1, 'q2', 2, '2', 0), (0, " + activity + ", 2, 'q3', 9, '5', 0.5)", connection).ExecuteNonQuery();
            }

            // Each row becomes a JObject so its Result property can be read by name, whatever the
            // model's row type.
            var rows = new InstructorReportsScormInteractionsModel().GetPage(new InstructorReportsScormInteractionsModel.FilterParams { CourseID = courseId }).Select(JObject.FromObject);
            Assert.Equal(new[] { "correct", "incorrect", "0.5" }, rows.Select(r => (string)r["Result"]));
            var grouped = new InstructorReportsScormInteractionsGroupedModel().GetPage(new InstructorReportsScormInteractionsGroupedModel.FilterParams { CourseID = courseId }).Select(JObject.FromObject);
            Assert.Equal(new[] { "correct", "incorrect", "0.5" }, grouped.Select(r => (string)r["Result"]));
        }
    }
}
