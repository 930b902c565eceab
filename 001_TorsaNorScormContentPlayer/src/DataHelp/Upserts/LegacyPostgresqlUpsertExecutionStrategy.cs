using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// Ideally don't use this implementation - let the default be <see cref="PostgresqlUpsertExecutionStrategy"/>.
    /// 
    /// To use the legacy behavior, set <see cref="ISystemSettings.UseNativePostgreSqlUpserts"/> to <code>false</code>.
    /// </summary>
    public class LegacyPostgresqlUpsertExecutionStrategy : IUpsertExecutionStrategy
    {

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LegacyPostgresqlUpsertExecutionStrategy));

        /// <summary>
        /// Runs one row at a time: take an advisory lock on the key values, try an UPDATE, and
        /// INSERT if no row matched.
        /// </summary>
        public void PerformUpserts(IDataHelper dataHelper, IList<UpsertOperation> upserts)
        {
            // 1) LOCK: get a lock based on the key parameters
            // 2) UPDATE: try to update
            //      If 0 records, you need to insert
            //      If > 1, do something bad? (it would indicate unknown lack of safety)
            // 3) INSERT (as needed)

            if (upserts.Count > 1)
            {
                // Only a single-row batch is supported. The batchers must use a row limit of 1 for
                // this strategy.
                throw new NotImplementedException("Cannot execute multi-statement upsert batches on PostgreSQL");
            }

            var upsert = upserts[0];

            try
            {
                ToggleLock(dataHelper, upsert, true);

                var numUpdated = TryUpdate(dataHelper, upsert);

                // The boolean is true when exactly one row was updated.
                if (!numUpdated)
                {
                    Insert(dataHelper, upsert);
                }
            }
            finally
            {
                // The lock is released even if the update or insert throws. Unlocking a lock that
                // was never taken is also reached if locking itself failed.
                ToggleLock(dataHelper, upsert, false);
            }
        }

        private void ToggleLock(IDataHelper dh, UpsertOperation upsert, bool locked)
        {
            var keyParameters = upsert.KeyParameters;

            var sqlParameters = new ArrayList();

            // using two independent numbers for locking with key/table - allows for a lot
            //  less chance for collision across tables
            sqlParameters.Add(new SPParam("@lock_key_hash", Hash(keyParameters), SPParamType.INT));
            // The table hash and the key hash are passed as two lock ids. Two tables with the same
            // key values then usually get different locks.
            sqlParameters.Add(new SPParam("@lock_table_hash", Hash(new object[] { upsert.Table }), SPParamType.INT));

            // Lock and unlock must compute the same two hashes from the same values, or the unlock
            // misses the lock.
            var lockFuncName = locked ? "pg_advisory_lock" : "pg_advisory_unlock";
            var sql = $"SELECT ({lockFuncName}(@lock_table_hash,@lock_key_hash))";
            Logger.DebugFormat("(upsert) {0} / {1}", sql, new ToStringWrapper(sqlParameters));
            dh.ExecuteSQLNonQuery(sql, sqlParameters);
        }

        private bool TryUpdate(IDataHelper dh, UpsertOperation upsert)
        {
            var keyParameters = upsert.KeyParameters;
            var updateParameters = upsert.UpdateParameters;

            var sqlParameters = new ArrayList();
            var setStatement = new StringBuilder();

            //  Executed with XX replaced via format currently
            //  Having it in this format gives us an easier time figuring out retval
            const string TEMPLATE = "UPDATE {0}\nSET {1}\nWHERE {2}\nRETURNING 1";

            //  SET SETPARAM_1 = @SETPARAM_1, SETPARAM_2 = @SETPARAM_2...
            var first = true;
            foreach (var param in updateParameters)
            {
                // The update parameters come before the key parameters in the list, in the same
                // order the SQL uses them.
                setStatement.Append((first ? "" : " , ") + dh.QuoteColumn(param.ParamBaseName) + " = " + param.ParamPrefixedName);
                sqlParameters.Add(param);
                first = false;
            }

            // Create the "Where" block which is just a list of key paramseters = values
            var whereStatement = new StringBuilder();
            first = true;

            foreach (var param in keyParameters)
            {
                whereStatement.Append((first ? "" : " AND ") + dh.QuoteColumn(param.ParamBaseName) + " = " + param.ParamPrefixedName);
                sqlParameters.Add(param);
                first = false;
            }

            var sql = string.Format(TEMPLATE, upsert.Table, setStatement, whereStatement);
            Logger.DebugFormat("(upsert) {0} / {1}", sql, new ToStringWrapper(sqlParameters));

            // RETURNING 1 gives one row per updated record, so the row count shows how many
            // matched.
            var rowsAffected = dh.ExecuteSQLReturnDbRows(sql, sqlParameters);
            // More than one row means the keys are not unique. The updates have already run inside
            // the caller's transaction when this throws.
            if (rowsAffected.Length > 1)
            {
                throw new ArgumentException(
                    string.Format("Upsert attempted with non-unique keys, table: {0} keys: {1}", upsert.Table,
                                  new NoRedactionToStringWrapper(keyParameters)));
            }

            return rowsAffected.Length == 1;
        }

        private void Insert(IDataHelper dh, UpsertOperation upsert)
        {
            const string TEMPLATE = "INSERT INTO {0}\n({1})\nVALUES ({2})";

            // This relies on Parameters also being a non-generic ICollection, or the cast throws.
            var sqlParameters = new ArrayList((ICollection)upsert.Parameters);

            var columnList = new StringBuilder();
            var parameterList = new StringBuilder();

            var first = true;
            foreach (SPParam param in sqlParameters)
            {
                columnList.Append((first ? "" : " , ") + dh.QuoteColumn(param.ParamBaseName));
                parameterList.Append((first ? "" : " , ") + param.ParamPrefixedName);
                first = false;
            }

            string sql = string.Format(TEMPLATE, upsert.Table, columnList, parameterList);
            Logger.DebugFormat("(upsert) {0} / {1}", sql, new ToStringWrapper(sqlParameters));
            dh.ExecuteSQLNonQuery(sql, sqlParameters);
        }

        /////////////////////////////////////////////////////////
        private static int Hash(IList<SPParam> parameters)
        {
            // SortedDictionary to make sure the ordering is consistent - need this for a consistent hash value
            var map = new SortedDictionary<string, SPParam>();
            // Names are lowercased and sorted, so the hash does not depend on case or parameter
            // order. Two names equal except for case make Add throw.
            foreach (var parameter in parameters)
            {
                map.Add(parameter.ParamBaseName.ToLowerInvariant(), parameter);
            }

            var paramValues = new object[map.Count];
            var i = 0;
            foreach (var parameter in map.Values)
            {
                paramValues[i++] = parameter.ParamValue;
            }

            return Hash(paramValues);
        }

        private static int Hash(object[] args)
        {
            var crc = new Crc32();
            foreach (var arg in args)
            {
                // Nulls are skipped, so (null, 5) and (5) hash the same. Colliding hashes only
                // make locks shared more often than needed.
                if (arg == null)
                {
                    continue;
                }

                if (arg is byte[])
                {
                    crc.Update((byte[])arg);
                    continue;
                }

                if (arg is long)
                {
                    // A long and an int of the same value give different bytes, so they hash
                    // differently.
                    crc.Update(BitConverter.GetBytes((long)arg));
                    continue;
                }

                if (arg is Int32)
                {
                    crc.Update(BitConverter.GetBytes((int)arg));
                    continue;
                }

                if (arg is DateTime)
                {
                    // the _worst_ alternative to this would be to call ToString() on it
                    //  we need to pass all the bytes that will really matter for our
                    //  Equals comparison as part of the Hash or we may get false
                    //  positives
                    crc.Update(BitConverter.GetBytes(DateUtil.GetMillisecondsSinceEpoch((DateTime)arg)));
                    continue;
                }

                if (arg is string)
                {
                    crc.Update(System.Text.Encoding.UTF8.GetBytes((string)arg));
                    continue;
                }

                throw new ArgumentException(string.Format("Unhandled type {0} ({1})", arg.GetType(), new ToStringWrapper(arg)));
            }

            // The unsigned CRC is cast to int, so it can be negative, which is a valid advisory
            // lock id.
            return (int)crc.Value;
        }
    }
}
