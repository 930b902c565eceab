/*
 * Builds the search datasets for the manager site: lists of courses, plans, users and credits.
 * Each entry carries a display value, an ID, a type string and a token list. Every token list
 * opens with type keywords such as "c:" or "plan" and the full name, followed by the words
 * Tokenize pulls from names and descriptions. A query can therefore match either a type keyword or
 * a word. Users returns null for a caller who passes neither UserRole check and is not a manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Legacy;

namespace BrasaRa.Manager.Models
{
    public class ManagerSearchModel : LegacyManagerAppModel
    {
        #region Static methods

        /// <summary>
        /// Unreadable IDs become -1. Label fills prefixAndNumber, and FullName is both the display
        /// value and a token.
        /// </summary>
        public static List<CourseDatum> Courses(int userID)
        {
            var courses = new TrainingCourses().RetrieveForManagerSearch(userID);
            var out_ = new List<CourseDatum>();
            foreach (DataRow row in courses.Tables[0].Rows)
            {
                var tokens = new List<string> { "c:", "course:", "course", "courses", row["FullName"].ToString() };
                tokens.AddRange(Tokenize(row["FullName"].ToString()));

                // Description words are added only when this configuration flag is set. A new
                // SystemConfiguration is created for each row.
                if(new SystemConfiguration().ManagerSite_OptimizeSearchResultOverSearchPerformance)
                    tokens.AddRange(Tokenize(row["Description"].ToString()));

                out_.Add(new CourseDatum
                {
                    courseId = row["ID"].ToInt(-1),
                    prefixAndNumber = row["Label"].ToString(),
                    title = row["Title"].ToString(),
                    value = row["FullName"].ToString(),
                    tokens = tokens
                });
            }
            return out_;
        }

        /// <summary>
        /// Plan entries draw tokens from the plan's name, its description and the learner's name.
        /// </summary>
        public static List<PlanDatum> Plans(int userID)
        {
            var plans = new TrainingLearningPlans().RetrieveForManagerSearch(userID, UserRole.userIsTraining());
            var out_ = new List<PlanDatum>();

            foreach (DataRow row in plans.Tables[0].Rows)
            {
                var tokens = new List<string> { "p:", "plan:", "plan", "plans", row["Name"].ToString()};
                tokens.AddRange(Tokenize(row["Name"].ToString()));
                tokens.AddRange(Tokenize(row["Description"].ToString()));
                tokens.AddRange(Tokenize(row["LearnerName"].ToString()));

                out_.Add(new PlanDatum
                {
                    planId = row["ID"].ToInt(-1),
                    planType = row["LearnerName"].ToString().Length > 0 ? "Personal Plan" : "Plan",
                    learnerName = row["LearnerName"].ToString(),
                    value = row["Name"].ToString(),
                    tokens = tokens
                });
            }
            return out_;
        }

        public static List<UserDatum> Users(int userID)
        {
            var user = User.Get(userID, true);
            List<UserDatum> employees;
            // Callers passing either UserRole check see every learner from the learner search. A
            // manager sees only the learners returned by RetrieveLearners for their own ID.
            if (UserRole.userIsUSAdministrator() || UserRole.userIsTraining())
            {
                employees = BrasaRa.DataObjects.Users.RetrieveForLearnerSearch().Select(u => new UserDatum { userId = u.UserID.ToInt(-1), value = u.FullName }).ToList();
            }
            else if (user.IsManager)
            {
                employees = UserManagers.RetrieveLearners(userID, false, null, -1, -1, 1, int.MaxValue)
                    .Select(u => new UserDatum { userId = u.UserID.ToInt(-1), value = u.FullName }).ToList();
            }
            else
            {
                // Callers with neither role nor manager status get null rather than an empty list.
                return null;
            }

            // Tokens are attached after the list is built, since the Select above sets only the ID
            // and name.
            foreach (var employee in employees)
            {
                var tokens = new List<string> { "e:", "employee:", "employee", "employees", employee.value };
                tokens.AddRange(Tokenize(employee.value));
                employee.tokens = tokens;
            }
            return employees;
        }

        public static List<CreditDatum> Credits()
        {
            // Credit entries draw tokens from the full credit name, the agency description and the
            // credit description.
            var credits = new RegulatoryAgencyCredits().RetrieveForLearnerSearch();
            var out_ = new List<CreditDatum>();
            foreach (DataRow row in credits.Tables[0].Rows)
            {
                var tokens = new List<string> { "cr:", "credit:", "credit", "credits", row["FullCreditName"].ToString() };
                tokens.AddRange(Tokenize(row["FullCreditName"].ToString()));
                tokens.AddRange(Tokenize(row["AgencyDescription"].ToString()));
                tokens.AddRange(Tokenize(row["CreditDescription"].ToString()));

                out_.Add(new CreditDatum
                {
                    creditId = row["CreditID"].ToInt(-1),
                    value = row["FullCreditName"].ToString(),
                    tokens = tokens
                });
            }
            return out_;
        }

        /// <summary>
        /// Returns the words found in text, without repeats. Null or empty text yields no tokens.
        /// For example, "Safety-101 &lt;b&gt;Intro&lt;/b&gt;" loses its tags to become "Safety-101
        /// Intro". Splitting on delimiters gives Safety, 101 and Intro, and splitting on spaces
        /// adds Safety-101.
        /// </summary>
        private static IEnumerable<string> Tokenize(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new string[0];

            // Strip HTML
            text = Regex.Replace(text, @"<.*?>", string.Empty);

            // Now tokenize by common delimiters
            char[] delims = new[] { ' ', '\'', '-', '.', ',', '\t', '\r', '\n', '(', ')', ':', ';' };
            // Splitting on these delimiters drops empty pieces, so runs of delimiters add nothing.
            var tokens = (from s in text.Split(delims, StringSplitOptions.RemoveEmptyEntries) select s.Trim()).ToList();

            // Add the space-separated words as they stand as well
            tokens.AddRange(text.Split(new[] { ' ' }));

            // Distinct removes words found by both splits. Space-split pieces keep their
            // punctuation, and consecutive spaces add one empty string.
            return(tokens.Distinct()).AsEnumerable();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Common shape of every search entry: value is the display text and tokens are the terms
        /// it matches. Each subclass adds an ID and a fixed type string.
        /// </summary>
        public class Datum
        {
            public string value;
            public List<string> tokens;
        }

        public class CourseDatum : Datum
        {
            public int courseId;
            public string prefixAndNumber;
            public string title;
            public string type = "course";
        }

        public class PlanDatum : Datum
        {
            public string planType;
            public int planId;
            public string type = "plan";
            public string learnerName = "";
        }

        public class UserDatum : Datum
        {
            public int userId;
            public string type = "user";
        }

        public class CreditDatum : Datum
        {
            public int creditId;
            public string type = "credit";
        }

        #endregion
    }
}
