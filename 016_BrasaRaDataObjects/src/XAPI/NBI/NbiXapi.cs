/*
 * Takes an NBI xAPI statement, stores it as an XApiStatement under the "nbi" source, and records a
 * completion for the learner when the statement reports completing a known course.
 * ProcessStatement matches the learner by the e-mail in the actor's mailbox and the course by the
 * ExternalID in the object id. It answers with an NbiXapiResponse, whose Success is false when the
 * statement lacks an actor or object or when no learner matches.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects.XAPI.NBI
{
    /// <summary>A statement in the form the National Business Institute's service posts (xapi/national-business-institute).</summary>
    public class NbiXapiStatement
    {
        public class NbiActor
        {
            public string Mbox { get; set; }
            public string Name { get; set; }
        }

        public class NbiVerb
        {
            public string Id { get; set; }
        }

        public class NbiObject
        {
            public string Id { get; set; }
        }

        public class NbiResult
        {
            /// <summary>
            /// Only a true Completion leads to a completion record, and a missing Result counts as
            /// not completed.
            /// </summary>
            public bool Completion { get; set; }
        }

        public string Id { get; set; }
        public NbiActor Actor { get; set; }
        public NbiVerb Verb { get; set; }
        public NbiObject Object { get; set; }
        public NbiResult Result { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class NbiXapiResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Records an NBI statement (source "nbi") for the learner named by the actor's mailbox; a completion of a course
    /// whose ExternalID is the statement's object id is recorded as the learner's completion of that course.
    /// </summary>
    public static class NbiXapi
    {
        public static NbiXapiResponse ProcessStatement(NbiXapiStatement statement)
        {
            // Statements missing any of these are rejected before anything is stored.
            if (statement == null || statement.Actor == null || string.IsNullOrEmpty(statement.Actor.Mbox) || statement.Object == null || string.IsNullOrEmpty(statement.Object.Id))
            {
                return new NbiXapiResponse { Success = false, Message = "The statement names no actor or object." };
            }
            string email = statement.Actor.Mbox.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ? statement.Actor.Mbox.Substring("mailto:".Length) : statement.Actor.Mbox;
            bool completed = statement.Result != null && statement.Result.Completion;
            using (DataContext dc = Database.DataContext())
            {
                XApiSource.Ensure(dc);
                // First throws when no source has the key "nbi".
                XApiSource source = dc.XApiSources.First(s => s.Key == "nbi");
                string lower = email.ToLower();
                // Both sides are lowercased before comparing, and the first matching user is
                // taken.
                DataImportUser user = dc.DataImportUsers.FirstOrDefault(u => u.EMail.ToLower() == lower);
                // The statement is saved whether or not a learner matched: it holds UserID when
                // one is found, otherwise the raw e-mail in UserEmail. Timestamp is the time of
                // receipt in UTC, not the statement's own timestamp.
                dc.XApiStatements.InsertOnSubmit(new XApiStatement
                {
                    SourceID = source.ID,
                    UserID = user == null ? (int?)null : user.ID,
                    UserEmail = user == null ? email : null,
                    ExternalCourseID = statement.Object.Id,
                    Completed = completed,
                    Timestamp = DateTime.UtcNow
                });
                dc.SubmitChanges();
                if (user == null)
                {
                    return new NbiXapiResponse { Success = false, Message = "No learner has the e-mail address " + email + "." };
                }
                string externalId = statement.Object.Id;
                // Deleted courses are ignored, and the first course with this ExternalID is used.
                Entities.TrainingCourse course = dc.TrainingCourses.FirstOrDefault(c => c.ExternalID == externalId && !c.Deleted);
                // The completion is written with status Completed, the value 100 and the current
                // UTC time. A statement without completion, or for an unknown course, leaves only
                // the stored statement.
                if (completed && course != null)
                {
                    ObjectDataSource.TrainingCourseCompletionOverridesODS.Insert(course.ID, TrainingCourseCompletionStatuses.Completed, 100, DateTime.UtcNow, user.ID, user.TimeZoneID, course.OnDemandLearningFormatID, false, true);
                }
                // Success is true once a learner has matched, even when no course has.
                return new NbiXapiResponse { Success = true, Message = course == null ? "Recorded; no course has the id " + externalId + "." : "Recorded." };
            }
        }
    }
}
