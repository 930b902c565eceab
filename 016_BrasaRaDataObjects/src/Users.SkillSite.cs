/*
 * Builds the SkillSite export as a DataSet with one Users table holding every enabled user, sorted
 * by last name and then first name, with one column per listed property.
 */
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class Users
    {
        /// <summary>The enabled users for the SkillSite export (one table "Users"): ID, FirstName, LastName, EMail, NetworkAlias, JobTitle, Location, DirectManagerID.</summary>
        public DataSet GetUsersForSkillSiteExport()
        {
            using (DataContext dc = Database.DataContext())
            {
                // The rows are only read, so tracking is turned off and the context keeps no
                // copies for change detection.
                dc.ObjectTrackingEnabled = false;
                // ToList reads every row while the context is still open, before the table is
                // built from the list.
                var users = dc.DataImportUsers.Where(u => !u.Disabled).OrderBy(u => u.LastName).ThenBy(u => u.FirstName).ToList();
                var ds = new DataSet("SkillSiteExport");
                ds.Tables.Add(DataTables.Make("Users", users,
                    DataTables.Col<DataImportUser>("ID", u => u.ID), DataTables.Col<DataImportUser>("FirstName", u => u.FirstName),
                    DataTables.Col<DataImportUser>("LastName", u => u.LastName), DataTables.Col<DataImportUser>("EMail", u => u.EMail),
                    DataTables.Col<DataImportUser>("NetworkAlias", u => u.NetworkAlias), DataTables.Col<DataImportUser>("JobTitle", u => u.JobTitle),
                    DataTables.Col<DataImportUser>("Location", u => u.Location), DataTables.Col<DataImportUser>("DirectManagerID", u => u.DirectManagerID)));
                return ds;
            }
        }
    }
}
