/*
 * Upgrade phase that backfills package titles in the target tenant schema. Packages without a
 * display_title get the title of their root SCORM object, and then every package's invariant_title
 * is set to the lower-cased display title. Both statements run directly against the target. The
 * phase exits early when the tenant schema is not being upgraded, or when the source
 * ScormRegistration table already has an update_sequence column.
 */
using System;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ValidateScormPackageTitleColumnsPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ValidateScormPackageTitleColumnsPhase));

        public string Name { get { return "Validate Package Titles"; } }

        public void Execute()
        {
            //This only really needs to run if we are upgrading the tenant schema. 
            //  It will not have any effect on the multitenant target schema.
            if (!SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema) return;

            SchemaUpgradeEnvironment sourceEnv = UpgradeFacilities.Instance.Source.Tenant;

            // Both checks look at the source tenant schema. If the ScormRegistration table is
            // missing from the source, the phase runs.
            if(sourceEnv.HasTable("ScormRegistration") && sourceEnv.GetTable("ScormRegistration").HasColumn("update_sequence"))
            {
                Logger.Info("Skipping " + Name + " phase.");
                return;
            }

            String targetSchemaPrefix = ConfigurationManager.GetUpgradeSettings().TargetDatabaseSchema;
            // A configured schema such as "dbo" becomes the prefix "dbo.". A null or empty setting
            // leaves table names unqualified.
            targetSchemaPrefix = String.IsNullOrEmpty(targetSchemaPrefix) ? "" : targetSchemaPrefix + ".";

            var target = UpgradeFacilities.Instance.Target.Tenant.CreateDataHelper();

            // The root object is the one that no hierarchy row names as a child; the LEFT JOIN
            // leaves the soh columns null for it. Objects are matched by both package id and
            // tenant id. Packages that already have a display_title are left alone, and a package
            // with no matching object gets NULL.
            var sql = String.Format("UPDATE {0}ScormPackage\n" +
                                    "SET display_title = (\n\tSELECT\n        title\n      FROM\n        {0}ScormObject obj\n      LEFT JOIN" +
                                    "\n        {0}ScormObjectHierarchy " +
                                    "soh ON\n        soh.child_scorm_object_id = obj.scorm_object_id AND\n        soh.engine_tenant_id = obj.engine_tenant_id" +
                                    "\n      WHERE\n        soh.parent_scorm_object_id IS NULL AND\n        obj.scorm_package_id = " +
                                    "ScormPackage.scorm_package_id AND\n        obj.engine_tenant_id = " + "ScormPackage.engine_tenant_id\n)\n" +
                                    "WHERE display_title IS NULL", targetSchemaPrefix); 

            target.ExecuteSQLNonQuery(sql, new ArrayList());

            // This must run after the backfill so the lowered titles include the newly filled
            // ones. It has no WHERE clause, so it rewrites invariant_title for every package; for
            // example, "Fire Safety" becomes "fire safety".
            sql = String.Format("UPDATE {0}ScormPackage\n" +
                "SET invariant_title = LOWER(display_title)", targetSchemaPrefix);

            target.ExecuteSQLNonQuery(sql, new ArrayList());
        }
    }
}
