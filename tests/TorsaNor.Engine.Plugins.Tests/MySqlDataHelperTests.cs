/*
 * Tests the engine's MySQL data helper against a real MariaDB or MySQL server. The constructor,
 * run by xUnit for each test, reads the server connection string from the environment and creates
 * a database with a unique name. It builds the helper from the engine name "mysql", points it at
 * that database, and creates a Learner table whose column name contains a space. Dispose drops the
 * database again. RunOnServer issues raw SQL through MySql.Data's own connection for the create
 * and drop statements. The tests cover identity return and paging, identifier quoting, an upsert
 * that fills an empty unique key, and argument checks on paging and parameter types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// The engine's MySQL data helper (part 004) against MariaDB. The server comes from the environment variable
    /// BRASARA_TEST_MYSQL (e.g. "Server=127.0.0.1;Port=3306;Uid=brasara;Pwd=brasara"); each run uses its own database.
    /// </summary>
    [Collection("Engine database")]
    public class MySqlDataHelperTests : IDisposable
    {
        private readonly string server;
        private readonly string database;
        private readonly DataHelper helper;

        public MySqlDataHelperTests()
        {
            // Parameter values are converted by the engine's settings (the persistence engine).
            EngineDatabase.Use();
            // A connection string without a database, such as
            // "Server=...;Port=...;Uid=...;Pwd=...".
            server = Environment.GetEnvironmentVariable("BRASARA_TEST_MYSQL");
            if (string.IsNullOrEmpty(server))
            {
                // Without a server, each test fails at construction with this message.
                throw new InvalidOperationException("Set BRASARA_TEST_MYSQL to a MariaDB/MySQL connection string.");
            }
            // Twelve lower-case hex digits after a fixed prefix, so the name needs no quoting in
            // CREATE and DROP.
            database = "h8_plugins_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            RunOnServer("CREATE DATABASE " + database);

            // The engine picks its data helper by the persistence engine name "mysql".
            helper = (DataHelper)Activator.CreateInstance(DataHelperTypes.GetDataHelperType("mysql"));
            // The helper's connection string is the server string with this run's database
            // appended.
            helper.SetConnectionString(server + ";Database=" + database);
            // The display name column is quoted by hand here. Insert quotes it through
            // QuoteColumn, so both must produce the same identifier.
            helper.ExecuteSQLNonQuery("CREATE TABLE Learner (learner_id INT AUTO_INCREMENT PRIMARY KEY, `display name` VARCHAR(100), score INT, updated DATETIME)", new ArrayList());
        }

        public void Dispose()
        {
            // IF EXISTS, so the drop does not fail if the database is already gone.
            RunOnServer("DROP DATABASE IF EXISTS " + database);
        }

        private void RunOnServer(string sql)
        {
            // Connects with the server string alone, since the database does not exist yet at
            // create time and is being removed at drop time.
            using (var connection = new MySqlConnection(server))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        private object Insert(string name, int score)
        {
            // Inserts one row and returns the learner_id that AUTO_INCREMENT assigned. Every row
            // gets the same fixed date.
            return helper.ExecuteSQLReturnIdentity("learner_id",
                "INSERT INTO Learner (" + helper.QuoteColumn("display name") + ", score, updated) VALUES (@name, @score, @updated)",
                new ArrayList
                {
                    new SPParam("name", name, SPParamType.NVARCHAR),
                    new SPParam("score", score, SPParamType.INT),
                    new SPParam("updated", new DateTime(2024, 5, 6, 7, 8, 9), SPParamType.DATETIME)
                });
        }

        [Fact]
        public void StoresAndReadsRowsWithParametersIdentityAndPaging()
        {
            Assert.Equal(Dbms.MySql, helper.UnderlyingDbms);

            // Five inserts with scores 10 to 50. On the new empty table their ids are 1 to 5.
            var ids = Enumerable.Range(1, 5).Select(i => Convert.ToInt64(Insert("Learner " + i, i * 10))).ToList();
            Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, ids);

            // Page 2 of 2 rows each: the third and fourth learners.
            DbRow[] page = helper.ExecuteSQLReturnDbRows(
                "SELECT " + helper.QuoteColumn("display name") + " AS name, score FROM Learner WHERE score >= @min ORDER BY learner_id",
                new ArrayList { new SPParam("min", 10, SPParamType.INT) }, 2, 2);

            // @min is 10, so all five rows match and only the page size and page number reduce
            // them to two. Page 2 of size 2 starts at the third row.
            Assert.Equal(2, page.Length);
            Assert.Equal("Learner 3", page[0].GetString("name"));
            Assert.Equal("Learner 4", page[1].GetString("name"));

            // The highest score is that of the fifth insert: 5 × 10 = 50.
            Assert.Equal(50, helper.ExecuteSQLReturnInt("SELECT MAX(score) FROM Learner", new ArrayList()));
        }

        [Fact]
        public void QuotedColumnNameCannotCloseItsQuotes()
        {
            // A backtick inside a name is doubled, so the name stays one identifier.
            string column = helper.QuoteColumn("odd`name");
            // The same quoted string is used in CREATE, INSERT and SELECT, so all three must name
            // the one column.
            helper.ExecuteSQLNonQuery("CREATE TABLE Odd (" + column + " INT)", new ArrayList());
            helper.ExecuteSQLNonQuery("INSERT INTO Odd (" + column + ") VALUES (@v)", new ArrayList { new SPParam("v", 7, SPParamType.INT) });

            // Reading back 7 shows that the column was created and addressed under that single
            // name.
            Assert.Equal(7, helper.ExecuteSQLReturnInt("SELECT " + column + " FROM Odd", new ArrayList()));
        }

        [Fact]
        public void UpsertFillsAnEmptyKeyOfTheRowItMeets()
        {
            // tenant_name is unique and nullable. Tenant 7 is inserted with no name, so the upsert
            // finds a row whose key is empty.
            helper.ExecuteSQLNonQuery("CREATE TABLE EngineTenant (engine_tenant_id BIGINT PRIMARY KEY, tenant_name VARCHAR(255) NULL UNIQUE, deactivated TINYINT NULL, update_by VARCHAR(255) NULL, update_dt DATETIME NULL)", new ArrayList());
            helper.ExecuteSQLNonQuery("INSERT INTO EngineTenant (engine_tenant_id) VALUES (7)", new ArrayList());

            // Keyed on the name, the row meets tenant 7 by its primary key: the empty name takes the given one.
            UpsertExecutor.Execute(helper, new UpsertOperation("EngineTenant",
                new List<SPParam> { new EngineSPParam("engine_tenant_id", 7), new EngineSPParam("tenant_name", "seventh") },
                new[] { "tenant_name" }));

            // A second row with id 7 would break the primary key, so reading "seventh" from row 7
            // shows that the upsert updated the existing row.
            Assert.Equal("seventh", helper.ExecuteSQLReturnString("SELECT tenant_name FROM EngineTenant WHERE engine_tenant_id = 7", new ArrayList()));
        }

        /// <summary>
        /// The cases are a negative page size, and a page size of zero with page 2.
        /// </summary>
        [Theory]
        [InlineData(-1, 1)]
        [InlineData(0, 2)]
        public void RefusesInvalidPaging(int pageSize, int pageNum)
        {
            Assert.Throws<ArgumentException>(() =>
                helper.ExecuteSQLReturnDbRows("SELECT score FROM Learner", new ArrayList(), pageSize, pageNum));
        }

        [Fact]
        public void RefusesParameterTypeWithoutMySqlType()
        {
            // MULTISTRING has no MySQL parameter type in the helper, so the statement is refused
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() =>
                helper.ExecuteSQLNonQuery("INSERT INTO Learner (score) VALUES (@v)", new ArrayList { new SPParam("v", 1, SPParamType.MULTISTRING) }));
        }
    }
}
