/*
 * Lists learner-visible courses that are not yet in a given learning plan. It loads the plan,
 * collects the IDs of its attached courses, and then filters the learner course list against those
 * IDs. Each remaining row becomes a text/value pair.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects;

namespace BrasaRa.Learner.Models
{
    public class LearnerPlanModel
    {
        public static List<Courses> GetCoursesNotInPlan(int planId)
        {
            var coursesInPlan = new TrainingLearningPlan();
            coursesInPlan.Retrieve(planId);
            // Unconvertible IDs become -1 here and in the filter below, so such rows on both sides
            // would match each other.
            var existingCourses = coursesInPlan.RetrieveTrainingCourses().Tables[0].Rows.Cast<DataRow>().Select(row => row["TrainingCourseID"].ToInt(-1)).ToList();
            var tc = new TrainingCourses();
            return tc.RetrieveListForLearner().Tables[0].Rows.Cast<DataRow>().Where(row => !existingCourses.Contains(row["ID"].ToInt(-1))).Select(row => new Courses { Text = row["fullname"].ToString(), Value = row["ID"].ToInt(-1) }).ToList();
        }

        public class Courses
        {
            public int Value;
            public string Text; 
        }
    }
}
