/*
 * Reads external activity records. AdhocCompletion loads one row by id into its read-only
 * properties, and Completions.RetrieveAll narrows a query by owner, pending state and search text,
 * sorts it and returns one 20-row page as shared models. Each call opens and disposes its own data
 * context.
 */
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>One external (ad-hoc) activity, read by id.</summary>
    public class AdhocCompletion
    {
        public int ID { get; private set; }
        public int UserID { get; private set; }
        public int? UserIDCreatedBy { get; private set; }
        public bool Approved { get; private set; }
        /// <summary>
        /// Set only when a row was found; when the id matches nothing, Retrieve returns early and
        /// every property keeps its earlier value, so check this flag first.
        /// </summary>
        public bool Retrieved { get; private set; }

        public void Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                AdhocCompletionRow row = dc.AdhocCompletions.FirstOrDefault(a => a.ID == id);
                if (row == null)
                {
                    return;
                }
                ID = row.ID;
                UserID = row.UserID;
                UserIDCreatedBy = row.UserIDCreatedBy;
                Approved = row.Approved;
                Retrieved = true;
            }
        }
    }

    public static class Completions
    {
        /// <summary>
        /// The user's external activities (or, with approvals, also those of the people the user approves), searched by title
        /// or provider, sorted by date ("d") or title ("t"), 20 to a page.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<SharedModels.AdhocCompletion.Model> RetrieveAll(string agency, string searchText, string sort, string order, int page, bool onlyPending, bool allUsers, int userId, bool approvals)
        {
            const int pageSize = 20;
            using (DataContext dc = Database.DataContext())
            {
                IQueryable<AdhocCompletionRow> query = dc.AdhocCompletions;
                if (!allUsers)
                {
                    // With approvals, the user sees their own rows plus the rows of their direct
                    // reports that asked for approval; only users whose DirectManagerID equals
                    // userId count as reports.
                    if (approvals)
                    {
                        var reportIds = dc.DataImportUsers.Where(u => u.DirectManagerID == userId).Select(u => u.ID).ToList();
                        query = query.Where(a => a.UserID == userId || (reportIds.Contains(a.UserID) && a.ApprovalRequested));
                    }
                    else
                    {
                        query = query.Where(a => a.UserID == userId);
                    }
                }
                if (onlyPending)
                {
                    query = query.Where(a => a.ApprovalRequested && !a.Approved);
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    // Both sides are lowercased, so the match ignores case, and a hit in either
                    // the title or the provider keeps the row.
                    query = query.Where(a => a.Title.ToLower().Contains(text) || a.Provider.ToLower().Contains(text));
                }
                bool descending = order == "desc";
                // Any sort value other than "t" orders by DateAwarded, and any order other than
                // "desc" sorts ascending.
                query = sort == "t"
                    ? (descending ? query.OrderByDescending(a => a.Title) : query.OrderBy(a => a.Title))
                    : (descending ? query.OrderByDescending(a => a.DateAwarded) : query.OrderBy(a => a.DateAwarded));
                // The page number is 1-based and clamped: page 0 or -2 acts as page 1, and page 3
                // skips 40 rows and takes up to 20.
                var rows = query.Skip((System.Math.Max(page, 1) - 1) * pageSize).Take(pageSize).ToList();
                // The page is loaded before conversion, so ToModel and the user lookup run once
                // per row in memory while the context is still open; each row gets an empty agency
                // list.
                return rows.Select(r => SharedModels.AdhocCompletion.ToModel(dc, r, User.Get(r.UserID, true), new System.Collections.Generic.List<SharedModels.AdhocCompletion.Agency>())).ToList();
            }
        }
    }
}
