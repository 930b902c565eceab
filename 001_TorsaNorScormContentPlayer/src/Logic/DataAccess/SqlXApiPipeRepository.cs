using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;
using TorsaNor.ScormContentPlayer.Util;
using static TorsaNor.ScormContentPlayer.Util.DateUtil;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Repository for forwarding pipes; a pipe is checked out by pushing visible_after into the
    /// future and counting the attempt, then released by updates that match on that same
    /// visible_after value.
    /// </summary>
    public class SqlXApiPipeRepository
    {
        /// <summary>
        /// Filled once in the static constructor from the schema; every pipe load selects exactly
        /// these columns.
        /// </summary>
        private static readonly IList<string> ColumnsToLoad;
        private int LockTimeMs { get; set; }
        private ExternalConfiguration config;
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SqlXApiPipeRepository));

        // Including the schema prefix doesn't work for selects where there are tenant & system tables to join across.
        private static string ForwardingMapTableName
        {
            // When system data access is off, the name gets the "Tenant" prefix. The same name
            // also picks the tenant or system query helper.
            get { return (SystemDataAccess.Enabled ? "" : "Tenant") + "TinCanForwardingMap"; }
        }

        /// <summary>
        /// Runs once per process, so the column list reflects whichever data access mode was active
        /// at first use.
        /// </summary>
        static SqlXApiPipeRepository()
        {
            ColumnsToLoad = new List<string>();
            var t = SchemaInfo.Current.GetTable(ForwardingMapTableName);
            foreach (var col in t.OrderedColumns)
            {
                // The audit columns update_by and update_dt are skipped because BuildFromRow never
                // reads them.
                if (!col.Name.Equals("update_by") && !col.Name.Equals("update_dt"))
                {
                    ColumnsToLoad.Add(col.Name);
                }
            }
        }

        public SqlXApiPipeRepository(ExternalConfiguration configuration, int lockTimeSeconds)
        {
            // Stored in milliseconds to match visible_after, which is epoch milliseconds; for
            // example 30 seconds becomes 30000.
            LockTimeMs = lockTimeSeconds*1000;
            config = configuration;
        }

        /// <summary>
        /// Inserts a full row. Both endpoints must be non-null because the full-update path
        /// validates and reads them directly.
        /// </summary>
        public void Create(int engineTenantId, string pairId, StatementPipeEndpoint source, StatementPipeEndpoint destination)
        {
            IList<SPParam> paramList = new List<SPParam>();
            AddUpdateParams(paramList, engineTenantId, pairId, source, destination, false);

            // Needed for full create, not partial update
            foreach (var param in KeyParams(engineTenantId, pairId))
            {
                paramList.Add(param);
            }

            GetSimpleQueryHelper().Insert(paramList);
        }

        /// <summary>
        /// Merges params for any portion of the statement pipe fields to the parameters to save.
        /// </summary>
        /// <param name="paramList">The parameter list to add parameters to.</param>
        /// <param name="engineTenantId">The tenant.</param>
        /// <param name="pairId">The id of the pipe to update.</param>
        /// <param name="source">The source endpoint. Pass null to not update.</param>
        /// <param name="destination">The destination endpoint. Pass null to not update.</param>
        /// <param name="partialUpdate">Whether this is a partial update (i.e. must have source or destination specified)</param>
        private void AddUpdateParams(IList<SPParam> paramList, int engineTenantId, string pairId, StatementPipeEndpoint source, StatementPipeEndpoint destination, bool partialUpdate)
        {
            bool sourceEndpointChanged = false, destEndpointChanged = false;
            // In a partial update a null endpoint leaves its columns untouched. A non-null
            // endpoint always rewrites its credentials, even when its Url is null.
            if (partialUpdate)
            {
                if (source != null)
                {
                    source.Validate(true, true);
                    if (source.Url != null)
                    {
                        paramList.Add(new EngineSPParam("source_url", source.Url));
                        // Only a new Url counts as an endpoint change; changing credentials alone
                        // keeps the resume position.
                        sourceEndpointChanged = true;
                    }
                    paramList.Add(new EngineSPParam("source_username", source.Credentials.UserName));
                    paramList.Add(new EngineSPParam("source_password", Encrypt(source.Credentials.Password)));
                }

                if (destination != null)
                {
                    destination.Validate(false, true);
                    if (destination.Url != null)
                    {
                        paramList.Add(new EngineSPParam("target_url", destination.Url));
                        destEndpointChanged = true;
                    }
                    paramList.Add(new EngineSPParam("target_username", destination.Credentials.UserName));
                    paramList.Add(new EngineSPParam("target_password", Encrypt(destination.Credentials.Password)));
                }
            }
            else
            {
                source.Validate(true, false);
                destination.Validate(false, false);

                paramList.Add(new EngineSPParam("source_url", source.Url));
                paramList.Add(new EngineSPParam("source_username", source.Credentials.UserName));
                paramList.Add(new EngineSPParam("source_password", Encrypt(source.Credentials.Password)));

                paramList.Add(new EngineSPParam("target_url", destination.Url));
                paramList.Add(new EngineSPParam("target_username", destination.Credentials.UserName));
                paramList.Add(new EngineSPParam("target_password", Encrypt(destination.Credentials.Password)));
            }

            // Any new or re-pointed pipe starts forwarding from scratch and becomes visible at
            // once, because visible_after 0 is earlier than any cutoff.
            if (!partialUpdate || sourceEndpointChanged || destEndpointChanged)
            {
                //New pipe or endpoints have been modified, so reset resuming state
                paramList.Add(new EngineSPParam("last_forwarded_statement_date", null));
                paramList.Add(new EngineSPParam("more_url", null));
                paramList.Add(new EngineSPParam("attempts", 0));
                paramList.Add(new EngineSPParam("visible_after", 0L));
            }

            paramList.Add(new EngineSPParam("last_updated_utc", DateTime.UtcNow));
        }

        /// <summary>
        /// If the input plainText is not null, encrypts it if configured to do so (using the default encryption method).
        /// </summary>
        private static string Encrypt(string plainText)
        {
            // A null password stays null whatever the setting, so a null column never becomes a
            // ciphertext.
            if (plainText != null && ConfigurationManager.GetSystemSettings().EncryptStatementForwardingPassword)
            {
                return StringEncryption.Instance.Encrypt(plainText);
            }

            return plainText;
        }
        
        private static IList<SPParam> KeyParams(int engineTenantId, string pairId)
        {
            IList<SPParam> paramList = new List<SPParam>();
            paramList.Add(new EngineSPParam("engine_tenant_id", engineTenantId));
            // A null or empty pairId adds no pair filter, so the key then matches every pipe of
            // the tenant.
            if (!string.IsNullOrEmpty(pairId))
            {
                paramList.Add(new EngineSPParam("pair_id", pairId));
            }

            return paramList;
        }

        /// <summary>
        /// Deletes the statement pipe with the specified id, if it exists.
        /// </summary>
        public void Delete(int engineTenantId, string id)
        {
            var simpleQH = GetSimpleQueryHelper();
            simpleQH.Delete(KeyParams(engineTenantId, id));
        }

        private static StatementPipe BuildFromRow(DbRow row)
        {
            return new StatementPipe()
            {
                EngineTenantId = row.GetInt("engine_tenant_id"),
                PipeId = row.GetString("pair_id"),
                Source =
                {
                    Url = row.GetNullableString("source_url"),
                    Credentials = {
                      UserName = row.GetNullableString("source_username"),
                      Password = Decrypt(row.GetNullableString("source_password"))
                    },
                },
                Destination =
                {
                    Url = row.GetString("target_url"),
                    Credentials = {
                      UserName = row.GetString("target_username"),
                      Password = Decrypt(row.GetString("target_password"))
                    },
                },
                LastUpdatedUtc = row.GetDateTime("last_updated_utc"),
                PreviousAttempts = row.GetInt("attempts"),
                AttemptsThatReturnedZeroStatements = row.GetInt("no_statements_attempts"),
                VisibleAfter = row.GetDateTime("visible_after"),
                LastSuccess =
                {
                    MoreLink = row.GetNullableString("more_url"),
                    LastForwardedStatementDate = row.GetNullableDateTime("last_forwarded_statement_date")
                },
            };
        }

        private static string Decrypt(string possiblyEncrypted)
        {
            // Every non-null stored password goes through Decrypt, even when encryption is
            // switched off; Decrypt is expected to cope with values that were stored in plain
            // text.
            return possiblyEncrypted == null ? null : StringEncryption.Instance.Decrypt(possiblyEncrypted);
        }

        /// <summary>
        /// Takes an encrypted string, decrypts it, then re-encrypts it using the expected default encryption method.
        /// </summary>
        /// <param name="possiblyEncrypted">A string that may or may not have been encrypted.</param>
        /// <returns>The input string encrypted (if it is not null)</returns>
        private static string ReEncrypt(string possiblyEncrypted)
        {
            var decrypted = Decrypt(possiblyEncrypted);
            return Encrypt(decrypted);
        }

        public StatementPipe Load(int engineTenantId, string pairId)
        {
            // If more than one row matches, only the first is used; with an empty pairId this is
            // an arbitrary pipe of the tenant.
            var rows = GetSimpleQueryHelper().Query(KeyParams(engineTenantId, pairId), ColumnsToLoad);
            if (rows.Length == 0)
            {
                return null;
            }

            return BuildFromRow(rows[0]);
        }

        public IList<StatementPipe> Load(int engineTenantId)
        {
            var rows = GetSimpleQueryHelper().Query(
                new EngineSPParam("engine_tenant_id", engineTenantId),
                ColumnsToLoad);

            IList<StatementPipe> pipes = new List<StatementPipe>(rows.Length);
            foreach (var row in rows)
            {
                pipes.Add(BuildFromRow(row));
            }

            return pipes;
        }

        /// <summary>
        /// Returns null when no pipe is due. If another worker wins the lock race, this tries again
        /// recursively, so heavy contention means deeper recursion.
        /// </summary>
        public StatementPipe CheckoutNext(ExternalConfiguration configuration)
        {
            if (config != configuration)
            {
                config = configuration;
            }
            
            // A pipe is due when visible_after is earlier than now and it has fewer attempts than
            // the configured maximum.
            long nowCutoff = DateUtil.MillisecondsSinceEpoch;

            var sql = String.Format(
                @"
                SELECT
                    engine_tenant_id,
                    pair_id,
                    attempts,
                    visible_after
                FROM
                    {0}{1}
                WHERE
                    visible_after < @visible_after AND
                    attempts < @attempts
                ORDER BY
                    visible_after
            ",
                GetDataHelperFactory().SchemaPrefix,
                // Contains tenant tables & system tables to join across - don't use schema prefix.
                ForwardingMapTableName
                );

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("visible_after", nowCutoff));
            paramList.Add(new EngineSPParam("attempts",
                ConfigurationManager.GetSystemSettings().XapiStatementPipeMaxAttempts));

            IDataHelper lockQHelper = GetDataHelperFactory().CreateDataHelper();
            // Get info of next available statement forwarding candidate.
            var rows = lockQHelper.ExecuteSQLReturnDbRows(sql, paramList, 1, 1);
            if (rows.Length < 1)
            {
                return null;
            }
            var nextToProcessRow = rows[0];

            // Lock candidate.
            int engineTenantId = nextToProcessRow.GetInt("engine_tenant_id");
            string pairId = nextToProcessRow.GetString("pair_id");
            int previousAttempts = nextToProcessRow.GetInt("attempts");

            // Not forced, so the update succeeds only if attempts and the expired visible_after
            // are unchanged since the select; this is the optimistic lock.
            long lockUntil = LockPipe(engineTenantId, pairId, previousAttempts, false);
            if (lockUntil == -1)
            {
                // Another process got this one
                return CheckoutNext(configuration);
            }

            // Now we know it's ours and it's locked

            var next = Load(engineTenantId, pairId);
            next.LockExpireTime = lockUntil;
            // For example, attempts 2 becomes 3 in the row, and the object reports 2 again.
            next.PreviousAttempts--; // LockPipe incremented it, but the user of this object will incrmement it again, so back down.
            return next;
        }

        private void Update(
            int engineTenantId,
            string pairId,
            int attempts,
            StatementPipeEndpoint source,
            StatementPipeEndpoint destination,
            bool partialUpdate)
        {
            IList<SPParam> paramList = new List<SPParam>();
            IList<SPParam> keyParams = new List<SPParam>();

            AddUpdateParams(paramList, engineTenantId, pairId, source, destination, partialUpdate);
            // Forced, so it runs even while another worker holds the lock. It moves visible_after,
            // so that worker's release, which matches on the old value, updates nothing. It also
            // adds one to attempts, although a reset in paramList then overwrites attempts when
            // the endpoint changed.
            LockPipe(engineTenantId, pairId, attempts, true);

            // Construct the object that will do the updating.
            keyParams = KeyParams(engineTenantId, pairId);
            SimpleQueryHelper simpleQH = GetSimpleQueryHelper();

            // Perform the updates
            simpleQH.Update(keyParams, paramList);
        }
        
        /// <summary>
        /// Creates a row if table doesn't already contain one with the engine tenant id and pair id list. If it does, it
        /// updates source & destination related columns and sets the updated date to now.
        /// </summary>
        /// <returns>True if created a new row, false if updated an existing row.</returns>
        public bool CreateOrUpdate(
            int engineTenantId,
            string pairId,
            StatementPipeEndpoint source,
            StatementPipeEndpoint destination,
            bool partialUpdate)
        {
            // Checking first and then writing is not atomic; two callers creating the same pipe at
            // once can both reach Create.
            var createOrUpdate = this.Load(engineTenantId, pairId);
            if (createOrUpdate != null)
            {
                Update(engineTenantId, pairId, createOrUpdate.PreviousAttempts, source, destination, partialUpdate);
                return false;
            }
            else
            {
                Create(engineTenantId, pairId, source, destination);
                return true;
            }
        }        

        /// <summary>
        /// Locks a statement pipe by setting the visible_after to LockTimeMs plus the current time.
        /// Only succeeds if attempts hasn't changed and if the current visible_after is earlier than now
        /// (note that these restrictions are not relevant when force is true)
        /// </summary>
        /// <returns>The new visible_after, i.e. lock expiration time</returns>
        private long LockPipe(int engineTenantId, string pairId, int attempts, bool force)
        {
            // For example, now 1000000 with a 30000 ms lock sets visible_after to 1030000. Without
            // force the row must still have visible_after below 1000000.
            long nowCutoff = DateUtil.MillisecondsSinceEpoch;

            var sql = String.Format(
                @"
                UPDATE
                    {0}{1}
                SET
                    visible_after = @visible_after,
                    attempts = @attempts + 1
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    pair_id = @pair_id
            ",                GetDataHelperFactory().SchemaPrefix,
                // Contains tenant tables & system tables to join across - don't use schema prefix.
                ForwardingMapTableName
                );

            long newVisibleAfter = nowCutoff + LockTimeMs;

            if (!force)
            {
                sql += @" AND
                    attempts = @attempts AND
                    visible_after < @check_visible_after";
            }

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("engine_tenant_id", engineTenantId));
            paramList.Add(new EngineSPParam("pair_id", pairId));
            paramList.Add(new EngineSPParam("attempts", attempts));
            paramList.Add(new EngineSPParam("visible_after", newVisibleAfter));
            paramList.Add(new SPParam("check_visible_after", nowCutoff, SPParamType.BIGINT));

            // Will create a new connection and thus avoid the transaction in progress.
            var xQH = GetDataHelperFactory().CreateDataHelper();
            var numRowsUpdated = xQH.ExecuteSQLNonQuery(sql, paramList);
            if (numRowsUpdated > 0)
            {
                Logger.DebugFormat("Locked statement forwarding pair {0} until {1}", pairId, newVisibleAfter);
            }
            // Returns -1 when no row was updated, meaning the lock was lost or the pipe is gone;
            // otherwise returns the expiry time that the release methods must pass back.
            return numRowsUpdated <= 0 ? -1 : newVisibleAfter;
        }

        /// <summary>
        /// Matches on the lock expiry handed out at checkout, so a worker whose lock was taken over
        /// or reset cannot overwrite the newer state.
        /// </summary>
        public void ReleaseAndFail(int engineTenantId, string pairId, DateTime backoffUntil, long lockExpireTime)
        {
            var sql = String.Format(
                @"
                UPDATE
                    {0}{1}
                SET
                    visible_after = @visible_after,
                    last_updated_utc = @last_updated_utc
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    pair_id = @pair_id AND
                    visible_after = @check_visible_after
            ",                GetDataHelperFactory().SchemaPrefix,
                // Contains tenant tables & system tables to join across - don't use schema prefix.
                ForwardingMapTableName
                );

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("engine_tenant_id", engineTenantId));
            paramList.Add(new EngineSPParam("pair_id", pairId));
            paramList.Add(new EngineSPParam("last_updated_utc", DateTime.UtcNow));
            paramList.Add(new EngineSPParam("visible_after", DateUtil.GetMillisecondsSinceEpoch(backoffUntil)));
            paramList.Add(new SPParam("check_visible_after", lockExpireTime, SPParamType.BIGINT));

            // Will create a new connection and thus avoid the transaction in progress.
            var xQH = GetDataHelperFactory().CreateDataHelper();
            if (xQH.ExecuteSQLNonQuery(sql, paramList) == 0)
            {
                // The lock may have been lost - perhaps the pipe was edited before this second update, which would clear the lock.
                Logger.Info("ReleaseAndFail query returned 0 rows. It is likely this pipe was edited as it was being processed.");
            }
        }

        /// <summary>
        /// Saves the resume position and counters only while the caller still holds the lock
        /// identified by lockExpireTime.
        /// </summary>
        public void ReleaseAndSucceed(
            int engineTenantId,
            string pairId,
            DateTime backoffUntil,
            StatementPipeSuccess success,
            int attempts,
            int noStatementsAttempts,
            long lockExpireTime)
        {
            var sql = String.Format(
                @"
                UPDATE
                    {0}{1}
                SET
                    more_url = @more_url,
                    last_forwarded_statement_date = @last_forwarded_statement_date,
                    attempts = @attempts,
                    no_statements_attempts = @no_statements_attempts,
                    last_updated_utc = @last_updated_utc,
                    visible_after = @visible_after
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    pair_id = @pair_id AND
                    visible_after = @check_visible_after
            ",                GetDataHelperFactory().SchemaPrefix,
                // Contains tenant tables & system tables to join across - don't use schema prefix.
                ForwardingMapTableName
                );

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("more_url", success.MoreLink));
            paramList.Add(new EngineSPParam("last_forwarded_statement_date", success.LastForwardedStatementDate));
            paramList.Add(new EngineSPParam("attempts", attempts));
            paramList.Add(new EngineSPParam("no_statements_attempts", noStatementsAttempts));
            paramList.Add(new EngineSPParam("engine_tenant_id", engineTenantId));
            paramList.Add(new EngineSPParam("pair_id", pairId));
            paramList.Add(new EngineSPParam("last_updated_utc", DateTime.UtcNow));
            paramList.Add(new EngineSPParam("visible_after", DateUtil.GetMillisecondsSinceEpoch(backoffUntil)));
            paramList.Add(new SPParam("check_visible_after", lockExpireTime, SPParamType.BIGINT));

            // Will create a new connection and thus avoid the transaction in progress.
            var xQH = GetDataHelperFactory().CreateDataHelper();
            if (xQH.ExecuteSQLNonQuery(sql, paramList) == 0)
            {
                // The lock may have been lost - perhaps the pipe was edited before this second update, which would clear the lock.
                Logger.Info("ReleaseAndSucceed query returned 0 rows. It is likely this pipe was edited as it was being processed.");
            }
        }

        /// <summary>
        /// For when we change the default encryption method. Load any passwords that were encrypted in the old way
        /// and save them in the new way.
        /// </summary>
        public void ReWritePasswordsForTenant(Tenant t)
        {
            var dataHelper = GetDataHelperFactory().CreateDataHelper();

            var sql = String.Format(
                @"
                SELECT
                    pair_id,
                    source_password,
                    target_password
                FROM
                    {0}{1}
                WHERE
                    engine_tenant_id = @engine_tenant_id
            ",
                GetDataHelperFactory().SchemaPrefix,
                // Contains tenant tables & system tables to join across - don't use schema prefix.
                ForwardingMapTableName
            );

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("engine_tenant_id", t.Id));
            var results = dataHelper.ExecuteSQLReturnDbRows(sql, paramList);

            foreach (var row in results)
            {
                // Decrypt and re-encrypt with default method
                // Doing this separately increases the likelihood the default encryption is used rather then having
                // both encryptions as the input to Decrypt()
                var newSource = ReEncrypt(row.GetString("source_password"));
                var newDestination = ReEncrypt(row.GetString("target_password"));

                if (newSource != row.GetString("source_password") || newDestination != row.GetString("target_password"))
                {
                    // The result was different, so the input to PasswordEncryption.Decrypt() was not encrypted using the default
                    // Update this row.

                    var updateQuery = String.Format(
                        @"
                        UPDATE {0}{1}
                            SET source_password = @source_password,
                                target_password = @target_password
                        WHERE
                            engine_tenant_id = @engine_tenant_id AND
                            pair_id = @pair_id
                    ",
                        GetDataHelperFactory().SchemaPrefix,
                        // Contains tenant tables & system tables to join across - don't use schema prefix.
                        ForwardingMapTableName
                    );

                    var updateParamList = new ArrayList();
                    updateParamList.Add(new EngineSPParam("engine_tenant_id", t.Id));
                    updateParamList.Add(new EngineSPParam("pair_id", row.GetString("pair_id")));
                    updateParamList.Add(new EngineSPParam("source_password", newSource));
                    updateParamList.Add(new EngineSPParam("target_password", newDestination));

                    dataHelper.ExecuteSQLNonQuery(updateQuery, updateParamList);
                }
            }
        }

        /// <summary>
        /// Uses the tenant-scoped helper only when there is a configuration and system data access
        /// is off; otherwise it uses the system table.
        /// </summary>
        private SimpleQueryHelper GetSimpleQueryHelper()
        {
            if (config != null && !SystemDataAccess.Enabled)
            {
                return SimpleQueryHelper.GetTenantQueryHelper(GetDataHelperFactory(), ForwardingMapTableName, config.EngineTenant.Id);
            }
            else
            {
                return SimpleQueryHelper.GetSystemQueryHelper(GetDataHelperFactory(), ForwardingMapTableName);
            }
        }

        /// <summary>
        /// When we get the tenant connection string, we query SchemaInfo which will call this method.
        /// Since it's always accessing the system database, we need to force it to do so by updating the DataHelper factory
        /// appropriately.
        /// </summary>
        private DataHelperFactory GetDataHelperFactory()
        {
            DataHelperFactory factory;
            if (config != null && !SystemDataAccess.Enabled)
            {
                factory = config.DataHelperFactory;
            }
            else
            {
                // When no tenant configuration applies, a new system factory is created on each
                // call.
                factory = new DataHelperFactory(SystemDataAccess.CreateSystemDataHelperFactory());
            }
            // The tenancy wrapper is always turned off here; the queries in this class use
            // ForwardingMapTableName directly instead of having table names rewritten.
            factory.UseTenancyWrapper = false;
            return factory;
        }
    }

    /// <summary>
    /// Replaces table references with a standard table or tenant table according to the <see cref="TableMapping"/>
    /// object passed in.
    /// </summary>
    public class TableNameReplacer : IQueryModifier
    {
        public TableMapping TableNameMapping { get; private set; }

        public TableNameReplacer(TableMapping mapping)
        {
            if (mapping == null)
            {
                throw new ArgumentNullException("mapping");
            }
            TableNameMapping = mapping;
        }

        public string ModifyQuery(string query)
        {
            foreach (var tableName in TableNameMapping.MappedCanonicalNames)
            {
                // Uses word boundaries so that a name inside a longer identifier is not replaced.
                // Matching ignores case, and the name is not escaped, so regex characters in it
                // would take effect.
                var regex = new Regex(@"\b" + tableName + @"\b", RegexOptions.IgnoreCase);
                query = regex.Replace(query, TableNameMapping.GetCustomName(tableName));
            }

            return query;
        }
    }
}
