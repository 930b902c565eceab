/*
 * Converts each source HostedPackage row's registration instancing option into package-level
 * WhenToRestartRegistration setting upserts, working in memory. For each row with a non-empty
 * option, it maps the option text to an enum value. It then looks up the matching package IDs in
 * the source ScormPackage table. One setting upsert per package ID found is appended to the batch
 * payload, which SettingUpsertWriter later writes.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationInstancing {
	public class PrepareSettingUpsertsWorker : AbstractBatchWorker<IList<UpsertOperation>> {
	    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (PrepareSettingUpsertsWorker));

        /// <summary>
        /// Reads from the source's tenant data helper factory, since package IDs are looked up in
        /// the pre-upgrade data.
        /// </summary>
        private DataHelperFactory SourceDataHelperFactory {
            get { return UpgradeFacilities.Instance.Source.Tenant.DataHelperFactory; }
        }

		public override WorkerType Type {
			get { return WorkerType.ProcessesDataInMemory; }
		}

		public override void ProcessBatch(Batch<IList<UpsertOperation>> batch) {
            foreach (var row in batch.SourceRows) {
                // The tenant ID comes from the row's AppId tenant name, so every upsert made from
                // this row belongs to that tenant.
                var tenantId = UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(row.GetString("AppId"));
                var whenToRestartRegistrationAsString = row.GetNullableString("registration_instancing_option");

                // Rows with a null or empty option add nothing to the payload.
                if (!string.IsNullOrEmpty(whenToRestartRegistrationAsString)) {
                    var configValueAsString = GetWhenToRestartRegistrationValue(whenToRestartRegistrationAsString);
                    // The setting value is stored as the text of the number EnumUtil.OrdinalValue
                    // returns for the mapped enum value.
                    var whenToRestartRegistrationValue = EnumUtil.OrdinalValue(configValueAsString);

                    // Zero matches leave this row without upserts, and GetAllPackageIds reports a
                    // warning in that case. Several matches give each package its own upsert.
                    var packageIds = GetAllPackageIds(row);
                    foreach (var packageId in packageIds) {
                        var upsert = SqlConfigurationRepository.GetSettingUpsert(LwsRegistrationInstancingPhase.TargetSettingTable, tenantId,
                                ConfigurationLevel.Package, packageId,
                                "WhenToRestartRegistration", whenToRestartRegistrationValue.ToString());

                        batch.Payload.Add(upsert);
                    }
                }
			}
		}
        
        /// <summary>
        /// Matching ignores case, so "passed" and "PASSED" both map to the SATISFIED variant. The
        /// mapping has six recognized options.
        /// </summary>
        private static RegistrationInstanceIncrementTimingValue GetWhenToRestartRegistrationValue(String lwsName) {
            switch (lwsName.ToUpperInvariant()) {
                case "NEVER":
                    return RegistrationInstanceIncrementTimingValue.NEVER;
                case "INCOMPLETE":
                    return RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS;
                case "COMPLETE":
                    return RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS;
                case "FAILED":
                    return RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS;
                case "PASSED":
                    return RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS;
                case "ALWAYS":
                    return RegistrationInstanceIncrementTimingValue.WHEN_NEWER_PACKAGE_VERSION_EXISTS;
            }
            // Any other text throws and stops processing of the batch the row belongs to.
            throw new Exception("Unrecognized LWS registration instancing value: " + lwsName);
        }

        /// <summary>
        /// Queries the source ScormPackage table by the row's AppId and CourseId and returns each
        /// match's scorm_package_id. A match count of zero yields an empty array after a warning is
        /// logged and reported.
        /// </summary>
        private string[] GetAllPackageIds(DbRow row) {
            var helper = SimpleQueryHelper.GetRawQueryHelper(SourceDataHelperFactory, "ScormPackage");
            IList<SPParam> queryParams = new List<SPParam>();
            var app_id = row.GetString("AppId");
            var packageId = row.GetString("CourseId");

            queryParams.Add(new SPParam("app_id", app_id, SPParamType.VARCHAR));
            queryParams.Add(new SPParam("package_id", packageId, SPParamType.VARCHAR));

            var resultRows = helper.Query(queryParams, new[] { "scorm_package_id" });
                
            if (resultRows.Length == 0) {
                var warning = string.Format("Found no rows corresponding to app_id {0} package_id {1}; registration instancing info not copied.", app_id, packageId);
                Logger.Warning(warning);
                UpgradeFacilities.Instance.ReportWarning(warning);
            }
                
            var packageIds = new string[resultRows.Length];
            for (int i = 0; i < resultRows.Length; i++) {
                packageIds[i] = resultRows[i].GetString("scorm_package_id");
            }

            return packageIds;
        }
	}
}
