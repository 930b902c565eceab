/*
 * Retrieves the stored launch parameters for an LTI course or registration. It reads the
 * parameters JSON and id of the package's ScormObject row within the tenant. Registrations resolve
 * to their package first, and results exist only when exactly one object row matches. For LTI 1.1,
 * a stored connector_id is replaced by a key and shared secret fetched from that connector's
 * plugin. For LTI 1.3, the object id is added as ResourceLinkId.
 */
using System.Collections;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    public class LtiLinkStorage
    {

        public const string KEY = "key";
        public const string SHARED_SECERT = "shared_secret";
        public const string CONNECTOR_ID = "connector_id";

        /// <summary>
        /// Returns the key and shared secret as a two-element array in that order, or null when no
        /// single object row was found.
        /// </summary>
        public static string[] RetrieveCredentialsForLtiReg(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig, LearningStandard learningStandard)
        {
            var retrieveParametersForLtiReg = RetrieveParametersForLtiReg(externalRegId, externalConfig, learningStandard);
            if (retrieveParametersForLtiReg != null)
                return new string[] {
                    retrieveParametersForLtiReg[KEY].ToString(),
                    retrieveParametersForLtiReg[SHARED_SECERT].ToString()
                };

            return null;
        }

        public static IDictionary RetrieveParametersForLtiReg(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig, LearningStandard learningStandard)
        {
            ExternalPackageId externalPackageId = externalRegId.GetExternalPackageId(externalConfig);
            return RetrieveParametersForLtiCourse(externalPackageId, externalConfig, learningStandard);
        }

        /// <summary>
        /// Returns null when the package has zero or several ScormObject rows in this tenant.
        /// </summary>
        public static IDictionary RetrieveParametersForLtiCourse(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, LearningStandard learningStandard)
        {
            IDataHelper dh = externalConfig.CreateDataHelper();

            string scormPackageId = externalPackageId.GetScormPackageId(externalConfig);
            ArrayList queryParams = new ArrayList();
            queryParams.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
            queryParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            string sql = @"
                SELECT parameters, scorm_object_id FROM ScormObject
                WHERE scorm_package_id=@scorm_package_id AND
                engine_tenant_id=@engine_tenant_id
            ";

            DbRow[] scoRows = dh.ExecuteSQLReturnDbRows(sql, queryParams);
            if(scoRows.Length == 1){
                // Column 0 is the parameters JSON and column 1 is scorm_object_id, following the
                // SELECT order above.
                string json =  scoRows[0].GetNullableString(0);
                JsonConverter converter = new JsonConverter();
                IDictionary jsonConvertedDictionary = converter.DeserializeJSONToMap(json);
                // Credentials are fetched only for LTI 1.1 parameter sets that name a connector;
                // other sets are returned as stored.
                if(jsonConvertedDictionary.Contains(CONNECTOR_ID) && learningStandard.IsLti11())
                {
                    jsonConvertedDictionary = AppendConnectorCredentials(jsonConvertedDictionary[CONNECTOR_ID].ToString(), jsonConvertedDictionary, externalConfig);
                }

                if (learningStandard.IsLti13())
                {
                    string scormObjectId = scoRows[0].GetString(1);
                    jsonConvertedDictionary.Add("ResourceLinkId", scormObjectId);
                }

                return jsonConvertedDictionary;
            }
            return null;
        }

        /// <summary>
        /// Loads the connector plugin configured under connectorId and adds its first two
        /// credentials as key and shared secret. It then removes connector_id, so callers receive
        /// the credentials instead of the connector reference.
        /// </summary>
        private static IDictionary AppendConnectorCredentials(string connectorId, IDictionary  parameters, ExternalConfiguration config)
        {
            ILtiCredentialsContentConnector connector = EnginePluginManager.GetPluginInstance<ILtiCredentialsContentConnector>(typeof(ILtiCredentialsContentConnector), new PluginConfigurationRepository(config), connectorId, config);
            string[] credentials = connector.FetchCredentials();
            parameters.Add(KEY, credentials[0]);
            parameters.Add(SHARED_SECERT, credentials[1]);
            parameters.Remove(CONNECTOR_ID);
            return parameters;
        }
    }
}
