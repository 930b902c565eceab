// Stand-in for the package Oracle.ManagedDataAccess (no registry here serves it for .NET Framework 4.8).
// Only the members the engine calls. There is no Oracle client behind it: opening a connection fails with
// a clear message, so the engine's Oracle data helper compiles but cannot be tried on this machine.
using System;
using System.Collections;
using System.Data;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// Nothing here reaches a database. The enum members take the values 0 onward in the order
    /// shown, unlike the provider's own numbers.
    /// </summary>
    public enum OracleDbType
    {
        Blob,
        Char,
        Clob,
        Date,
        Decimal,
        NClob,
        NVarchar2,
        Raw,
        Varchar2
    }

    public sealed class OracleConnection : IDbConnection
    {
        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }
        /// <summary>
        /// Fixed at 15 here, whatever Connection Timeout the connection string gives; the provider
        /// reads it from the connection string.
        /// </summary>
        public int ConnectionTimeout { get { return 15; } }
        public string Database { get { return null; } }
        public ConnectionState State { get; private set; }

        /// <summary>
        /// Always throws and leaves State at Closed, where the provider opens a session.
        /// </summary>
        public void Open()
        {
            throw new InvalidOperationException(
                "Oracle.ManagedDataAccess stand-in: no Oracle client is available in this build, so no Oracle database can be opened.");
        }

        public void Close()
        {
            State = ConnectionState.Closed;
        }

        public IDbTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Throws even after Open, since no connection can be open here.
        /// </summary>
        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            throw new InvalidOperationException("The connection is not open.");
        }

        public void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public IDbCommand CreateCommand()
        {
            return new OracleCommand { Connection = this };
        }

        public void Dispose()
        {
            Close();
        }
    }

    public sealed class OracleCommand : IDbCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public bool BindByName { get; set; }
        public int InitialLONGFetchSize { get; set; }
        public int InitialLOBFetchSize { get; set; }

        public string CommandText { get; set; }
        public int CommandTimeout { get; set; }
        public CommandType CommandType { get; set; }
        public IDbConnection Connection { get; set; }
        public IDbTransaction Transaction { get; set; }
        public UpdateRowSource UpdatedRowSource { get; set; }

        public OracleParameterCollection Parameters
        {
            get { return parameters; }
        }

        IDataParameterCollection IDbCommand.Parameters
        {
            get { return parameters; }
        }

        public IDbDataParameter CreateParameter()
        {
            return new OracleParameter();
        }

        public void Cancel()
        {
        }

        public void Prepare()
        {
        }

        /// <summary>
        /// This and the other three execute methods always throw here, unlike the provider, which
        /// runs the command.
        /// </summary>
        public int ExecuteNonQuery()
        {
            throw NotOpen();
        }

        public IDataReader ExecuteReader()
        {
            throw NotOpen();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            throw NotOpen();
        }

        public object ExecuteScalar()
        {
            throw NotOpen();
        }

        private static Exception NotOpen()
        {
            return new InvalidOperationException(
                "Oracle.ManagedDataAccess stand-in: no Oracle client is available in this build, so no command can run.");
        }

        public void Dispose()
        {
        }
    }

    public sealed class OracleParameter : IDbDataParameter
    {
        public OracleParameter()
        {
            Direction = ParameterDirection.Input;
        }

        public OracleParameter(string parameterName, OracleDbType oracleDbType) : this()
        {
            ParameterName = parameterName;
            OracleDbType = oracleDbType;
        }

        public OracleDbType OracleDbType { get; set; }
        public DbType DbType { get; set; }
        public ParameterDirection Direction { get; set; }
        public bool IsNullable { get { return true; } }
        public string ParameterName { get; set; }
        public string SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; }
        public object Value { get; set; }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
        public int Size { get; set; }
    }

    public sealed class OracleParameterCollection : CollectionBase, IDataParameterCollection
    {
        public OracleParameter this[string parameterName]
        {
            get { return (OracleParameter)List[IndexOf(parameterName)]; }
            set { List[IndexOf(parameterName)] = value; }
        }

        object IDataParameterCollection.this[string parameterName]
        {
            get { return this[parameterName]; }
            set { this[parameterName] = (OracleParameter)value; }
        }

        public int Add(OracleParameter parameter)
        {
            return List.Add(parameter);
        }

        public bool Contains(string parameterName)
        {
            return IndexOf(parameterName) >= 0;
        }

        public int IndexOf(string parameterName)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (string.Equals(((OracleParameter)List[i]).ParameterName, parameterName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public void RemoveAt(string parameterName)
        {
            RemoveAt(IndexOf(parameterName));
        }
    }
}
