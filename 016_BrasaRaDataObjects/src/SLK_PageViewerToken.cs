using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>The one-time sign-in tokens of the SharePoint page viewer (SharePoint/PageViewer.aspx?tk=...).</summary>
    public class SLK_PageViewerToken
    {
        /// <summary>How long a token may wait to be used.</summary>
        public static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Finds the token: on a match gives its user and page URL, and uses the token up (deletes it). An expired token
        /// is deleted and does not match.
        /// </summary>
        public bool Retrieve(string token, out int userid, out string url)
        {
            userid = -1;
            url = string.Empty;
            using (DataContext dc = Database.DataContext())
            {
                SLK_PageViewerTokenRow row = dc.SLK_PageViewerTokens.FirstOrDefault(t => t.Token == token);
                if (row == null)
                {
                    return false;
                }
                dc.SLK_PageViewerTokens.DeleteOnSubmit(row);
                dc.SubmitChanges();
                if (row.DateCreated.Add(Lifetime) < DateTime.UtcNow)
                {
                    return false;
                }
                userid = row.UserID;
                url = row.Url;
                return true;
            }
        }
    }
}
