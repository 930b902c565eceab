/*
 * Builds one credit's awards for the manager's learners over a single reporting year. It checks
 * access and finds the year's local start from the configured first day. It converts the year's
 * first and last second to UTC, then keeps the matching credit's award rows that fall inside that
 * window. Award dates are then localized, and the credit name and total come from the same data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;

namespace BrasaRa.Manager.Models
{
    /// <summary>
    /// One credit for the manager's people in one reporting year (year: the year the reporting year starts in, 0 for the
    /// current one): each learner's awards of it and their total.
    /// </summary>
    public class ManagerCreditModel
    {
        public class Award
        {
            public int LearnerID;
            public string LearnerName;
            public float CreditsAwarded;
            public DateTime DateAwardedUTC;
            public string DateAwardedLocalized;
        }

        public int CreditID;
        public string CreditName;
        public int Year;
        public float Total;
        public List<Award> Awards;

        public ManagerCreditModel(int id, int year, int depth, int location, string searchText)
        {
            User user = User.GetCurrentUser(true);
            // Only administrators and managers get past this check; anyone else gets a
            // SecurityException.
            if (!UserRole.userIsAdministrator() && !user.IsManager)
                throw new SecurityException("You do not have access to ManagerSite");
            SystemConfiguration config = new Framework().configuration;

            DateTime firstDay = config.FirstDayOfYear;
            DateTime now = TimeZoneUtils.ToLocalTime(user.ssTimeZone, DateTime.UtcNow);
            // A positive year is used as given. Otherwise the start is taken from the current
            // local year and moved back one year if it still lies ahead. For example, if the
            // reporting year starts in month 7 and it is now month 3 of year Y, the start moves
            // from Y to Y-1.
            DateTime yearStart = year > 0 ? new DateTime(year, firstDay.Month, firstDay.Day) : new DateTime(now.Year, firstDay.Month, firstDay.Day);
            if (year <= 0 && yearStart > now)
            {
                yearStart = yearStart.AddYears(-1);
            }
            DateTime fromUtc = TimeZoneUtils.ToUniversalTime(user.ssTimeZone, yearStart);
            // The window ends one second before the next year's start, so both of its ends are
            // inclusive.
            DateTime toUtc = TimeZoneUtils.ToUniversalTime(user.ssTimeZone, yearStart.AddYears(1).AddSeconds(-1));

            // Depth -3 sets the direct-reports flag; a positive depth is passed on as it is, and
            // any other depth is passed as -1.
            DataView credits = new RegulatoryAgencyCredits().GetFilteredCreditsForManager(user.ID, depth == -3, location, depth > 0 ? depth : -1, searchText);
            // The rows are filtered by credit id and by the UTC window in memory, after loading,
            // and sorted by learner name and then by date.
            Awards = credits.Cast<DataRowView>()
                .Where(row => row["CreditID"].ToInt() == id)
                .Select(row => new Award
                {
                    LearnerID = row["LearnerID"].ToInt(),
                    LearnerName = row["LearnerName"].ToString(),
                    CreditsAwarded = row["CreditsAwarded"].ToFloat(),
                    DateAwardedUTC = row["DateAwarded"].ToDateTime(config.MinDate)
                })
                .Where(a => a.DateAwardedUTC >= fromUtc && a.DateAwardedUTC <= toUtc)
                .OrderBy(a => a.LearnerName).ThenBy(a => a.DateAwardedUTC)
                .ToList();
            foreach (Award award in Awards)
            {
                award.DateAwardedLocalized = DataUtils.GetShortMonthDateString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, award.DateAwardedUTC));
            }
            CreditID = id;
            // CreditName is null when no row carries this credit id; Total is then 0 and Awards is
            // empty.
            CreditName = credits.Cast<DataRowView>().Where(row => row["CreditID"].ToInt() == id).Select(row => row["CreditName"].ToString()).FirstOrDefault();
            Year = yearStart.Year;
            Total = Awards.Sum(a => a.CreditsAwarded);
        }
    }
}
