/*
 * Finds the users below a manager in the reporting chain and returns them as a filtered, sorted
 * page of Learner rows. Reports walks the chain one level at a time over users loaded into memory.
 * RetrieveLearners narrows that list by location, audience and name, then pages it, while one
 * DataContext stays open.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class UserManagers
    {
        public class Learner
        {
            public int UserID;
            public string FullName;
            public int LocationID;
        }

        /// <summary>The people who report to the manager, directly or down the chain.</summary>
        internal static List<DataImportUser> Reports(DataContext dc, int managerId, bool directReportsOnly)
        {
            // Only enabled users who have a manager are loaded. The walk therefore stops at a
            // disabled user and never reaches the people under them.
            var all = dc.DataImportUsers.Where(u => !u.Disabled && u.DirectManagerID != null).ToList();
            var result = new List<DataImportUser>();
            // Seeding seen with the manager keeps the manager out of the result. seen.Add also
            // drops anyone already reached, so a loop in the chain still ends. Example: manager 5
            // over 7 and 8, with 7 over 9, gives level {5} -> 7, 8, then level {7, 8} -> 9, then
            // an empty level.
            var seen = new HashSet<int> { managerId };
            var level = new List<int> { managerId };
            while (level.Count > 0)
            {
                // ToList evaluates the filter once, so seen.Add runs once per candidate. The
                // result lists direct reports first, then each lower level.
                var next = all.Where(u => level.Contains(u.DirectManagerID.Value) && seen.Add(u.ID)).ToList();
                result.AddRange(next);
                if (directReportsOnly)
                {
                    break;
                }
                level = next.Select(u => u.ID).ToList();
            }
            return result;
        }

        /// <summary>
        /// A page of the manager's learners (direct reports only, or all down the chain), at a location (-1: any), in an
        /// audience (-1: any), whose name holds the search text; by name.
        /// </summary>
        public static List<Learner> RetrieveLearners(int managerId, bool includeDirectReportsOnly, string searchText, int locationID, int audienceID, int page, int pageSize)
        {
            using (DataContext dc = Database.DataContext())
            {
                IEnumerable<DataImportUser> reports = Reports(dc, managerId, includeDirectReportsOnly);
                // Any value of 0 or below means any location, and audienceID works the same way.
                if (locationID > 0)
                {
                    reports = reports.Where(u => u.LocationID == locationID);
                }
                if (audienceID > 0)
                {
                    var members = dc.UserAudiences.Where(ua => ua.AudienceID == audienceID).Select(ua => ua.UserID).ToList();
                    reports = reports.Where(u => members.Contains(u.ID));
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Matching ignores case and runs on "first last", so "ann sm" finds Ann Smith.
                    // The search text itself is not trimmed.
                    string text = searchText.ToLower();
                    reports = reports.Where(u => ((u.FirstName ?? "") + " " + (u.LastName ?? "")).ToLower().Contains(text));
                }
                // A page below 1 counts as 1, and page 3 with size 20 skips 40. ToList finishes
                // the in-memory query before the context is disposed.
                return reports.OrderBy(u => u.LastName).ThenBy(u => u.FirstName)
                    .Skip((System.Math.Max(page, 1) - 1) * pageSize).Take(pageSize)
                    .Select(u => new Learner { UserID = u.ID, FullName = ((u.FirstName ?? "") + " " + (u.LastName ?? "")).Trim(), LocationID = u.LocationID })
                    .ToList();
            }
        }
    }
}
