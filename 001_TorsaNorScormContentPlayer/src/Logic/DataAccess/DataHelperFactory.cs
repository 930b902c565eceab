using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
    /// <summary>
    /// Builds data helpers for one engine and connection string, layering retry, tenancy, logging,
    /// metrics and query rewriting around each new helper.
    /// </summary>
    public class DataHelperFactory {
        // Keeps track of what type of DataHelper to spawn
        private Type dataHelperClass;

        private string persistenceEngine;
        private string connectionString;

        /// <summary>
        /// A null schema prefix becomes empty, which means no prefix modifier is added. Timeout and
        /// table mapping come from the base settings, not from the arguments.
        /// </summary>
        public DataHelperFactory(string persistenceEngine, string connectionString, string schemaPrefix) {

            PersistenceEngine = persistenceEngine;
            ConnectionString = connectionString;

            SchemaPrefix = schemaPrefix ?? "";
            PrefixableTables = SchemaInfo.Current.TableNames;
            UseRetryWrapper = true;
            UseLoggingWrapper = true;
            QueryModifications = new List<IQueryModifier>();

            UseTenancyWrapper = true;

            var baseSettings = ConfigurationManager.GetBaseSettings();
            CommandTimeoutSeconds = baseSettings.DatabaseTimeoutSeconds;
            TableMapping = baseSettings.TableNameMapping;
        }

        /// <summary>
        /// Copies lists and the table mapping so that later edits to either factory do not reach
        /// the other. The query modifiers themselves are shared, not cloned.
        /// </summary>
        public DataHelperFactory(DataHelperFactory factoryToCopy){
            PersistenceEngine = factoryToCopy.PersistenceEngine;
            ConnectionString = factoryToCopy.ConnectionString;
            UseRetryWrapper = factoryToCopy.UseRetryWrapper;
            UseLoggingWrapper = factoryToCopy.UseLoggingWrapper;
            UseTenancyWrapper = factoryToCopy.UseTenancyWrapper;
            CommandTimeoutSeconds = factoryToCopy.CommandTimeoutSeconds;
            TableMapping = new TableMapping(factoryToCopy.TableMapping);

            SchemaPrefix = factoryToCopy.SchemaPrefix;
            PrefixableTables = new List<string>(factoryToCopy.PrefixableTables);
            QueryModifications = new List<IQueryModifier>(factoryToCopy.QueryModifications);
        }

        public string ConnectionString {
            get { return connectionString; }
            set {
                // Null and empty are both rejected, so a factory never holds a blank connection
                // string.
                if (string.IsNullOrEmpty(value)) {
                    throw new ArgumentNullException("value");
                }
                if (!BaseConfigurationSettings.IsSettingValueConfigured(value)) {
                    throw new InvalidOperationException("Connection string has not been configured.");
                }
                connectionString = value;
            }
        }

        public string PersistenceEngine {
            get { return persistenceEngine; }
            set {
                // Resolves the helper type before storing the name, so if resolution throws, the
                // previous engine and type stay in place.
                dataHelperClass = DataHelperTypes.GetDataHelperType(value);
                persistenceEngine = value;
            }
        }

        /// <summary>Gets the underlying database management system type</summary>
        /// <remarks>Still relies on the DataHelper implementation for determining this based on the persistence engine.  A little more indirection than might be ideal, but allows room for customization of data helpers without adding explicit dbms types.</remarks>
        public Dbms UnderlyingDbms{
            // Builds a full wrapped helper just to read the DBMS, so every call creates a new
            // helper.
            get { return CreateDataHelper().UnderlyingDbms; }
        }

        public bool UseRetryWrapper { get; set; }
        public bool UseTenancyWrapper { get; set; }
        public bool UseLoggingWrapper { get; set; }

        public string SchemaPrefix { get; set; }
        /// <summary>Table names that are susceptible to prefixing (i.e. are in the same "database" as the player tables)</summary>
        /// <remarks>Any new query modifiers that are created will get this copy of the list, even if the list is changed afterward.  Only already existing query modifiers might see changes made to the list.</remarks>
        public IList<string> PrefixableTables { get; set; }

        public int CommandTimeoutSeconds { get; set; }

        /// <summary>Gets or Sets the table mapping to be used for imports / migrations.</summary>
        /// <remarks>Only used when a non-empty (i.e. non-null and non-uninitalized) table mapping is supplied.  Otherwise, supplying default mapping from ConfigurationManager instead.</remarks>
        public TableMapping TableMapping { get; set; }
        /// <summary>Gets the query modifications that will be applied to connections created by this factory.</summary>
        public IList<IQueryModifier> QueryModifications { get; private set; }

        /// <summary>
        /// Returns null when no read replica connection string is set; callers must check for it.
        /// The replica helper gets the same wrappers, labelled "replica".
        /// </summary>
        public IDataHelper CreateReadReplicaDataHelper(ExternalConfiguration config) {
            var rrConnectionString = config.Settings.TenantDatabaseReadReplicaConnectionString;
            // if the read replica connection string is defined, return a datahelper for it.
            // if not, return null.
            if (!String.IsNullOrEmpty(rrConnectionString)) {
                return CreateDataHelper(rrConnectionString, "replica");
            }
            return null;
        }

        public IDataHelper CreateDataHelper(){
            return CreateDataHelper(null, null);
        }

        /// <summary>
        /// A null alternate connection string falls back to the factory's own. Each call returns a
        /// new, separately wrapped instance.
        /// </summary>
        private IDataHelper CreateDataHelper(string alternateConnectionString, string connectionLabel) {
            IDataHelper helper = (IDataHelper)Activator.CreateInstance(dataHelperClass);

            helper.SetConnectionString(alternateConnectionString ?? ConnectionString);
            helper.CommandTimeoutSeconds = CommandTimeoutSeconds;

            // Wrap order matters: retry is innermost, so logging and metrics see one call per
            // operation rather than one per attempt.
            if (UseRetryWrapper) {
                helper = RetryDataHelperWrapper.TryWrap(helper);
            }

            if ( UseTenancyWrapper ) {
                helper = Logic.DataAccess.Tenancy.TenancyDataHelper.TryWrap(helper, Logic.DataAccess.Tenancy.TenantSafetyChecker.Instance);
            }

            if (UseLoggingWrapper) {
                helper = LoggingDataHelperWrapper.TryWrap(helper, connectionLabel);
            }

            // Metrics wrapping has no switch and is attempted on every helper.
            helper = RecordingMetricsDataHelper.TryWrap(helper, connectionLabel);

            var queryModifierWrapper = new QueryModifierDataHelperWrapper(helper);
            // Modifiers run in insertion order: schema prefix first, then custom modifications,
            // then table renaming.
            if (!string.IsNullOrEmpty(SchemaPrefix)) { queryModifierWrapper.AddModification(new SchemaPrefixQueryModifier(SchemaPrefix, PrefixableTables)); }
            foreach (var mod in QueryModifications) {
                queryModifierWrapper.AddModification(mod);
            }
            // Throws if TableMapping was set to null, since Count is read directly.
            if (TableMapping.Count > 0) {
                queryModifierWrapper.AddModification(new TableNameReplacer(TableMapping));
            }
            // The query modifier wrapper is only kept when it has work to do, so no rewriting
            // layer is added otherwise.
            if (queryModifierWrapper.ModificationCount > 0) {
                helper = queryModifierWrapper;
            }

            return helper;
        }

        /// <summary>
        /// Only engine and connection string are compared; wrapper flags, prefix and mappings are
        /// ignored.
        /// </summary>
        public bool ConnectionsEqual(DataHelperFactory other) {
            return other.PersistenceEngine == PersistenceEngine && other.ConnectionString == ConnectionString;
        }
    }
}
