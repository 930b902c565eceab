/*
 * Loads one evaluation submission with its course title and the learner's ID and full name into a
 * flat object for the evaluation page.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using Newtonsoft.Json;

namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>A learner's evaluation of a course, as the evaluation page shows it.</summary>
    public class EvaluationSubmission
    {
        /// <summary>
        /// Carries only the learner's ID and full name.
        /// </summary>
        public class Learner
        {
            public int ID;
            public string FullName;
        }

        public int ID;
        public int UserID;
        public int CourseID;
        public string CourseTitle;
        public int EvaluationFormID;
        public DateTime Date;
        public bool IsTodo;
        /// <summary>
        /// Rating and InstructorRating stay null when the row holds none.
        /// </summary>
        public int? Rating;
        public int? InstructorRating;
        public string Comments;
        /// <summary>
        /// Passed on as stored; this class does not parse it.
        /// </summary>
        public string Answers;
        public Learner User;

        public static EvaluationSubmission Get(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Deleted submissions are excluded, and First throws when no undeleted submission
                // has this id, so callers get an exception rather than null.
                Entities.EvaluationSubmission row = dc.EvaluationSubmissions.First(e => e.ID == id && !e.IsDeleted);
                DataObjects.User user = DataObjects.User.Get(row.UserID, true);
                // CourseTitle is null when no course matches the submission's CourseID.
                return new EvaluationSubmission
                {
                    ID = row.ID,
                    UserID = row.UserID,
                    CourseID = row.CourseID,
                    CourseTitle = dc.TrainingCourses.Where(c => c.ID == row.CourseID).Select(c => c.Title).FirstOrDefault(),
                    EvaluationFormID = row.EvaluationFormID,
                    Date = row.Date,
                    IsTodo = row.IsTodo,
                    Rating = row.Rating,
                    InstructorRating = row.InstructorRating,
                    Comments = row.Comments,
                    Answers = row.Answers,
                    User = new Learner { ID = user.ID, FullName = user.FullName }
                };
            }
        }
    }
}
