/*
 * Records and removes completions that are entered by hand. Insert writes two rows in one
 * SubmitChanges: an override row that keeps who recorded it and whether the learner attested it,
 * and a completion row that gives the learner's course status. Delete finds that completion row
 * again by user, course, status and date, then removes both rows.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public static class ObjectDataSource
    {
        /// <summary>Completions recorded by hand: each also sets the learner's course status.</summary>
        public static class TrainingCourseCompletionOverridesODS
        {
            /// <returns>the id of the recorded completion</returns>
            public static int Insert(int trainingCourseId, TrainingCourseCompletionStatuses status, double score, DateTime dateUtc, int userId, int timeZoneId, int? onDemandLearningFormatId, bool sendNotifications, bool isAdministrator)
            {
                using (DataContext dc = Database.DataContext())
                {
                    // IsSelfAttested is true whenever the caller is not an administrator. The
                    // creator is the current user, or the learner when CurrentUserID is zero or
                    // below.
                    var completion = new TrainingCourseCompletionOverride
                    {
                        TrainingCourseID = trainingCourseId,
                        UserID = userId,
                        TrainingCourseCompletionStatusID = (int)status,
                        Date = dateUtc,
                        IsSelfAttested = !isAdministrator,
                        UserIDCreatedBy = User.CurrentUserID > 0 ? User.CurrentUserID : userId
                    };
                    dc.TrainingCourseCompletionOverrides.InsertOnSubmit(completion);
                    // Carries the same course, user, status and date as the override, so Delete
                    // can match on these four values. The score is stored only here, converted
                    // from double to decimal.
                    dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion
                    {
                        TrainingCourseID = trainingCourseId,
                        UserID = userId,
                        TrainingCourseCompletionStatusID = (int)status,
                        DateCompleted = dateUtc,
                        Score = (decimal)score
                    });
                    dc.SubmitChanges();
                    return completion.ID;
                }
            }

            /// <summary>Removes the completion and the course status it set.</summary>
            public static void Delete(int id)
            {
                using (DataContext dc = Database.DataContext())
                {
                    TrainingCourseCompletionOverride completion = dc.TrainingCourseCompletionOverrides.FirstOrDefault(o => o.ID == id);
                    if (completion == null)
                    {
                        // An unknown id does nothing, so a repeated Delete returns quietly.
                        return;
                    }
                    // When several completion rows match, only the first is removed. When none
                    // matches, only the override is deleted.
                    var status = dc.TrainingCourseCompletions.FirstOrDefault(c => c.UserID == completion.UserID && c.TrainingCourseID == completion.TrainingCourseID
                        && c.TrainingCourseCompletionStatusID == completion.TrainingCourseCompletionStatusID && c.DateCompleted == completion.Date);
                    if (status != null)
                    {
                        dc.TrainingCourseCompletions.DeleteOnSubmit(status);
                    }
                    dc.TrainingCourseCompletionOverrides.DeleteOnSubmit(completion);
                    dc.SubmitChanges();
                }
            }
        }
    }
}
