/*
 * A key-value object store kept in a database table, where each row holds a value as bytes, a type
 * tag marking it as string or raw bytes, an optional UTC expiry, and audit columns. Rows are found
 * by the SHA-1 hash of the key, and every query adds an equality filter on the scope parameters
 * given at construction, so stores sharing one table see only their own rows. Writes go through
 * UpsertOperation, either one at a time or collected into a batch by setMulti. Reads skip rows
 * whose expiry has passed, while delete and deleteMulti also purge expired rows in the same
 * transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    public class SqlObjectStore : IExpirableObjectStore, IMultiCapableObjectStore
    {
        /// <summary>
        /// Audit value written to update_by when a caller's overload supplies none.
        /// </summary>
        private const string UpdateBy = "SqlObjectStore";
        /// <summary>
        /// Type tags stored in object_type; GetObjectFromRow decodes the value back to a string
        /// only for the string tag.
        /// </summary>
        private const string StringObjectType = "string";
        private const string BytesObjectType = "bytes";

        /// <summary>
        /// Column filters that define this store's scope; an empty list means queries touch the
        /// whole table.
        /// </summary>
        private IList<SPParam> _scopeParams;
        private readonly DataHelperFactory _dataHelperFactory;
        private readonly string _tableName;

        /// <summary>
        /// With no scope parameters, every query and delete acts on all rows of the table.
        /// </summary>
        public SqlObjectStore(DataHelperFactory dataHelperFactory, string tableName) : this(dataHelperFactory, tableName, new List<SPParam>())
        {
        }

        public SqlObjectStore(DataHelperFactory dataHelperFactory, string tableName, IList<SPParam> scopeParams)
        {
            _scopeParams = scopeParams;
            _dataHelperFactory = dataHelperFactory;
            _tableName = tableName;
        }

        /// <summary>
        /// Appends each scope parameter to parameters and returns SQL that filters on them,
        /// starting with WHERE when nothing has been filtered yet and AND otherwise. For two scope
        /// parameters a and b with addingFirstParams false, the result is " AND " + "a = " + a's
        /// prefixed name + " AND b = " + b's prefixed name. No scope gives "", so the caller's
        /// query is left unchanged.
        /// </summary>
        private String AddScopeParameters(ArrayList parameters, bool addingFirstParams)
        {
            if (_scopeParams.Count == 0)
            {
                return "";
            }

            var firstParameterAdded = true;
            StringBuilder sb = new StringBuilder(addingFirstParams ? "WHERE " : " AND ");
            foreach (SPParam spParam in _scopeParams)
            {
                parameters.Add(spParam);
                if (!firstParameterAdded)
                {
                    sb.Append(" AND ");
                }
                
                sb.Append(spParam.ParamBaseName + " = " + spParam.ParamPrefixedName);
                firstParameterAdded = false;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Wraps AddScopeParameters for callers that hold a generic list, copying the collected
        /// parameters across in the same order.
        /// </summary>
        private string AddScopeIListParameters(IList<SPParam> parameters, bool addingFirstParams)
        {
            ArrayList arrayListParameters = new ArrayList();
            String query = AddScopeParameters(arrayListParameters, addingFirstParams);

            foreach(SPParam param in arrayListParameters)
            {
                parameters.Add(param);
            }

            return query;
        }

        public void set(String key, int expireSeconds, Object val)
        {
            set(key, expireSeconds, val, UpdateBy);
        }

        /// <summary>
        /// Every lookup, delete and move matches on this hash rather than on the key text, so a key
        /// must hash the same way in all paths.
        /// </summary>
        private static byte[] GetKeyHash(String key)
        {
            return EncryptUtils.GetSha1Hash(key);
        }

        public void set(String key, int expireSeconds, Object val, String updateBy)
        {
            Set(key, expireSeconds, val, updateBy, null);
        }

        /// <summary>
        /// Shared by the single and batched writes: with batch null the upsert runs at once,
        /// otherwise it is only queued for the caller to run. int.MinValue for expireSeconds means
        /// the row never expires.
        /// </summary>
        private void Set(String key, int expireSeconds, Object val, String updateBy, IList<UpsertOperation> batch)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException(@"key must be non-null, non-empty", @"key");
            }

            if (string.IsNullOrEmpty(updateBy))
            {
                throw new ArgumentException(@"updateBy must be non-null, non-empty");
            }

            if (val == null)
            {
                throw new ArgumentNullException(@"val", @"cannot store null in ObjectStore");
            }

            // Strings are stored as UTF-8 bytes and tagged so get can turn them back into strings;
            // byte arrays are stored as given, and any other type is rejected.
            String rowType = null;
            if (val is String)
            {
                rowType = StringObjectType;
                val = Encoding.UTF8.GetBytes((String)val);
            }
            else if (val is byte[])
            {
                rowType = BytesObjectType;
            }
            if (!(val is byte[]))
            {
                throw new ArgumentException(@"Cannot store type " + val.GetType() +
                                            @", please serialize to byte[] or string first");
            }

            // Example: expireSeconds 300 gives an expiry five minutes after the current UTC time,
            // and reads compare against UTC as well. Zero or a negative count returns before
            // anything is written.
            DateTime expiry = DataHelpConstants.NullDateTime;
            if (expireSeconds != int.MinValue)
            {
                if (expireSeconds <= 0)
                    return; // Just expire now

                expiry = DateTime.UtcNow;
                expiry = expiry.AddSeconds(expireSeconds);
            }

            IList<SPParam> parameters = new List<SPParam>();
            // Only the added parameters are used here, not the returned SQL, so the scope values
            // become columns of the upserted row.
            AddScopeIListParameters(parameters, false);
            parameters.Add(new EngineSPParam("@object_type", rowType));
            parameters.Add(new EngineSPParam("@object_value", val));
            parameters.Add(new EngineSPParam("@expiry", expiry));
            parameters.Add(new EngineSPParam("@update_dt", DateTime.Now));
            parameters.Add(new EngineSPParam("@update_by", updateBy));
            // The plain key is stored next to its hash so that getMulti can return entries under
            // their original keys.
            parameters.Add(new EngineSPParam("@object_key", key));
            parameters.Add(new EngineSPParam("@object_key_sha1", GetKeyHash(key)));

            UpsertOperation upsertOperation = new UpsertOperation(_tableName, parameters);
            if (batch == null)
            {
                UpsertExecutor.Execute(_dataHelperFactory, upsertOperation);
            }
            else
            {
                batch.Add(upsertOperation);
            }
        }

        public void delete(String key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException(@"key must be non-null, non-empty", @"key");
            }

            // The delete and the purge of expired rows run in one transaction, so both take effect
            // together at Commit.
            IDataHelper dataHelper = _dataHelperFactory.CreateDataHelper();
            using (DataHelperTransaction transaction = new DataHelperTransaction(dataHelper))
            {
                string query = "DELETE FROM " + _dataHelperFactory.SchemaPrefix + _tableName +
                               " WHERE object_key_sha1 = @object_key_sha1";

                ArrayList parameters = new ArrayList();
                parameters.Add(new EngineSPParam("@object_key_sha1", GetKeyHash(key)));
                query += AddScopeParameters(parameters, false);

                dataHelper.ExecuteSQLNonQuery(query, parameters);
                Expire(dataHelper);
                transaction.Commit();
            }
        }

        public object get(String key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException(@"key must be non-null, non-empty", @"key");
            }

            // Expired rows are filtered out here even before any purge has removed them.
            String query = "SELECT object_type, object_value FROM " + _dataHelperFactory.SchemaPrefix + _tableName +
                           " WHERE object_key_sha1 = @object_key_sha1 AND (expiry IS NULL OR expiry >= @now)";

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@object_key_sha1", GetKeyHash(key)));
            parameters.Add(new SPParam("@now", DateTime.UtcNow, SPParamType.DATETIME));
            query += AddScopeParameters(parameters, false);
            IDataHelper dataHelper = _dataHelperFactory.CreateDataHelper();
            DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(query, parameters);
            // A missing or expired key gives null, the same result the null cache gives for every
            // key.
            if (rows.Length < 1)
            {
                return null;
            }

            return GetObjectFromRow(rows[0]);
        }

        private static object GetObjectFromRow(DbRow row)
        {
            var objectType = row.GetString("object_type");
            // A null column value becomes an empty byte array, so a string-tagged row with no
            // value decodes to an empty string.
            object result = row.GetNullableBytes("object_value") ?? new byte[0];

            if (StringObjectType.Equals(objectType))
            {
                result = Encoding.UTF8.GetString((byte[])result);
            }

            return result;
        }

        /// <summary>
        /// Public entry that purges expired rows on its own connection, outside any transaction.
        /// </summary>
        public void expire()
        {
            IDataHelper dataHelper = _dataHelperFactory.CreateDataHelper();
            Expire(dataHelper);
        }

        /// <summary>
        /// Deletes only rows within this store's scope whose expiry is set and earlier than the
        /// current UTC time; rows with no expiry are kept.
        /// </summary>
        private void Expire(IDataHelper dataHelper)
        {
            var query = "DELETE FROM " + _dataHelperFactory.SchemaPrefix + _tableName +
                        " WHERE NOT expiry IS NULL AND expiry < @now";
            ArrayList parameters = new ArrayList();
            parameters.Add(new SPParam("@now", DateTime.UtcNow, SPParamType.DATETIME));
            query += AddScopeParameters(parameters, false);
            dataHelper.ExecuteSQLNonQuery(query, parameters);
        }

        public void set(string key, object val)
        {
            set(key, val, UpdateBy);
        }

        /// <summary>
        /// Passes int.MinValue so the value is stored without an expiry.
        /// </summary>
        public void set(string key, object val, string updateBy)
        {
            set(key, int.MinValue, val, updateBy);
        }

        public IDictionary<string, object> getMulti(string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(@"keys");
            }
            // All keys are checked before any query is built, so one bad key fails the whole call.
            for (int i = 0; i < keys.Length; i++)
            {
                if (string.IsNullOrEmpty(keys[i]))
                {
                    throw new ArgumentException(@"key must be non-null, non-empty", @"keys[" + i + "]");
                }
            }

            IDictionary<string, object> result = new Dictionary<string, object>();

            // Returns early so an empty IN list is never put into the SQL.
            if (keys.Length == 0)
            {
                return result;
            }

            ArrayList parameters = new ArrayList();
            // @now goes into the list before the key parameters that GetKeyParameters appends, and
            // the scope parameters come last.
            parameters.Add(new SPParam("@now", DateTime.UtcNow, SPParamType.DATETIME));
            string query = "SELECT object_key, object_type, object_value " +
                        "FROM " + _dataHelperFactory.SchemaPrefix + _tableName + " " +
                        "WHERE object_key_sha1 IN (" + GetKeyParameters(keys, parameters) + ") " +
                        "AND (expiry IS NULL OR expiry >= @now)";
            query += AddScopeParameters(parameters, false);
            DbRow[] rows = _dataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(query, parameters);
            // Keys that are missing or expired have no row, so they are absent from the result
            // rather than mapped to null.
            foreach (DbRow row in rows)
            {
                result.Add(row.GetString("object_key"), GetObjectFromRow(row));
            }

            return result;
        }

        public void setMulti(IDictionary<string, object> keyObjectMap)
        {
            setMulti(keyObjectMap, UpdateBy);
        }

        public void setMulti(IDictionary<string, object> keyObjectMap, string updateBy)
        {
            if (keyObjectMap == null)
            {
                throw new ArgumentNullException(@"keyObjectMap");
            }

            // An empty map returns before validation or any database work.
            if (keyObjectMap.Count == 0)
            {
                return;
            }

            // Every entry is validated before any upsert is built, so an invalid entry leaves the
            // table untouched.
            foreach (string key in keyObjectMap.Keys)
            {
                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentException(@"key must be non-null, nonempty", @"keyObjectMap");
                }
                if (keyObjectMap[key] == null)
                {
                    throw new ArgumentNullException(@"keyObjectMap[" + key + "]");
                }
            }
            IList<UpsertOperation> batch = new List<UpsertOperation>();
            foreach (string key in keyObjectMap.Keys)
            {
                // Queues one upsert per entry with no expiry; the whole batch is then run in one
                // call to UpsertExecutor.
                Set(key, int.MinValue, keyObjectMap[key], updateBy, batch);
            }
            UpsertExecutor.Execute(_dataHelperFactory, batch);
        }

        public void deleteMulti(string[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(@"keys");
            }

            // Returns early so an empty IN list is never put into the SQL.
            if (keys.Length == 0)
            {
                return;
            }

            for (int i = 0; i < keys.Length; i++)
            {
                if (string.IsNullOrEmpty(keys[i]))
                {
                    throw new ArgumentException(@"key must be non-null, non-empty", @"keys[" + i + "]");
                }
            }

            ArrayList parameters = new ArrayList();
            string query = "DELETE FROM " + _dataHelperFactory.SchemaPrefix + _tableName +
                        " WHERE object_key_sha1 IN (" + GetKeyParameters(keys, parameters) + ")";
            query += AddScopeParameters(parameters, false);

            IDataHelper dataHelper = _dataHelperFactory.CreateDataHelper();
            using (DataHelperTransaction transaction = new DataHelperTransaction(dataHelper))
            {
                dataHelper.ExecuteSQLNonQuery(query, parameters);
                Expire(dataHelper);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Adds one binary parameter per key hash, named key_0, key_1 and so on, and returns their
        /// prefixed names joined by commas for use in an IN clause. For three keys this yields
        /// three names in key order.
        /// </summary>
        private String GetKeyParameters(String[] keys, ArrayList parameters)
        {
            String[] keyNames = new string[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                SPParam param = new SPParam("key_" + i, GetKeyHash(keys[i]), SPParamType.BINARY);
                parameters.Add(param);
                keyNames[i] = param.ParamPrefixedName;
            }
            return String.Join(",", keyNames);
        }

        /**
         * Clears the object store for this object store's scope.
         */
        public void clear()
        {
            IDataHelper dataHelper = _dataHelperFactory.CreateDataHelper();
            String sql;
            ArrayList sqlParams = new ArrayList();

            sql = string.Format(@"
                    DELETE FROM
                        {0}
                    ", _dataHelperFactory.SchemaPrefix + _tableName);

            // addingFirstParams is true because the DELETE has no WHERE yet; with no scope
            // parameters the statement removes every row in the table.
            sql += AddScopeParameters(sqlParams, true);

            dataHelper.ExecuteSQLNonQuery(sql, sqlParams);
        }

        /**
         * Tests whether a key exists in the object store
         * 
         * @param key object store key
         * @return true if object store contains an entry for the given key
         */
        public bool Exists(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException(@"key must be non-null, non-empty", @"key");
            }

            // Uses the same key hash and expiry filter as get, so Exists is true exactly when get
            // would return a row.
            String query = "SELECT 1 FROM " + _dataHelperFactory.SchemaPrefix + _tableName +
                           " WHERE object_key_sha1 = @object_key_sha1 AND (expiry IS NULL OR expiry >= @now)";

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@object_key_sha1", GetKeyHash(key)));
            parameters.Add(new SPParam("@now", DateTime.UtcNow, SPParamType.DATETIME));
            query += AddScopeParameters(parameters, false);
            IDataHelper dataHelper = _dataHelperFactory.CreateDataHelper();
            DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(query, parameters);
            return rows.Length > 0;
        }

        public bool move(string oldKey, string newKey)
        {
            if (string.IsNullOrEmpty(oldKey))
            {
                throw new ArgumentNullException(@"oldKey");
            }
            if (string.IsNullOrEmpty(newKey))
            {
                throw new ArgumentNullException(@"newKey");
            }

            // Moves a row by rewriting both the stored key and its hash, so later lookups by
            // newKey find it.
            String query = string.Format(@"
                UPDATE
                    {0}{1}
                SET
                    object_key = @object_key,
                    object_key_sha1 = @new_object_key_sha1",
                _dataHelperFactory.SchemaPrefix,
                _tableName);

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("object_key", newKey));
            parameters.Add(new SPParam("new_object_key_sha1", GetKeyHash(newKey), SPParamType.BINARY));
            query += @"
                WHERE
                    object_key_sha1 = @object_key_sha1";
            // Matches on the old key's hash within this store's scope; the expiry is not checked,
            // so an expired row can still be moved.
            parameters.Add(new EngineSPParam("object_key_sha1", EncryptUtils.GetSha1Hash(oldKey)));
            query += AddScopeParameters(parameters, false);
            IDataHelper dataHelper = _dataHelperFactory.CreateDataHelper();
            // True when at least one row was updated, false when no row had oldKey in this scope.
            int rows = dataHelper.ExecuteSQLNonQuery(query, parameters);
            return rows > 0;
        }
    }
}
