using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {


    /// <summary>
    /// Wraps one upgrade database, either the system side or the tenant side, and chooses the
    /// connection string by that flag. It caches the discovered schema and keeps its own table-name
    /// mappings.
    /// </summary>
    public class SchemaUpgradeEnvironment : BaseUpgradeEnvironment {

        private readonly bool _isSystem;

        private readonly object _actualSchemaLock = new object();
        private readonly TableMapping _tableNameMapping;

        private bool makeLwsTablesVisible;
        private SchemaInfo _actualSchema;
        private bool loadOnlyEngineTablesInActualScehma;

        public SchemaUpgradeEnvironment(UpgradeDBConfiguration config, bool systemEnvironment) : base(config) {
            _isSystem = systemEnvironment;
            DataHelperFactory = new DataHelperFactory(Config.PersistenceEngine, _isSystem ? Config.SystemConnectionString : Config.TenantConnectionString, Config.SchemaPrefix);
            // The data helper runs without the tenancy wrapper, so upgrade queries see rows of all
            // tenants.
            DataHelperFactory.UseTenancyWrapper = false;

            _tableNameMapping = new TableMapping();

            // Both setters compare against the field's default, so these initial assignments cause
            // no invalidation.
            MakeLwsTablesVisible = false;
            LoadOnlyEngineTablesInActualScehma = true;
        }

        public bool MakeLwsTablesVisible {
            get {
                return makeLwsTablesVisible;
            }
            set {
                // A change of visibility alters which tables discovery returns, so the cached
                // schema is dropped. Setting the same value keeps it.
                if( makeLwsTablesVisible != value ) {
                    InvalidateActualSchema();
                }
                makeLwsTablesVisible = value;
            }
        }

        public DataHelperFactory DataHelperFactory { get; private set; }

        [SuppressMessage( "Microsoft.Design", "CA1062" )]
        public DataHelperFactory DataHelperFactoryWithMappings {
            get {
                var mappedDhf = new DataHelperFactory( DataHelperFactory );
                foreach( var mappedTableName in _tableNameMapping.MappedCanonicalNames ) {
                    if( mappedDhf.TableMapping.IsCanonicalNameMapped( mappedTableName ) ) {
                        mappedDhf.TableMapping.DeregisterMapping( mappedTableName );
                    }
                    mappedDhf.TableMapping.RegisterMapping( mappedTableName, _tableNameMapping.GetCustomName( mappedTableName ) );
                }
                return mappedDhf;
            }
        }

        public SchemaInfo ActualSchema {
            get {
                // Discovery runs inside the lock, so concurrent readers wait for a single load
                // rather than discovering twice.
                lock( _actualSchemaLock ) {
                    if( _actualSchema == null ) {
                        LoadActualSchema();
                    }
                    return _actualSchema;
                }
            }
        }

        public bool HasTable( string tableName ) {
            return ActualSchema.HasTable( tableName );
        }

        public TableInfo GetTable( string tableName ) {
            return ActualSchema.GetTable( tableName );
        }

        [SuppressMessage( "Microsoft.Design", "CA1062" )]
        public SchemaDiscoverer CreateSchemaDiscoverer() {
            return new SchemaDiscoverer( DataHelperFactory );
        }

        [SuppressMessage( "Microsoft.Design", "CA1062" )]
        public DdlExecutor CreateDdlExecutor() {
            return new DdlExecutor( DataHelperFactory );
        }

        public bool LoadOnlyEngineTablesInActualScehma {
            get {
                return loadOnlyEngineTablesInActualScehma;
            }
            set {
                if( value != loadOnlyEngineTablesInActualScehma ) {
                    InvalidateActualSchema();
                }
                loadOnlyEngineTablesInActualScehma = value;
            }
        }

        private void LoadActualSchema() {
            var discoverer = CreateSchemaDiscoverer();
            // In engine-only mode, the system environment is limited to the "system" schema and
            // the tenant one excludes it. Historical schemas are added as hints, including the LWS
            // ones when they are visible.
            if( LoadOnlyEngineTablesInActualScehma ) {
                IList<SchemaInfo> hintSchemas;
                if( _isSystem ) {
                    discoverer.AddIncludeSchema( "system" );
                    hintSchemas = SchemaInfo.LoadHistoricalSchemas( MakeLwsTablesVisible, true );
                } else {
                    discoverer.AddExcludeSchema( "system" );
                    hintSchemas = SchemaInfo.LoadHistoricalSchemas( MakeLwsTablesVisible, false );
                }
                foreach( var hints in hintSchemas ) {
                    discoverer.AddHintSchema( hints );
                }
            }
            _actualSchema = discoverer.Discover( LoadOnlyEngineTablesInActualScehma );
        }

        public override void InvalidateActualSchema() {
            lock( _actualSchemaLock ) {
                _actualSchema = null;
            }
        }

        public IDataHelper CreateDataHelper() {
            return DataHelperFactory.CreateDataHelper();
        }

        protected override void SetPersistenceEngine() {
            PersistenceEngine = DataHelperFactory.UnderlyingDbms;
        }

        /// <summary>
        /// These mappings take effect only through DataHelperFactoryWithMappings and
        /// CreateDataHelperWithMappedTableNames.
        /// </summary>
        public void RegisterTableNameMapping( string originalName, string transformedName ) {
            _tableNameMapping.RegisterMapping( originalName, transformedName );
        }

        public void DeregisterTableNameMapping( string originalName ) {
            _tableNameMapping.DeregisterMapping( originalName );
        }

        public bool IsTableNameMapped( string originalname ) {
            return _tableNameMapping.IsCanonicalNameMapped( originalname );
        }

        public IDataHelper CreateDataHelperWithMappedTableNames() {
            return DataHelperFactoryWithMappings.CreateDataHelper();
        }
    }

}
