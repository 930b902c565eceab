using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.DataObjects.Entities;
using Npgsql;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The admin data-import wizard (AdminDataImport.aspx) and its error window (AdminDataImportErrorWindow.aspx): a user
    /// file is staged, validated, imported and rolled back through the import classes the wizard uses.
    /// </summary>
    public class DataImportTests
    {
        internal static void UseDatabase()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("Set BRASARA_TEST_PG to a PostgreSQL connection string, e.g. Host=127.0.0.1;Username=postgres;Password=postgres");
            }
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "brasara_site_h10a_tests" }.ConnectionString;
            new DatabaseProvisioning().ProvisionDatabase(true, false);
            Migrations.Run();
        }

        private static int AddUser(string first, string last, string email)
        {
            using (var dc = Database.DataContext())
            {
                var user = new DataImportUser { FirstName = first, LastName = last, EMail = email, NetworkAlias = email };
                dc.DataImportUsers.InsertOnSubmit(user);
                dc.SubmitChanges();
                return user.ID;
            }
        }

        private static Stream Csv(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void AdminImportsUsersFromAFileTheBadRowsShowInTheErrorWindowAndTheImportRollsBack()
        {
            UseDatabase();
            int admin = AddUser("Ada", "Admin", "admin@example.test");

            var import = new UserImport(admin);
            import.LoadData(Csv("EMail,FirstName,LastName,JobTitle,DateHired,ManagerEMail\r\n"
                + "mara@example.test,Mara,Lind,Partner,2020-03-01,admin@example.test\r\n"
                + "not-an-email,Kari,Bergum,Clerk,2021-05-05,\r\n"
                + "per@example.test,Per,Berget,Clerk,someday,\r\n"));
            Assert.Equal(string.Empty, import.ValidateRequiredColumnNames());
            import.ValidateData();

            Assert.True(import.HasErrors);
            Assert.Single(import.GetInsertRows());
            // what the error window lists: line, column and message of each bad cell
            var errors = DataImportBase.GetErrors(import.StagingData);
            Assert.Equal(new[] { "3 EMail Not a valid e-mail address.", "4 DateHired Not a valid date." },
                errors.Select(e => e.RowNumber + " " + e.ColumnName + " " + e.Message).ToArray());

            import.ImportData();
            Assert.Equal("1 rows added, 0 rows updated, 2 rows not imported.", import.GetImportCountHtml());
            User mara = new User(new User.UserArguments { Email = "mara@example.test" });
            Assert.True(mara.Retrieved);
            Assert.Equal("Partner", mara.JobTitle);
            Assert.Equal(admin, mara.DirectManagerID);

            var record = new DataImport();
            int importId = (int)record.RetrieveAll().Tables[0].Rows[0]["ID"];
            Assert.True(record.Retrieve(importId));
            Assert.True(record.CanRollback);
            new UserImport(admin).Rollback(record);
            Assert.False(new User(new User.UserArguments { Email = "mara@example.test" }).Retrieved);
            Assert.True(record.WasRolledBack);
        }

        [Fact]
        public void RowsMatchExistingUsersByEmailInAnyCaseRepeatsAreRejectedAndMissingRequiredColumnsStopTheFile()
        {
            UseDatabase();
            int admin = AddUser("Ada", "Admin", "admin@example.test");
            int ola = AddUser("Ola", "Berg", "ola@example.test");

            var missing = new UserImport(admin);
            missing.LoadData(Csv("EMail,JobTitle\r\nola@example.test,Counsel\r\n"));
            Assert.Equal("The file lacks the required column(s): FirstName, LastName.", missing.ValidateRequiredColumnNames());

            var import = new UserImport(admin);
            import.LoadData(Csv("EMail,FirstName,LastName,JobTitle\r\nOLA@example.test,Ola,Berg,Counsel\r\nnew@example.test,Ny,Bruker,Clerk\r\nNEW@example.test,Ny,Igjen,Clerk\r\n"));
            import.ValidateData();
            Assert.Equal(ola.ToString(), import.GetUpdateRows().Single()["ID"]);
            Assert.Equal("new@example.test", import.GetInsertRows().Single()["EMail"]);
            Assert.Equal("Repeats row 3.", import.GetErrorRows().Single().GetColumnError("EMail"));

            // the wizard's column choice: an unticked column is left as it is on update
            import.ExpectedColumns["JobTitle"].IncludeInUpdate = false;
            import.ImportData();
            Assert.Null(User.Get(ola, true).JobTitle);
            Assert.Equal("1 rows added, 1 rows updated, 1 rows not imported.", import.GetImportCountHtml());
        }

        [Fact]
        public void ImportFilesReadQuotedFieldsSkipBlankLinesAndRefuseRowsLongerThanTheHeaders()
        {
            DataTable table = CsvReader.Read(Csv("EMail,LastName\r\n\"a@example.test\",\"O\"\"Neil, Jr.\r\nline two\"\r\n\r\nb@example.test,Berg\n"));
            Assert.Equal(new[] { CsvReader.RowNumberColumnName, "EMail", "LastName" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal("O\"Neil, Jr.\r\nline two", table.Rows[0]["LastName"]);
            // rows are numbered as a spreadsheet shows them: a quoted line break stays in its row, a blank row counts
            Assert.Equal(new object[] { 2, 4 }, table.Rows.Cast<DataRow>().Select(r => r[CsvReader.RowNumberColumnName]).ToArray());
            Assert.Throws<InvalidDataException>(() => CsvReader.Read(Csv("EMail\r\na@example.test,extra\r\n")));
        }
    }
}
