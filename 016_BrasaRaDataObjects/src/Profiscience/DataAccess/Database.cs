using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Npgsql;

namespace Profiscience.DataAccess
{
    /// <summary>
    /// Calls the LMS database's stored procedures by name, with the parameters given as SqlParameters:
    /// on PostgreSQL they are functions, called with named arguments ("@ID" becomes "ID =>").
    /// </summary>
    public class Database
    {
        /// <summary>The LMS database's connection string.</summary>
        public static string connectionString
        {
            get { return BrasaRa.DataObjects.Database.GetVelreVioConnectionString(); }
        }

        protected virtual string ConnectionString
        {
            get { return BrasaRa.DataObjects.Database.GetVelreVioConnectionString(); }
        }

        private NpgsqlCommand CreateCommand(NpgsqlConnection connection, string procedureName, SqlParameter[] parameters)
        {
            string name = procedureName.Replace("[dbo].", "").Replace("dbo.", "").Replace("[", "").Replace("]", "");
            parameters = parameters ?? new SqlParameter[0];
            string arguments = string.Join(", ", parameters.Select((p, i) => "\"" + p.ParameterName.TrimStart('@') + "\" => @p" + i));
            var command = new NpgsqlCommand("SELECT * FROM \"" + name + "\"(" + arguments + ")", connection);
            for (int i = 0; i < parameters.Length; i++)
            {
                command.Parameters.AddWithValue("p" + i, parameters[i].Value ?? DBNull.Value);
            }
            return command;
        }

        protected DataSet GetDataSet(string procedureName, params SqlParameter[] parameters)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = CreateCommand(connection, procedureName, parameters))
                using (var adapter = new NpgsqlDataAdapter(command))
                {
                    var dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    return dataSet;
                }
            }
        }

        /// <summary>The procedure's first value as an int, or defaultValue when it returns nothing.</summary>
        protected int GetInt32(int defaultValue, string procedureName, params SqlParameter[] parameters)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = CreateCommand(connection, procedureName, parameters))
                {
                    object value = command.ExecuteScalar();
                    return (value == null || value is DBNull) ? defaultValue : Convert.ToInt32(value);
                }
            }
        }

        /// <summary>
        /// Runs the procedure. Output parameters (the first, e.g. a new row's @ID) get the values of the function's
        /// result row; the result is the number of rows it returned (1 for a procedure that added one row).
        /// </summary>
        protected int ExecuteNonQuery(string procedureName, params SqlParameter[] parameters)
        {
            var inputs = (parameters ?? new SqlParameter[0]).Where(p => p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput).ToArray();
            var outputs = (parameters ?? new SqlParameter[0]).Where(p => p.Direction != ParameterDirection.Input).ToList();
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = CreateCommand(connection, procedureName, inputs))
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    int rows = 0;
                    while (reader.Read())
                    {
                        if (rows == 0)
                        {
                            for (int i = 0; i < outputs.Count && i < reader.FieldCount; i++)
                            {
                                outputs[i].Value = reader.GetValue(i);
                            }
                        }
                        rows++;
                    }
                    return rows;
                }
            }
        }

        /// <summary>Checks that the database has the schema version the code expects; subclasses that have none to check leave it empty.</summary>
        public virtual void TestDatabaseVersion()
        {
        }
    }
}
