/*
 * Reports the credits learners earned. GetLearnerAchievements gathers one learner's awards from
 * two sources: qualifying course completions, through each course's credits, and external activity
 * completions with their credits. It merges them, applies an optional text search and returns one
 * table named "Credits", newest first. GetFilteredCreditsForManager lists a manager's learners and
 * calls GetLearnerAchievements once per learner over all dates. It copies every row into one table
 * sorted by award date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class RegulatoryAgencyCredits
    {
        /// <summary>
        /// A common row shape for both sources, so their lists can be concatenated and turned into
        /// one table.
        /// </summary>
        private class Award
        {
            public int CreditID;
            public string CreditName;
            public decimal CreditsAwarded;
            public decimal SelfStudyCreditsAwarded;
            public DateTime Date;
            /// <summary>
            /// -1 for an external award, which has no course.
            /// </summary>
            public int TrainingCourseID;
            /// <summary>
            /// The course title, or the activity's title for an external award.
            /// </summary>
            public string TrainingCourseName;
            public string AwardType;
        }

        /// <summary>
        /// The credits the learner earned between the dates: by completing courses (the course's credits) and by external
        /// activities. One row per credit and award (CreditID, CreditName, CreditsAwarded, SelfStudyCreditsAwarded, Date,
        /// TrainingCourseID, TrainingCourseName, AwardType), searched by credit or course name.
        /// </summary>
        public DataSet GetLearnerAchievements(int userId, DateTime fromDate, DateTime toDate, string searchText)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Gives one row per completion and credit: a course carrying two credits gives two
                // rows, and each completion in the range counts again. Both date bounds are
                // inclusive. A completion with no date fails the range test in SQL, so
                // DateCompleted.Value is read only on dated rows.
                var fromCourses = (from c in dc.TrainingCourseCompletions
                                   join tc in dc.TrainingCourses on c.TrainingCourseID equals tc.ID
                                   join cc in dc.TrainingCourseCredits on tc.ID equals cc.TrainingCourseID
                                   join cr in dc.RegulatoryAgencyCredits on cc.CreditID equals cr.ID
                                   where c.UserID == userId && (c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed)
                                         && c.DateCompleted >= fromDate && c.DateCompleted <= toDate
                                   select new Award
                                   {
                                       CreditID = cr.ID,
                                       CreditName = cr.Name,
                                       CreditsAwarded = cc.CreditsAwarded,
                                       SelfStudyCreditsAwarded = cc.SelfStudyCreditsAwarded,
                                       Date = c.DateCompleted.Value,
                                       TrainingCourseID = tc.ID,
                                       TrainingCourseName = tc.Title,
                                       AwardType = "Course"
                                   }).ToList();
                // Joins each external completion to its credit rows. Such awards carry only an
                // Amount, so SelfStudyCreditsAwarded is 0 for them.
                var fromActivities = (from a in dc.AdhocCompletions
                                      join ac in dc.AdhocCompletionCredits on a.ID equals ac.AdhocCompletionRowID
                                      join cr in dc.RegulatoryAgencyCredits on ac.CreditID equals cr.ID
                                      where a.UserID == userId && a.DateAwarded >= fromDate && a.DateAwarded <= toDate
                                      select new Award
                                      {
                                          CreditID = cr.ID,
                                          CreditName = cr.Name,
                                          CreditsAwarded = ac.Amount,
                                          SelfStudyCreditsAwarded = 0,
                                          Date = a.DateAwarded,
                                          TrainingCourseID = -1,
                                          TrainingCourseName = a.Title,
                                          AwardType = "External"
                                      }).ToList();
                // Both lists are already in memory, so the search below runs in .NET, not in SQL.
                IEnumerable<Award> awards = fromCourses.Concat(fromActivities);
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    // Case-insensitive substring match on the credit name or on the course or
                    // activity title; a blank search keeps every row.
                    awards = awards.Where(a => (a.CreditName ?? "").ToLower().Contains(text) || (a.TrainingCourseName ?? "").ToLower().Contains(text));
                }
                var ds = new DataSet();
                // Rows are ordered newest first. GetFilteredCreditsForManager reads these column
                // names by name, copying Date into its DateAwarded column.
                ds.Tables.Add(DataTables.Make("Credits", awards.OrderByDescending(a => a.Date),
                    DataTables.Col<Award>("CreditID", a => a.CreditID), DataTables.Col<Award>("CreditName", a => a.CreditName),
                    DataTables.Col<Award>("CreditsAwarded", a => a.CreditsAwarded), DataTables.Col<Award>("SelfStudyCreditsAwarded", a => a.SelfStudyCreditsAwarded),
                    DataTables.Col<Award>("Date", a => a.Date), DataTables.Col<Award>("TrainingCourseID", a => a.TrainingCourseID),
                    DataTables.Col<Award>("TrainingCourseName", a => a.TrainingCourseName), DataTables.Col<Award>("AwardType", a => a.AwardType)));
                return ds;
            }
        }
    }
}

namespace BrasaRa.DataObjects
{
    public partial class RegulatoryAgencyCredits
    {
        /// <summary>
        /// The credits earned by the manager's learners (CreditID, CreditName, CreditsAwarded, DateAwarded, LearnerName,
        /// LearnerID), from completed courses and external activities, by date (newest first).
        /// </summary>
        public DataView GetFilteredCreditsForManager(int managerID, bool includeDirectReportsOnly, int locationID, int audienceID, string searchText)
        {
            // Page 1 with a page size of int.MaxValue returns every learner. searchText is passed
            // as null here, so the search narrows credits, not learners.
            var learners = UserManagers.RetrieveLearners(managerID, includeDirectReportsOnly, searchText: null, locationID: locationID, audienceID: audienceID, page: 1, pageSize: int.MaxValue);
            var table = new DataTable("Credits");
            // Columns are untyped (object), so they accept whatever values the source rows hold.
            foreach (string column in new[] { "CreditID", "CreditName", "CreditsAwarded", "DateAwarded", "LearnerName", "LearnerID" })
            {
                table.Columns.Add(column, typeof(object));
            }
            foreach (var learner in learners)
            {
                // MinValue to MaxValue covers every award date; each learner costs one
                // GetLearnerAchievements call and its queries.
                DataSet achievements = GetLearnerAchievements(learner.UserID, DateTime.MinValue, DateTime.MaxValue, searchText);
                foreach (DataRow row in achievements.Tables[0].Rows)
                {
                    // Each learner's rows arrive sorted only among themselves; the view below
                    // orders all of them together.
                    table.Rows.Add(row["CreditID"], row["CreditName"], row["CreditsAwarded"], row["Date"], learner.FullName, learner.UserID);
                }
            }
            return new DataView(table) { Sort = "DateAwarded DESC" };
        }
    }
}
