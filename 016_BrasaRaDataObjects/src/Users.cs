using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class Users
    {
        /// <summary>Opens the LMS database and reads from the users table; throws when the database cannot be reached.</summary>
        public void TestConnectionString()
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.DataImportUsers.Any();
            }
        }
    }
}
