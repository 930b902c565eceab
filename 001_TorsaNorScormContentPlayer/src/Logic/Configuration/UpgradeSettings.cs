/*
 * Extends the generated upgrade settings, read at the Upgrade level from a writeable store, with
 * derived flags and defaulting rules for a data upgrade. SetConnectionDefaults fills connection
 * strings, then schemas, then persistence engines. Each step either copies a base value into the
 * source and target values or fills missing target values from source, then copies the target
 * value back into the base value; conflicting combinations throw InvalidOperationException. The
 * SourceDbConfiguration and TargetDbConfiguration getters read these values as they stand, so they
 * show the defaults only after SetConnectionDefaults has run.
 */
using System;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Interface to settings for data upgrade.
    /// </summary>
    public sealed class UpgradeSettings : GeneratedUpgradeConfigurationSettings, IUpgradeSettings, IWriteableUpgradeSettings
    {
        public UpgradeSettings(IWriteableKeyValueStore store) : base(store, ConfigurationSettingsLevel.Upgrade)
        {
        }

        /// <summary>
        /// An empty or null TargetTenant means the upgrade covers all tenants.
        /// </summary>
        public bool IsSingleTenantUpgrade => !string.IsNullOrEmpty(TargetTenant);

        /// <summary>
        /// True only when all four AWS/S3 settings are provided; any one missing disables S3.
        /// </summary>
        public bool S3FileStoreEnabled => IsSettingProvided(AwsSecretIdSettingId)
                                          && IsSettingProvided(AwsSecretKeySettingId)
                                          && IsSettingProvided(S3BucketNameSettingId)
                                          && IsSettingProvided(S3RegionNameSettingId);

        /// <summary>
        /// Both query settings must be provided; one alone does not count.
        /// </summary>
        public bool MigratingFromIntegrationToApi => IsSettingProvided(IntegrationToApiCourseIdQuerySettingId)
                                                     && IsSettingProvided(IntegrationToApiRegistrationIdQuerySettingId);

        /// <summary>
        /// Retrieves (inside an <see cref="XmlDocument"/>) the definition of the upgrade
        /// </summary>
        /// <returns>an XmlDocument object that contains the xml doc that defines the upgrade</returns>
        public XmlDocument UpgradeDefinitionDocument
        {
            get
            {
                // With no definition file configured, the XML embedded as a resource is used; each
                // access parses the XML again and returns a new document.
                if (string.IsNullOrEmpty(UpgradeDefinitionFile))
                {
                    var upgradeDefinitionXml =
                        ResourceUtil.GetResourceFileText("TorsaNor.Engine",
                            "TorsaNor.ScormContentPlayer.Logic.DataAccess.scormengine_migration.xml");

                   return XmlSafety.LoadUntrustedXmlFromString(upgradeDefinitionXml) ;
                                  
                }
                else
                {
                    // A configured path takes precedence over the embedded resource.
                    return XmlSafety.LoadUntrustedXml(UpgradeDefinitionFile);
                }
            }
        }
        
        public UpgradeDBConfiguration SourceDbConfiguration
        {
            get
            {
                // Registration happens on every read of this property when a source helper class
                // name is provided, using the source engine, assembly and class name.
                if (IsSettingProvided(SourceDataHelperClassNameSettingId))
                {
                    DataHelperTypes.RegisterPluginDataHelper(
                        SourceDataPersistenceEngine, 
                        SourceDataHelperAssemblyName,
                        SourceDataHelperClassName);
                }
                // Arguments go tenant connection string first, then system, then engine and
                // schema.
                return new UpgradeDBConfiguration(
                    SourceTenantDatabaseConnectionString, 
                    SourceSystemDatabaseConnectionString, 
                    SourceDataPersistenceEngine,
                    SourceDatabaseSchema);
            }
        }
        
        public UpgradeDBConfiguration TargetDbConfiguration
        {
            get
            {
                // Same pattern as the source getter, but with the target helper, strings, engine
                // and schema.
                if (IsSettingProvided(TargetDataHelperClassNameSettingId))
                {
                    DataHelperTypes.RegisterPluginDataHelper(
                        TargetDataPersistenceEngine, 
                        TargetDataHelperAssemblyName,
                        TargetDataHelperClassName);
                }
                return new UpgradeDBConfiguration(
                    TargetTenantDatabaseConnectionString, 
                    TargetSystemDatabaseConnectionString, 
                    TargetDataPersistenceEngine,
                    TargetDatabaseSchema);
            }
        }

        public void SetConnectionDefaults()
        {
            SetConnectionStringDefaults();
            SetDatabaseSchemaDefaults();
            SetDataPersistenceEngineDefaults();
        }

        private void SetDataPersistenceEngineDefaults()
        {
            // Set the default value to the other engine type(s) (if none are set)
            // And make sure only one vs both type of engine info is set.)
            var dataPersistenceEngineSet = IsSettingProvided(DataPersistenceEngineSettingId);
            var sourceDataPersistenceEngineSet = IsSettingProvided(SourceDataPersistenceEngineSettingId);
            var targetDataPersistenceEngineSet = IsSettingProvided(TargetDataPersistenceEngineSettingId);
            // With a base engine given, neither source nor target may also be given; it is copied
            // to both.
            if (dataPersistenceEngineSet)
            {
                if (sourceDataPersistenceEngineSet || targetDataPersistenceEngineSet)
                {
                    throw new InvalidOperationException(
                        "Cannot set DataPersistenceEngine with SourceDataPersistenceEngine or TargetDataPersistenceEngine");
                }
                SourceDataPersistenceEngine = DataPersistenceEngine;
                TargetDataPersistenceEngine = DataPersistenceEngine;
            }
            else
            {
                // Without a base engine, a source engine is required.
                if (!sourceDataPersistenceEngineSet)
                {
                    throw new InvalidOperationException(
                        "Must set DataPersistenceEngine or SourceDataPersistenceEngine");
                }

                // Example: only SourceDataPersistenceEngine given, so the target takes the source
                // value and the base then takes it too.
                if (!targetDataPersistenceEngineSet)
                {
                    TargetDataPersistenceEngine = SourceDataPersistenceEngine;
                }

                // In this branch, the base engine always ends up equal to the target engine.
                DataPersistenceEngine = TargetDataPersistenceEngine;
            }
        }

        private void SetDatabaseSchemaDefaults()
        {
            // Set the default value to the other engine type(s) (if none are set)
            // And make sure only one vs both type of engine info is set.)
            var databaseSchemaSet = IsSettingProvided(DatabaseSchemaSettingId);
            var sourceDatabaseSchemaSet = IsSettingProvided(SourceDatabaseSchemaSettingId);
            var targetDatabaseSchemaSet = IsSettingProvided(TargetDatabaseSchemaSettingId);

            // A target schema needs a source schema; a source schema rules out a base schema, but
            // a base schema alone is allowed.
            if (targetDatabaseSchemaSet && !sourceDatabaseSchemaSet)
            {
                throw new InvalidOperationException(
                    "Cannot set TargetDatabaseSchema without SourceDatabaseSchema");
            }

            if (sourceDatabaseSchemaSet)
            {
                if (databaseSchemaSet)
                {
                    throw new InvalidOperationException(
                        "Cannot set DatabaseSchema with SourceDatabaseSchema or TargetDatabaseSchema");
                }
            }
            
            // Example: only DatabaseSchema "dbo" given, so source becomes "dbo", target becomes
            // "dbo", and base stays "dbo".
            if (!sourceDatabaseSchemaSet)
            {
                SourceDatabaseSchema = DatabaseSchema;
            }

            
            // Example: source "a" and target "b" given, so both are kept and the base schema
            // becomes "b".
            if (!targetDatabaseSchemaSet)
            {
                TargetDatabaseSchema = SourceDatabaseSchema;
            }
            // Runs in every case, so the base schema always mirrors the target schema afterwards.
            DatabaseSchema = TargetDatabaseSchema;
        }


        private void SetConnectionStringDefaults()
        {
            // Set the default value to the other engine type(s) (if none are set)
            // And make sure only one vs both type of engine info is set.)
            var systemDatabaseConnectionStringSet = IsSettingProvided(SystemDatabaseConnectionStringSettingId);
            var tenantDatabaseConnectionStringSet = IsSettingProvided(TenantDatabaseConnectionStringSettingId);
            var sourceSystemDatabaseConnectionStringSet = IsSettingProvided(SourceSystemDatabaseConnectionStringSettingId);
            var sourceTenantDatabaseConnectionStringSet = IsSettingProvided(SourceTenantDatabaseConnectionStringSettingId);
            var targetSystemDatabaseConnectionStringSet = IsSettingProvided(TargetSystemDatabaseConnectionStringSettingId);
            var targetTenantDatabaseConnectionStringSet = IsSettingProvided(TargetTenantDatabaseConnectionStringSettingId);
           
            // If one of the base engines is set....
            if (systemDatabaseConnectionStringSet || tenantDatabaseConnectionStringSet)
            {
                // Base connection strings exclude all four source and target strings.
                if (sourceSystemDatabaseConnectionStringSet || sourceTenantDatabaseConnectionStringSet
                                                            || targetSystemDatabaseConnectionStringSet
                                                            || targetTenantDatabaseConnectionStringSet)
                {
                    throw new InvalidOperationException(
                        "Cannot set source/target connection strings alongside base connection strings");
                }
                // A tenant string alone is rejected; the system string is the minimum in this
                // branch.
                if (!systemDatabaseConnectionStringSet)
                {
                    throw new InvalidOperationException(
                        "Cannot set TenantDatabaseConnectionString without SystemDatabaseConnectionString");
                }

                // Example: only SystemDatabaseConnectionString "S" given, so tenant becomes "S"
                // and all four source and target strings become "S".
                if (!tenantDatabaseConnectionStringSet)
                {
                    TenantDatabaseConnectionString = SystemDatabaseConnectionString;
                }

                // But no source or target string is set. So we need to put the other engine in them    
                SourceSystemDatabaseConnectionString = SystemDatabaseConnectionString;
                SourceTenantDatabaseConnectionString = TenantDatabaseConnectionString;
                TargetSystemDatabaseConnectionString = SystemDatabaseConnectionString;
                TargetTenantDatabaseConnectionString = TenantDatabaseConnectionString;
            }

            // If no base connection string is set...
            else 
            {
                // Without base strings, the source system string is required.
                if (!IsSettingProvided(SourceSystemDatabaseConnectionStringSettingId)) {
                    throw new InvalidOperationException(
                        "Upgrade must be configured with SourceSystemDatabaseConnectionString");
                }

                // The source tenant string falls back to the source system string.
                if (!sourceTenantDatabaseConnectionStringSet)
                {
                    SourceTenantDatabaseConnectionString = SourceSystemDatabaseConnectionString;
                }
                
                // With no target strings, the targets copy the source pair unchanged.
                if (!targetSystemDatabaseConnectionStringSet && !targetTenantDatabaseConnectionStringSet)
                {
                    TargetSystemDatabaseConnectionString = SourceSystemDatabaseConnectionString;
                    TargetTenantDatabaseConnectionString = SourceTenantDatabaseConnectionString;
                } else {
                    // A target tenant string alone is rejected.
                    if (!targetSystemDatabaseConnectionStringSet) {
                        throw new InvalidOperationException(
                        "Cannot set TargetTenantDatabaseConnectionString without TargetSystemDatabaseConnectionString");
                    }
                    // The tenant strings must be paired: giving a source tenant without a target
                    // tenant, or the reverse, throws.
                    if (sourceTenantDatabaseConnectionStringSet != targetTenantDatabaseConnectionStringSet) {
                        throw new InvalidOperationException(
                        "If setting target connection strings, must set SourceTenantDatabaseConnectionString and TargetTenantDatabaseConnectionString together or not at all.");
                    }
                    // When neither tenant string was given, the target tenant falls back to the
                    // target system string.
                    if (!targetTenantDatabaseConnectionStringSet) {
                        TargetTenantDatabaseConnectionString = TargetSystemDatabaseConnectionString;
                    }
                }

                // As with schemas and engines, the base strings end up mirroring the target
                // strings.
                SystemDatabaseConnectionString = TargetSystemDatabaseConnectionString;
                TenantDatabaseConnectionString = TargetTenantDatabaseConnectionString;
            }   
        }
    }
}
