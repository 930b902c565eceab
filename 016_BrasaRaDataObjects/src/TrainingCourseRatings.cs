/*
 * Works out a course's rating summary from its submitted evaluations that carry a rating, and
 * turns averages into a text label and a half-star CSS class. RatingInfo.ForCourse loads the
 * ratings, then passes the unrounded average to GetRatingLabel with an int count and to
 * GetStarImageSelector.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>The learners' ratings of courses (1 to 5 stars), taken from their submitted evaluations.</summary>
    public class TrainingCourseRatings
    {
        public class RatingInfo
        {
            public double AverageRating;
            public int NumberOfRatings;
            public string Label;
            public string StarImageSelector;

            public static RatingInfo ForCourse(int courseId)
            {
                using (DataContext dc = Database.DataContext())
                {
                    var ratings = dc.EvaluationSubmissions.Where(e => e.CourseID == courseId && !e.IsTodo && !e.IsDeleted && e.Rating != null).Select(e => e.Rating.Value).ToList();
                    // No ratings gives average 0, which becomes the NotYetRated text and stars-0;
                    // ratings 4, 4 and 5 average 4.33, giving AverageRating 4.3, Label "4.3 (3)"
                    // and stars-45.
                    double average = ratings.Count == 0 ? 0 : ratings.Average();
                    return new RatingInfo
                    {
                        AverageRating = Math.Round(average, 1),
                        NumberOfRatings = ratings.Count,
                        Label = GetRatingLabel(average, ratings.Count),
                        StarImageSelector = GetStarImageSelector(average)
                    };
                }
            }
        }

        /// <summary>The label of one rating (1 to 5): "Poor" to "Excellent"; with a count, the average and how many.</summary>
        public static string GetRatingLabel(double rating, int? count = null, bool single = true)
        {
            if (count.HasValue)
            {
                // count.Value is an int, so this call resolves to the (double, int) overload
                // rather than back to this one.
                return GetRatingLabel(rating, count.Value);
            }
            string[] labels = { "NotRated", "Poor", "Fair", "Good", "VeryGood", "Excellent" };
            // Clamps to 0..5 and rounds to a label index; Math.Round sends a tie to the even
            // value, so 2.5 gives Fair and 3.5 VeryGood.
            int index = (int)Math.Round(Math.Max(0, Math.Min(5, rating)));
            return DataUtils.GetGlobalResource(labels[index]);
        }

        public static string GetRatingLabel(double average, int count)
        {
            if (count == 0)
            {
                return DataUtils.GetGlobalResource("NotYetRated");
            }
            return string.Format("{0:0.0} ({1})", average, count);
        }

        /// <summary>The CSS class of the stars to show, in half stars: "stars-0" to "stars-50".</summary>
        public static string GetStarImageSelector(double average)
        {
            // Rounds to whole half stars and scales by 5: 4.33 becomes 9 halves, so stars-45.
            int halves = (int)Math.Round(average * 2);
            return "stars-" + (halves * 5);
        }
    }
}
