/*
 * Reads the question-answer interactions that the content engine stored for registrations carrying
 * a course id and a user id, and gives them back with readable course and learner names. Read runs
 * one Npgsql query over the engine's interaction, activity, registration and learner-response
 * tables, holding each row's course and user ids next to the object it builds. It then loads every
 * course and user name through the LMS data context and fills in Course and Learner, falling back
 * to the bare id when no name is found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrasaRa.DataObjects;
using Npgsql;

namespace BrasaRa.Instructor.Models
{
    /// <summary>
    /// The interactions (question answers) that the content engine recorded for the LMS's registrations (those that carry
    /// the LMS's course and learner ids), read from the engine's tables in the LMS's database.
    /// </summary>
    public class ScormInteractions
    {
        /// <summary>
        /// Filled only after the query, from the course name lookup; it holds the course id as text
        /// when that id has no course row.
        /// </summary>
        public string Course;
        /// <summary>
        /// Filled only after the query, from the user name lookup; it holds the user id as text
        /// when that id has no user row.
        /// </summary>
        public string Learner;
        public string Interaction;
        public string Type;
        public string Response;
        public string Result;
        public DateTime? Timestamp;

        public static List<ScormInteractions> Read(int? courseId, int? userId)
        {
            // Each row's course id and user id stay beside the object so that both names can be
            // resolved in one pass after the reader is closed.
            var rows = new List<Tuple<int, int, ScormInteractions>>();
            using (var connection = new NpgsqlConnection(Database.GetVelreVioConnectionString()))
            using (var command = new NpgsqlCommand(
                "SELECT r.training_course_id, r.user_id, i.interaction_id, i.description, i.type, l.learner_response, i.result, i.timestamp_utc, i.result_numeric " +
                "FROM scormactivityrtinteraction i " +
                "JOIN scormactivity a ON a.scorm_activity_id = i.scorm_activity_id AND a.engine_tenant_id = i.engine_tenant_id " +
                "JOIN scormregistration r ON r.scorm_registration_id = a.scorm_registration_id AND r.engine_tenant_id = a.engine_tenant_id " +
                "LEFT JOIN scormactivityrtintlearnerresp l ON l.scorm_activity_id = i.scorm_activity_id AND l.interaction_index = i.interaction_index AND l.engine_tenant_id = i.engine_tenant_id " +
                "WHERE r.training_course_id IS NOT NULL AND r.user_id IS NOT NULL AND (@course IS NULL OR r.training_course_id = @course) AND (@user IS NULL OR r.user_id = @user) " +
                "ORDER BY r.scorm_registration_id, i.interaction_index", connection))
            {
                // The parameter type is set explicitly so that a DBNull value still has a type in
                // the "IS NULL" test.
                command.Parameters.Add(new NpgsqlParameter("course", NpgsqlTypes.NpgsqlDbType.Integer) { Value = (object)courseId ?? DBNull.Value });
                command.Parameters.Add(new NpgsqlParameter("user", NpgsqlTypes.NpgsqlDbType.Integer) { Value = (object)userId ?? DBNull.Value });
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The interaction id and description are nullable columns; a null id with
                        // a description gives a text that starts with a space.
                        string id = reader.IsDBNull(2) ? null : reader.GetString(2);
                        string description = reader.IsDBNull(3) ? null : reader.GetString(3);
                        // Interaction joins id and description, so "q1" with "Color" gives "q1
                        // Color" and a null or empty description leaves "q1". Type is the enum
                        // name of the stored number, or "" when there is none.
                        rows.Add(Tuple.Create(reader.GetInt32(0), reader.GetInt32(1), new ScormInteractions
                        {
                            Interaction = string.IsNullOrEmpty(description) ? id : id + " " + description,
                            Type = reader.IsDBNull(4) ? "" : ((TorsaNor.ScormContentPlayer.Logic.InteractionTypeValue)reader.GetInt32(4)).ToString(),
                            Response = reader.IsDBNull(5) ? null : reader.GetString(5),
                            // the engine keeps the number of its result (a numeric result's value in result_numeric), as its registrations read it
                            Result = reader.IsDBNull(6) ? null : new TorsaNor.ScormContentPlayer.Logic.InteractionResult(Convert.ToInt32(reader.GetString(6), CultureInfo.InvariantCulture), reader.IsDBNull(8) ? (double?)null : Convert.ToDouble(reader.GetDecimal(8))).ToString(),
                            Timestamp = reader.IsDBNull(7) ? (DateTime?)null : reader.GetDateTime(7)
                        }));
                    }
                }
            }

            // Both maps are keyed by id and are built in memory so that each row needs only a
            // dictionary lookup.
            Dictionary<int, string> courses;
            Dictionary<int, string> users;
            using (var dc = Database.DataContext())
            {
                // Only the four columns are loaded before the dictionary is built; prefix "AB",
                // number "12" and title "Intro" give "AB-12: Intro".
                courses = dc.TrainingCourses.Select(c => new { c.ID, c.Prefix, c.Number, c.Title }).ToList().ToDictionary(c => c.ID, c => c.Prefix + "-" + c.Number + ": " + c.Title);
                // The trim removes the separator when a name part is empty: a last name "X" with
                // an empty first name gives "X, " and is trimmed to "X", and an empty last name
                // with first name "Y" gives ", Y" and is trimmed to "Y".
                users = dc.Users.Select(u => new { u.ID, u.FirstName, u.LastName }).ToList().ToDictionary(u => u.ID, u => (u.LastName + ", " + u.FirstName).Trim(' ', ','));
            }

            foreach (var row in rows)
            {
                string course, learner;
                row.Item3.Course = courses.TryGetValue(row.Item1, out course) ? course : row.Item1.ToString();
                row.Item3.Learner = users.TryGetValue(row.Item2, out learner) ? learner : row.Item2.ToString();
            }
            // The id tuples are dropped, and the query's order is kept.
            return rows.Select(r => r.Item3).ToList();
        }
    }
}
