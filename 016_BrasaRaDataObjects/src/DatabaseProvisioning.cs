using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// Creates the LMS database on PostgreSQL (named in the connection string) when it does not exist, and its tables.
    /// </summary>
    public class DatabaseProvisioning
    {
        /// <param name="dropExisting">drop the database first and create it anew</param>
        /// <param name="skipTables">create only the database, leaving its tables to Migrations.Run</param>
        public void ProvisionDatabase(bool dropExisting, bool skipTables)
        {
            var builder = new NpgsqlConnectionStringBuilder(Database.GetVelreVioConnectionString());
            string databaseName = builder.Database;
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new Exception("The connection string names no database.");
            }

            var serverBuilder = new NpgsqlConnectionStringBuilder(builder.ConnectionString) { Database = "postgres", Pooling = false };
            using (var connection = new NpgsqlConnection(serverBuilder.ConnectionString))
            {
                connection.Open();
                if (dropExisting)
                {
                    NpgsqlConnection.ClearAllPools();
                    using (var drop = new NpgsqlCommand("DROP DATABASE IF EXISTS \"" + databaseName.Replace("\"", "\"\"") + "\"", connection))
                    {
                        drop.ExecuteNonQuery();
                    }
                }

                bool exists;
                using (var check = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", connection))
                {
                    check.Parameters.AddWithValue("name", databaseName);
                    exists = check.ExecuteScalar() != null;
                }
                if (!exists)
                {
                    using (var create = new NpgsqlCommand("CREATE DATABASE \"" + databaseName.Replace("\"", "\"\"") + "\" ENCODING 'UTF8'", connection))
                    {
                        create.ExecuteNonQuery();
                    }
                }
            }

            if (!skipTables)
            {
                Migrations.CreateMissingTables();
            }
        }

        /// <summary>Throws when the LMS database cannot be opened and read.</summary>
        public static void TestConnectionString()
        {
            new Users().TestConnectionString();
        }
    }
}
