/*
 * Upgrade batch worker that turns each source registration's results-postback settings into
 * registration-level configuration upserts in the target database. ProcessBatch hands every source
 * row to AddPostbackSettingsToBatch. That method skips rows with no postback URL, resolves the
 * tenant id from the row's AppId, and looks up the matching target scorm_registration_id. It then
 * appends upserts for the URL, credentials and auth type to the batch payload. Forms
 * authentication is not stored as a setting; instead a one-time warning is reported, tracked by a
 * static flag shared by all worker instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationConfiguration
{
    public class LwsRegistrationConfigurationWorker : AbstractBatchWorker<IList<UpsertOperation>>
    {
        /// <summary>
        /// Read from UpgradeFacilities when the worker is constructed, so the upgrade facilities
        /// must already be set up. It supplies both the schema prefix and the data helper for the
        /// lookup query.
        /// </summary>
        private readonly DataHelperFactory TargetDataHelperFactory = UpgradeFacilities.Instance.Target.Tenant.DataHelperFactory;
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (LwsRegistrationConfigurationWorker));

        /// <summary>
        /// Static, so the forms-auth warning is reported at most once per process, however many
        /// batches or worker instances run.
        /// </summary>
        private static bool usingFormAuth = false;
        private static readonly string usingFormAuthWarning = string.Format(
            "Since you are using forms auth with your registration rollup postback, you should add the setting \"{0}\"" +
            "with the value \"form\"  to your Engine configuration file after upgrading.",
            "ApiRollupRegistrationAuthType");

        /// <summary>
        /// The worker is classed as reading from the target database because it queries
        /// ScormRegistration there while building upserts.
        /// </summary>
        public override WorkerType Type
        {
            get { return WorkerType.ReadsFromTargetDatabase; }
        }

        public override void ProcessBatch(Batch<IList<UpsertOperation>> batch)
        {
            foreach (DbRow row in batch.SourceRows)
            {
                AddPostbackSettingsToBatch(batch, row);
            }
        }

        private void AddPostbackSettingsToBatch(Batch<IList<UpsertOperation>> batch,  DbRow row)
        {
            string resultsPostbackUrl = row.GetNullableString("ResultsPostBackUrl");
            // A row without a postback URL produces no settings at all, even if its login or
            // auth-type columns are set.
            if (resultsPostbackUrl == null)
            {
                return;
            }
            
            string registrationId = row.GetNullableString("registrationId");
            ApiExternalRegistrationId ext = new ApiExternalRegistrationId();
            ext.ApiRegistrationId = registrationId;
            ApiExternalConfiguration config = new ApiExternalConfiguration();
            config.EngineTenantName = row.GetString("AppId");
            // The tenant name from AppId is mapped to the numeric engine_tenant_id. That id scopes
            // both the lookup query and every setting written below.
            int engineTenantId = UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(config.EngineTenantName);

            // Several target registrations can share an API registration id within a tenant.
            // Ordering by instance_id descending makes row 0 the newest instance, and only that
            // registration receives the settings.
            string query = "SELECT scorm_registration_id\n" +
                           "FROM " + TargetDataHelperFactory.SchemaPrefix + "ScormRegistration reg\n" +
                           "WHERE api_registration_id = @api_registration_id\n" +
                           "AND engine_tenant_id = @engine_tenant_id\n" +
                            "ORDER BY instance_id DESC\n";
            IDataHelper dataAccessorType = TargetDataHelperFactory.CreateDataHelper();

            ArrayList parameterList = new ArrayList();
            parameterList.Add(new SPParam("api_registration_id", registrationId));
            parameterList.Add(new SPParam("engine_tenant_id", engineTenantId));

            DbRow[] settingRows = dataAccessorType.ExecuteSQLReturnDbRows(query, parameterList);
            var scormRegistrationId = settingRows[0].GetString("scorm_registration_id");
            batch.Payload.Add(SqlConfigurationRepository.GetSettingUpsert("SystemProperties", engineTenantId, 
                ConfigurationLevel.Registration, scormRegistrationId, "ApiRollupRegistrationPostBackUrl", resultsPostbackUrl));

            var postbackLoginName = row.GetNullableString("ResultsPostBackLoginName");
            var postbackLoginPassword = row.GetNullableString("ResultsPostBackLoginPassword");
            var postBackAuthType = row.GetNullableString("ResultsPostBackAuthType");

            // Credentials are written only as a pair. A null login name, or a null or empty
            // password, writes neither. An empty but non-null login name with a password still
            // passes.
            if (postbackLoginName != null && !string.IsNullOrEmpty(postbackLoginPassword))
            {
                batch.Payload.Add(SqlConfigurationRepository.GetSettingUpsert("SystemProperties", engineTenantId, 
                    ConfigurationLevel.Registration, scormRegistrationId, "ApiRollupRegistrationAuthUser", postbackLoginName));

                batch.Payload.Add(SqlConfigurationRepository.GetSettingUpsert("SystemProperties", engineTenantId, 
                    ConfigurationLevel.Registration, scormRegistrationId, "ApiRollupRegistrationAuthPassword", postbackLoginPassword));

                // The warning is raised only when credentials were present and the type is "form".
                // The type itself is never upserted below.
                if ("form".Equals(postBackAuthType))
                {
                    IsUsingFormAuth();
                }
            }

            // Any other non-null type, for example "basic", is stored whether or not credentials
            // were present. The comparison is case-sensitive, so "Form" would be stored as a
            // setting.
            if (postBackAuthType != null && !postBackAuthType.Equals("form"))
            {
                batch.Payload.Add(SqlConfigurationRepository.GetSettingUpsert("SystemProperties", engineTenantId,
                    ConfigurationLevel.Registration, scormRegistrationId, "ApiRollupRegistrationAuthType", postBackAuthType));
            }
        }

        /// <summary>
        /// Only the first call reports the warning and sets the flag; later calls do nothing.
        /// </summary>
        private void IsUsingFormAuth()
        {
            if (!usingFormAuth)
            {
                UpgradeFacilities.Instance.ReportWarning(usingFormAuthWarning);
                usingFormAuth = true;
            }
        }
    }
}
