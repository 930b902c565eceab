using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts.Sequences
{
    /// <summary>
    /// Looks after the sequences behind auto-incrementing columns while rows are written with explicit ids (the
    /// upgrade's row copy). DisableSequence marks a table as being loaded (on Oracle it also drops the
    /// sequence trigger); EnableSequence moves the sequence past the largest id written (PostgreSQL's serial
    /// sequence, Oracle's sequence and trigger) and ends the load. Only tables between the two calls, or
    /// tables without an auto-incrementing column, are safe to upsert with explicit ids.
    /// On DBMSs whose identity columns need no sequence (MySQL, SQL Server) there is nothing to do.
    /// </summary>
    public class SequenceManager
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SequenceManager));

        private readonly DataHelperFactory factory;
        private readonly bool deferred;
        private readonly HashSet<string> loadingTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public SequenceManager(DataHelperFactory factory, bool deferred)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            this.factory = factory;
            this.deferred = deferred;
        }

        public static bool DbmsHasNoSequences(Dbms dbms)
        {
            return dbms != Dbms.Oracle && dbms != Dbms.PostgreSql;
        }

        public bool IsTableSafeToUpsert(string tableName)
        {
            lock (loadingTables)
            {
                if (loadingTables.Contains(tableName))
                {
                    return true;
                }
            }
            return GetAutoIncrementColumn(tableName) == null;
        }

        public void DisableSequence(string tableName)
        {
            ColumnInfo column = GetAutoIncrementColumn(tableName);
            if (column == null)
            {
                return;
            }
            lock (loadingTables)
            {
                loadingTables.Add(tableName);
            }
            // During deferred (online) processing the engine keeps inserting rows, so Oracle's trigger stays
            // in place; it moves the sequence past explicit ids by itself.
            if (!deferred && factory.UnderlyingDbms == Dbms.Oracle)
            {
                new DdlExecutor(factory).SetColumnAutoIncrement(tableName, column, false);
            }
        }

        public void EnableSequence(string tableName)
        {
            ColumnInfo column = GetAutoIncrementColumn(tableName);
            if (column == null)
            {
                return;
            }
            Dbms dbms = factory.UnderlyingDbms;
            if (dbms == Dbms.Oracle)
            {
                if (!deferred)
                {
                    new DdlExecutor(factory).SetColumnAutoIncrement(tableName, column, true);
                }
            }
            else if (dbms == Dbms.PostgreSql)
            {
                ResyncPostgresqlSequence(tableName, column);
            }
            lock (loadingTables)
            {
                loadingTables.Remove(tableName);
            }
        }

        private void ResyncPostgresqlSequence(string tableName, ColumnInfo column)
        {
            string customName = factory.TableMapping != null && factory.TableMapping.IsCanonicalNameMapped(tableName)
                ? factory.TableMapping.GetCustomName(tableName)
                : tableName;
            string table = (factory.SchemaPrefix ?? "") + "\"" + customName.ToLowerInvariant() + "\"";
            string col = column.Name.ToLowerInvariant();

            var rawFactory = new DataHelperFactory(factory);
            rawFactory.SchemaPrefix = null;
            rawFactory.TableMapping = new TableMapping();

            var parameters = new ArrayList();
            parameters.Add(new SPParam("@table_name", table));
            parameters.Add(new SPParam("@column_name", col));
            string sql = "SELECT setval(pg_get_serial_sequence(@table_name, @column_name), COALESCE(MAX(\"" + col
                         + "\"), 0) + 1, false) FROM " + table;
            Logger.DebugFormat("Moving the sequence of {0}.{1} past its largest value", table, col);
            rawFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parameters);
        }

        private static ColumnInfo GetAutoIncrementColumn(string tableName)
        {
            SchemaInfo schema = SchemaInfo.Current;
            if (!schema.HasTable(tableName))
            {
                return null;
            }
            return schema.GetTable(tableName).AutoIncrementingColumn;
        }
    }
}
