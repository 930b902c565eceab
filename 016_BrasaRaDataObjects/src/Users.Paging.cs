using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class Users
    {
        /// <summary>
        /// One page of people for the person pickers: rows startingRowNumber..endingRowNumber (from 1) of the users whose
        /// last name, first name or e-mail contains searchText, by last then first name; table 0 has ID, LastName,
        /// FirstName, eMail. excludeEmployeesForUserID (when > 0) leaves out that user and the users who report to them.
        /// </summary>
        public DataSet GetPage(int startingRowNumber, int endingRowNumber, string searchText, bool includeDisabled, bool includeEnabled, int excludeEmployeesForUserID)
        {
            var table = new DataTable("Users");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("LastName", typeof(string));
            table.Columns.Add("FirstName", typeof(string));
            table.Columns.Add("eMail", typeof(string));

            using (DataContext dc = Database.DataContext())
            {
                IQueryable<DataImportUser> users = dc.DataImportUsers;
                if (!includeDisabled)
                {
                    users = users.Where(u => !u.Disabled);
                }
                if (!includeEnabled)
                {
                    users = users.Where(u => u.Disabled);
                }
                if (excludeEmployeesForUserID > 0)
                {
                    users = users.Where(u => u.ID != excludeEmployeesForUserID && (u.DirectManagerID == null || u.DirectManagerID != excludeEmployeesForUserID));
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.Trim().ToLower();
                    users = users.Where(u => u.LastName.ToLower().Contains(text) || u.FirstName.ToLower().Contains(text) || u.EMail.ToLower().Contains(text));
                }

                int skip = System.Math.Max(startingRowNumber, 1) - 1;
                int take = System.Math.Max(endingRowNumber - skip, 0);
                foreach (var user in users.OrderBy(u => u.LastName).ThenBy(u => u.FirstName).ThenBy(u => u.ID).Skip(skip).Take(take)
                    .Select(u => new { u.ID, u.LastName, u.FirstName, u.EMail }).ToList())
                {
                    table.Rows.Add(user.ID, user.LastName, user.FirstName, user.EMail);
                }
            }

            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }
    }
}
