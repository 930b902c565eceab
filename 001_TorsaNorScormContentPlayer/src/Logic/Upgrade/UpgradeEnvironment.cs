/*
 * Pairs the system-table and tenant-table environments of one database configuration and routes
 * each table to one of them by its system-table flag.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class UpgradeEnvironment : BaseUpgradeEnvironment
    {
        public SchemaUpgradeEnvironment System { get; private set; }
        public SchemaUpgradeEnvironment Tenant { get; private set; }

        public SchemaUpgradeEnvironment ForTable(string tableName)
        {
            if(TableInfo.LookupIsSystemTable(tableName))
            {
                return System;
            }
            return Tenant;
        }

        public SchemaUpgradeEnvironment ForTable(TableInfo table)
        {
            if (table.IsSystemTable)
            {
                return System;
            }
            return Tenant;
        }

        public UpgradeEnvironment(UpgradeDBConfiguration config) : base(config)
        {
            Tenant = new SchemaUpgradeEnvironment(config, false);
            System = new SchemaUpgradeEnvironment(config, true);
        }


        /// <summary>
        /// Both halves are invalidated, so CombinedSchema reflects changes on either side.
        /// </summary>
        public override void InvalidateActualSchema()
        {
            System.InvalidateActualSchema();
            Tenant.InvalidateActualSchema();
        }


        public IList<ForeignKeyInfo> ActualForeignKeys
        {
            get { return CombinedSchema.ForeignKeys; }
        }

        /// <summary>
        /// Builds a new SchemaInfo on every access by copying the system schema and merging the
        /// tenant schema into it, so ActualForeignKeys rebuilds it each time too.
        /// </summary>
        public SchemaInfo CombinedSchema
        {
            get
            {
                SchemaInfo schema = new SchemaInfo(System.ActualSchema);
                schema.Merge(Tenant.ActualSchema);
                return schema;
            }
        }

        /// <summary>
        /// True when the two factories report equal connections, meaning system and tenant tables
        /// share one database.
        /// </summary>
        public bool IsSingleDb
        {
            get { return System.DataHelperFactory.ConnectionsEqual(Tenant.DataHelperFactory); }
        }

        /// <summary>
        /// The engine is taken from the tenant side only.
        /// </summary>
        protected override void SetPersistenceEngine()
        {
            PersistenceEngine = Tenant.DataHelperFactory.UnderlyingDbms;
        }
    }
}
