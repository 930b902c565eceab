/*
 * Checks which users Users.GetPage returns for the person pickers, and in what order, against a
 * PostgreSQL server named by the BRASARA_TEST_PG environment variable. UseDatabase points the
 * static Database connection string at the brasara_site_tests database, provisions it and runs the
 * migrations. The test then inserts four users and asserts on several pages of results.
 */
using System;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using Npgsql;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>The person pickers (PersonComboBoxUC, MultiPersonComboBoxUC) list the users that Users.GetPage finds.</summary>
    public class PeopleChooserTests
    {
        /// <summary>
        /// Must run before any DataContext is opened, because Database.ConnectionString is one
        /// static setting shared with other tests.
        /// </summary>
        private static void UseDatabase()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("Set BRASARA_TEST_PG to a PostgreSQL connection string, e.g. Host=127.0.0.1;Username=postgres;Password=postgres");
            }
            // Keeps the server, user and password from the variable but always switches to the
            // brasara_site_tests database.
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "brasara_site_tests" }.ConnectionString;
            new DatabaseProvisioning().ProvisionDatabase(true, false);
            Migrations.Run();
        }

        [Fact]
        public void PickerFindsUsersByTypedTextLeavesOutDisabledAndTheManagersOwnReportsAndPages()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                // Fixed IDs let the assertions name the users. Ola (2) reports to Mara (1), and
                // Per (4) is disabled, so the manager and disabled filters each have a user to
                // leave out.
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test" });
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 2, FirstName = "Ola", LastName = "Berg", EMail = "ola@example.test", DirectManagerID = 1 });
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 3, FirstName = "Kari", LastName = "Bergum", EMail = "kari@example.test" });
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 4, FirstName = "Per", LastName = "Berget", EMail = "per@example.test", Disabled = true });
                dc.SubmitChanges();
            }

            // Reads the ID column of the first table in row order, so every assertion checks the
            // order as well as the set of users.
            Func<DataSet, int[]> ids = d => d.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["ID"]).ToArray();

            // "berg" matches Berg, Bergum (and the disabled Berget only when disabled users are asked for), by last name.
            Assert.Equal(new[] { 2, 3 }, ids(new Users().GetPage(1, 50, "berg", false, true, -1)));
            // Upper-case text still matches, and the rows stay sorted by last name: Berg (2),
            // Berget (4), Bergum (3).
            Assert.Equal(new[] { 2, 4, 3 }, ids(new Users().GetPage(1, 50, "BERG", true, true, -1)));
            // As the manager picker for Mara: neither Mara nor Ola, who reports to her.
            Assert.Equal(new[] { 3 }, ids(new Users().GetPage(1, 50, "", false, true, 1)));
            // Rows 2..2 of all enabled users (Berg, Bergum, Lind).
            Assert.Equal(new[] { 3 }, ids(new Users().GetPage(2, 2, null, false, true, -1)));
            // A page of one row still yields these four columns, in this order.
            Assert.Equal(new[] { "ID", "LastName", "FirstName", "eMail" }, new Users().GetPage(1, 1, "", false, true, -1).Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
        }
    }
}
