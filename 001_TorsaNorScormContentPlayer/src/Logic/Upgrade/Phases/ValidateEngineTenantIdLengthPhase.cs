/*
 * Upgrade phase that compares the configured TenantIdLength with the byte size of the integer type
 * of engine_tenant_id in the source system database's EngineTenant table. A smaller configured
 * size stops the upgrade, and a larger one only reports a warning. Equal sizes, or a missing
 * EngineTenant table, pass silently.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ValidateEngineTenantIdLengthPhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Validate Engine Tenant ID Length"; }
        }

        public void Execute()
        {
            IBaseSettings settings = ConfigurationManager.GetBaseSettings();

            SchemaInfo schema = UpgradeFacilities.Instance.Source.System.ActualSchema;
            if (!schema.HasTable("EngineTenant"))
            {
                //engine tenant table doesn't exist yet, we're upgrading from before identity data was in engine
                return;
            }
            
            SPParamType existingLength = schema.GetTable("EngineTenant").GetColumn("engine_tenant_id").ParamType;
            // TenantIdLength is compared in bytes; for example, a 4-byte existing type with 8
            // configured takes the warning branch, and with 2 configured it stops.
            int existingLengthInBytes = SPParamTypeHelper.GetIntegerSizeInBytes(existingLength);

            if (settings.TenantIdLength < existingLengthInBytes)
            {
                // The configured length is converted back to an SPParamType only so the message
                // can name both types.
                SPParamType configuredLength = SPParamTypeHelper.GetIntegerType(settings.TenantIdLength);
                UpgradeFacilities.Instance.StopForError("Existing tables have a tenant ID type of {0}, but a type of {1} is configured. Did you forget to add {2} to your configuration file?",
                                                        existingLength,
                                                        configuredLength,
                                                        "TenantIdLength");   
            }
            else if (settings.TenantIdLength > existingLengthInBytes)
            {
                SPParamType configuredLength = SPParamTypeHelper.GetIntegerType(settings.TenantIdLength);
                UpgradeFacilities.Instance.ReportWarning("Existing tables have a tenant ID type of {0}, but a type of {1} is configured. We're going to continue, since this change will not result in any data loss, but please ensure that the difference in datatypes is intended.",
                                                        existingLength,
                                                        configuredLength);
            }
        }
    }
}
