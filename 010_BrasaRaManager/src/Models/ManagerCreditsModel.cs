/*
 * Builds the manager credits view. It first checks that the current user is an administrator or a
 * manager, then loads the filter lists and the learners' credits, and groups the credits into
 * windows one year long. Each window starts on the configured first day of the year.
 * getLearnerCredits starts at the window holding the user's local now and walks backward one
 * window at a time, summing credits per learner and credit within each window. It stops once more
 * than the requested number of learners has been reached or no older credits remain. The
 * constructor sets the result list and the more-records flag once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.WebComponents;

namespace BrasaRa.Manager.Models
{
    public class ManagerCreditsModel
    {
        #region "Public Constructors"

        /// <summary>
        /// employeeDepth is a selector: -3 asks for direct reports only, a positive value is passed
        /// on as the audience id, and any other value becomes -1. desiredItemsCount caps how many
        /// distinct learners are returned.
        /// </summary>
        public ManagerCreditsModel(int employeeDepth = -1, int locationID = -1, string searchText = "", int desiredItemsCount = 5)
        {
            User user = User.GetCurrentUser(true);
            int managerId = user.ID;
            // The exception needs both checks to fail, so an administrator who is not a manager
            // gets through and is treated as the manager by their own ID.
            if (!UserRole.userIsAdministrator() && !user.IsManager)
                throw new SecurityException("You do not have access to ManagerSite");

            Filters = new CreditsFilters(managerId);
            var depth = employeeDepth > 0 ? employeeDepth : -1;
            var learnerCredits = getLearnerCredits(user, managerId, employeeDepth == -3, locationID, depth, searchText,
                                                   out var moreRecordsAvailable, desiredItemsCount);
            MoreRecordsAvailable = moreRecordsAvailable;
            CreditsByYear = learnerCredits;
        }

        #endregion

        #region "Public Properties"

        /// <summary>
        /// Depth and location choices for the filter controls, built from the current user's ID.
        /// </summary>
        public CreditsFilters Filters;
        /// <summary>
        /// Newest window first; the last entry may be cut short when the learner limit is reached.
        /// </summary>
        public List<LearnerCreditsForYear> CreditsByYear;
        /// <summary>
        /// True when some fetched credit rows were not placed into a fully built window.
        /// </summary>
        public bool MoreRecordsAvailable;

        #endregion

        #region "Public Classes"

        #region LearnerCreditsCMO

        public class LearnerCreditsForYear
        {
            /// <summary>
            /// Calendar year of the window's first day, so a window that starts mid-year carries
            /// the earlier year.
            /// </summary>
            public int Year;
            public string TimeSpanLabel;
            public List<LearnerCreditTotal> CreditsForYear;
        }

        /// <summary>
        /// One fetched credit row, before grouping.
        /// </summary>
        public class LearnerCredit
        {
            public int CreditID;
            public string CreditName;
            public float CreditsAwarded;
            public int LearnerID;
            public string LearnerName;
            public DateTime DateAwarded;
        }

        /// <summary>
        /// Sum for one learner and one credit within a window. When the previous total in the
        /// window belongs to the same learner, LearnerName is blanked and PictureUrl is left unset.
        /// </summary>
        public class LearnerCreditTotal
        {
            public int CreditID;
            public string CreditName;
            public float SumCreditsAwarded;
            public int LearnerID;
            public string LearnerName;
            public string PictureUrl;
        }

        #endregion

        #region CreditsFilterCMO

        public class CreditsFilters
        {
            public List<FilterItem<int>> Depths;
            public List<FilterItem<int>> Locations;

            public CreditsFilters(int managerId)
            {
                Depths = LegacyManagerAppModel.CastToNewFilterType(LegacyManagerAppModel.GetDepthFilterItems(managerId));
                Locations = LegacyManagerAppModel.CastToNewFilterType(LegacyManagerAppModel.GetLocationFilterItems());
            }
        }

        #endregion

        #endregion

        #region "Private Methods"

        /// <summary>
        /// learnersWithCredits runs across all windows and rises each time a total's learner
        /// differs from the one before it, so a learner shown in two windows counts twice. When it
        /// passes numDesiredItems, the current window is still added but without that total, and
        /// the walk ends. For example, with 5 desired, the sixth learner change stops the loop with
        /// five learners' totals kept. Empty input returns an empty list and sets
        /// moreRecordsAvailable to false.
        /// </summary>
        private static List<LearnerCreditsForYear> getLearnerCredits(User user, int managerID, bool includeDirectReportsOnly, int locationID, int audienceID, string searchText, out bool moreRecordsAvailable, int numDesiredItems = 5)
        {
            // config supplies MinDate for the date conversion of each row and FirstDayOfYear for
            // the window boundaries.
            SystemConfiguration config = new Framework().configuration;

            List<LearnerCredit> rawCredits = new RegulatoryAgencyCredits().GetFilteredCreditsForManager(managerID, includeDirectReportsOnly, locationID, audienceID, searchText).Cast<DataRowView>().Select(row =>
                new LearnerCredit
                {
                    CreditID = row["CreditID"].ToInt(),
                    CreditName = row["CreditName"].ToString(),
                    CreditsAwarded = row["CreditsAwarded"].ToFloat(),
                    DateAwarded = row["DateAwarded"].ToDateTime(config.MinDate),
                    LearnerName = row["LearnerName"].ToString(),
                    LearnerID = row["LearnerID"].ToInt()
                }
                ).ToList();

            List<LearnerCreditsForYear> creditsByYear = new List<LearnerCreditsForYear>();

            int yearCount = 0;


            DateTime rightNowInUserTZ = TimeZoneUtils.ToLocalTime(user.ssTimeZone, DateTime.UtcNow);
            DateTime currentYear = config.FirstDayOfYear;
            // The month and day come from config and the year from UTC now. For example, with a
            // first day in July and a local now in March, this July lies ahead, so the first
            // window starts on the prior July and ends one second before the next one.
            currentYear = new DateTime(DateTime.UtcNow.Year, currentYear.Month, currentYear.Day);
            DateTime yearStart = currentYear > rightNowInUserTZ ? // compare using user tz because they'll be seeing UserRightNow in their browser.
                                     currentYear.AddYears(-1) : currentYear;
            // Inclusive end: the last second before the next window starts, so adjacent windows
            // never share a moment.
            DateTime yearEnd = yearStart.AddYears(1).AddSeconds(-1);
            int learnersWithCredits = 0;
            int learnerCreditsAdded = 0;
            // Credits that fall into no year (for example, ones dated after yearEnd) keep this
            // count below the total. The loop also stops once no credit is dated on or before the
            // end of the year being built.
            while (learnerCreditsAdded < rawCredits.Count && rawCredits.Any(o => o.DateAwarded <= TimeZoneUtils.ToUniversalTime(user.ssTimeZone, yearEnd)))
            {
                // Window bounds are in the user's local time and are converted to UTC before
                // comparing, so DateAwarded is compared as a UTC value.
                List<LearnerCredit> creditsThisYear = rawCredits.Where(o => o.DateAwarded >= TimeZoneUtils.ToUniversalTime(user.ssTimeZone, yearStart) && o.DateAwarded <= TimeZoneUtils.ToUniversalTime(user.ssTimeZone, yearEnd)).ToList();
                // Names are part of the key, so one CreditID with two different names yields two
                // totals.
                var creditTotals = creditsThisYear.GroupBy(c => new { c.CreditID, c.CreditName, c.LearnerID, c.LearnerName })
                                    .Select(creditGroup => new LearnerCreditTotal
                                    {
                                        CreditID = creditGroup.Key.CreditID,
                                        CreditName = creditGroup.Key.CreditName,
                                        LearnerName = creditGroup.Key.LearnerName,
                                        LearnerID = creditGroup.Key.LearnerID,
                                        SumCreditsAwarded = creditGroup.Sum(p => p.CreditsAwarded)
                                    }).ToList();


                string timeSpanLabel;

                // A window starting on the first of January is labelled by its year alone.
                // Otherwise the newest window reads as the "Since" resource plus its start, and
                // older ones show start and end.
                if (yearStart.Month == 1 && yearStart.Day == 1)
                    timeSpanLabel = yearStart.Year.ToString();
                else
                {
                    timeSpanLabel = yearCount == 0 ? string.Format("{0} {1}", DataUtils.GetGlobalResource("Since"), DataUtils.GetShortMonthDateString(yearStart))
                                          : string.Format("{0} - {1}", DataUtils.GetShortMonthDateString(yearStart), DataUtils.GetShortMonthDateString(yearEnd));
                }

                List<LearnerCreditTotal> creditsThisYearOutputToClient = new List<LearnerCreditTotal>();
                // Reset for every window, so the first total of each window always gets a picture
                // and counts as a new learner.
                var learnerId = -1;
                foreach (var creditTotal in creditTotals)
                {
                    if (creditTotal.LearnerID == learnerId)
                        creditTotal.LearnerName = string.Empty;   // only needed once per learner.
                    else
                    {
                        creditTotal.PictureUrl = LegacyManagerAppModel.GetPictureUrl(creditTotal.LearnerID);
                        learnerId = creditTotal.LearnerID;
                        learnersWithCredits++;
                    }
                    if (learnersWithCredits > numDesiredItems) break;  // only add as many as requested.
                    creditsThisYearOutputToClient.Add(creditTotal);
                }

                // Added even when the learner limit cut the window short.
                creditsByYear.Add(new LearnerCreditsForYear { Year = yearStart.Year, TimeSpanLabel = timeSpanLabel, CreditsForYear = creditsThisYearOutputToClient });
                if (learnersWithCredits > numDesiredItems)
                    break; // once we've added credits for the desired number of students, we can stop.
                // Counts raw rows rather than totals, and only for windows that were finished.
                learnerCreditsAdded += creditsThisYear.Count;
                yearCount++;
                yearStart = yearStart.AddYears(-1);
                yearEnd = yearEnd.AddYears(-1);
            }

            // True if the loop broke early or some rows fell outside every window that was built.
            moreRecordsAvailable = learnerCreditsAdded < rawCredits.Count;
            return creditsByYear;
        }

        #endregion
    }
}
