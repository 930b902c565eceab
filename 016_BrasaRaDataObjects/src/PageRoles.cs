using System.Collections;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>The role map of the site's pages: page ("~/path", lower case) to the roles that may open it.</summary>
    public class PageRoles
    {
        public Hashtable getPageRoles()
        {
            var map = new Hashtable();
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                foreach (PageRole row in dc.PageRoles.ToList())
                {
                    string page = row.Page.ToLower();
                    var roles = (Hashtable)map[page];
                    if (roles == null)
                    {
                        roles = new Hashtable();
                        map[page] = roles;
                    }
                    roles[row.RoleName] = true;
                }
            }
            return map;
        }
    }
}
