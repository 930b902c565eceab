/*
 * Reads and writes dispatch rows for one tenant at a time in the Dispatch table, joining
 * DispatchDestination and ScormPackage whenever a full Dispatch or a page of dispatch schemas is
 * built. Every query takes the schema prefix from the base settings at call time and binds its
 * values as named parameters. GetDispatchFromDbRow is the single place where a row becomes a
 * Dispatch, so every query that feeds it must select the same dispatch, destination and package
 * columns. Deletes remove the matching dispatch registrations first and then the dispatch rows,
 * inside one transaction. Saves run in serializable transactions around an upsert keyed on tenant
 * and API id, and registration counts are changed or summed by single SQL statements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.v2.Models;

using com.torsanor.scormengine.dispatch.model;

using DispatchListSchema = TorsaNor.Engine.api.model.DispatchListSchema;
using DispatchIdSchema = TorsaNor.Engine.api.model.DispatchIdSchema;
namespace com.torsanor.scormengine.dispatch.db
{
    public class DispatchDAO : ApiDataObject
    {
        /// <summary>
        /// Shared instance. Save reaches the base Exists check through it, the same way this class
        /// calls DispatchRegistrationDAO.Instance and DestinationDAO.Instance.
        /// </summary>
        public static readonly DispatchDAO Instance = new DispatchDAO();

        /// <summary>
        /// Maps one joined row to a Dispatch. The API id and the tenant name come from the caller
        /// because some queries do not select them; every other field is read by column name from
        /// the row.
        /// </summary>
        private static Dispatch GetDispatchFromDbRow(DbRow data, string tenantName, string apiId)
        {
            Dispatch value = new Dispatch();
            value.ApiId = apiId;
            value.DatabaseId = data.GetString("dispatch_id");
            value.DestinationId = data.GetString("destination_api_id");

            // The course id is parsed from the whole row as a dictionary, so the caller's SELECT
            // must contain the package columns that BuildColumnNames produced from the same field
            // list. Every caller here builds that list from VersionId.
            value.CourseId = Implementation.GetExternalPackageIdObject();
            value.CourseId.ParseFromDictionary(data.ToIDictionary(), true);

            value.DispatchVersion = data.GetInt("dispatch_version");
            value.LaunchSecret = data.GetString("launch_secret");
            value.Enabled = data.GetBoolean("enabled");
            value.AllowNewRegistrations = data.GetBoolean("allow_new_registrations");
            value.Instanced = data.GetBoolean("instanced");
            value.RegistrationCount = data.GetInt("registration_count");
            value.RegistrationCap = data.GetInt("registration_cap");
            value.ResetCountDt = data.GetNullableDateTime("reset_count_dt");
            value.ExpirationDate = data.GetNullableDateTime("expiration_dt");

            // A NULL external_config is parsed as an empty string. The tenant name is passed in
            // because the config is stored tenantless (see CreateTenantlessCopy in
            // SaveImplementation and UpdateExistingDispatch), so parsing is what attaches the
            // tenant again.
            string externalConfigString = data.GetNullableString("external_config") ?? "";
            value.ExternalConfig = ExternalIdHelper.ParseExternalConfiguration(externalConfigString, tenantName);

            return value;
        }

        /// <summary>
        /// Looks a dispatch up by API id alone, with no tenant argument or tenant filter. The
        /// tenant name needed for the config parse is read from the EngineTenant join instead of
        /// being passed in.
        /// </summary>
        public Dispatch LookUpLwsDispatchByApiId(IDataHelper dataHelper, String apiId)
        {
            ArrayList fieldNames = new ArrayList();
            fieldNames.Add("VersionId");

            string columnNames = Implementation.GetExternalPackageIdObject().BuildColumnNames("pkg", fieldNames);

            ArrayList parameters = new ArrayList();
            parameters.Add(
                    new SPParam("dispatch_api_id", apiId)
                );

            // The marker line at the top of the SQL is part of the text sent to the database. {0}
            // receives the package column list and {1} the schema prefix, which is repeated for
            // every joined table.
            string sqlQuery = string.Format(@"
-- TenantSafetyChecker:NoValidation
            SELECT disp.dispatch_id, disp.dispatch_version, disp.launch_secret, disp.enabled,
                disp.allow_new_registrations, disp.instanced, disp.registration_count, disp.registration_cap,
                disp.reset_count_dt, disp.expiration_dt, disp.external_config, dest.destination_api_id,
                et.tenant_name,
                {0}
            FROM {1}Dispatch disp
            INNER JOIN {1}DispatchDestination dest
                ON disp.dispatch_destination_id = dest.dispatch_destination_id
                AND disp.engine_tenant_id = dest.engine_tenant_id
            INNER JOIN {1}ScormPackage pkg
                ON disp.scorm_package_id = pkg.scorm_package_id
                AND disp.engine_tenant_id = pkg.engine_tenant_id
            INNER JOIN {1}EngineTenant et
                ON disp.engine_tenant_id = et.engine_tenant_id
            WHERE disp.dispatch_api_id = @dispatch_api_id",
                columnNames,
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters);
            // The row-count check runs before rows[0] is read. The API id is given to it for its
            // message, and ValidationMessageType supplies "dispatches".
            DispatchValidationHelper.ValidateExactlyOneRow(rows, ValidationMessageType, apiId, true);
            return GetDispatchFromDbRow(rows[0], rows[0].GetString("tenant_name"), apiId);
        }

        /// <summary>
        /// Tenant-scoped form of the lookup above. It uses the same select without tenant_name,
        /// filters on both API id and tenant id, and takes the tenant name from the Tenant
        /// argument.
        /// </summary>
        public Dispatch LookupByApiId(IDataHelper dataHelper, Tenant tenant, string apiId)
        {
            ArrayList fieldNames = new ArrayList();
            fieldNames.Add("VersionId");

            string columnNames = Implementation.GetExternalPackageIdObject().BuildColumnNames("pkg", fieldNames);
            ArrayList parameters = GetSPParamListForApiId(apiId, tenant.Id);
            string sqlQuery = string.Format(@"
            SELECT disp.dispatch_id, disp.dispatch_version, disp.launch_secret, disp.enabled,
                disp.allow_new_registrations, disp.instanced, disp.registration_count, disp.registration_cap,
                disp.reset_count_dt, disp.expiration_dt, disp.external_config, dest.destination_api_id,
                {0}
            FROM {1}Dispatch disp
            INNER JOIN {1}DispatchDestination dest
                ON disp.dispatch_destination_id = dest.dispatch_destination_id
                AND disp.engine_tenant_id = dest.engine_tenant_id
            INNER JOIN {1}ScormPackage pkg
                ON disp.scorm_package_id = pkg.scorm_package_id
                AND disp.engine_tenant_id = pkg.engine_tenant_id
            WHERE disp.dispatch_api_id = @dispatch_api_id
                AND disp.engine_tenant_id = @engine_tenant_id",
                columnNames,
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters);
            DispatchValidationHelper.ValidateExactlyOneRow(rows, ValidationMessageType, apiId, true);
            return GetDispatchFromDbRow(rows[0], tenant.Name, apiId);
        }

        /// <summary>
        /// Reads the API ids of the destination's dispatches in one query and then loads each one
        /// through LookupByApiId. A destination with n dispatches therefore costs n + 1 queries,
        /// and each item goes through the same row check and mapping as a single lookup. A
        /// destination with no dispatches gives an empty list.
        /// </summary>
        public IList<Dispatch> LookupByDestination(IDataHelper dataHelper, Tenant tenant, Destination destination)
        {
            ArrayList parameters = new ArrayList();
            // destination.DatabaseId is the internal key compared with dispatch_destination_id,
            // not the destination's API id.
            parameters.Add(new EngineSPParam("@dispatch_destination_id", destination.DatabaseId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenant.Id));

            string sqlQuery = string.Format(@"
            SELECT dispatch_api_id FROM {0}Dispatch
            WHERE dispatch_destination_id = @dispatch_destination_id
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters);
            IList<Dispatch> results = new List<Dispatch>(rows.Length);
            foreach (var row in rows)
            {
                var apiId = row.GetString("dispatch_api_id");
                results.Add(LookupByApiId(dataHelper, tenant, apiId));
            }

            return results;
        }

        /// <summary>
        /// Deletes every dispatch of one package within the tenant, together with those dispatches'
        /// registrations.
        /// </summary>
        public void DeleteByScormPackageId(IDataHelper dataHelper, int tenantId, string scormPackageId)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            var sql = string.Format(@"
            DELETE FROM {0}Dispatch
            WHERE scorm_package_id = @scorm_package_id
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            // Registrations are deleted before the dispatch rows they belong to. Commit is reached
            // only if both statements return without throwing; otherwise the transaction object is
            // disposed without a commit.
            using (var trans = new DataHelperTransaction(dataHelper))
            {
                DispatchRegistrationDAO.Instance.DeleteByScormPackageId(dataHelper, tenantId, scormPackageId);
                dataHelper.ExecuteSQLNonQuery(sql, parameters);
                trans.Commit();
            }
        }

        /// <summary>
        /// Deletes every dispatch of a destination, identified by its API id, along with their
        /// registrations.
        /// </summary>
        public void DeleteByDestinationId(IDataHelper dataHelper, int tenantId, string destinationId)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@destination_api_id", destinationId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            string sqlQuery;
            // ShouldUseJoinsOnDelete chooses between two SQL forms with the same intent: a
            // multi-table DELETE with a join, or a subquery that resolves the destination's
            // internal id. Both forms limit the dispatch and destination rows to the same tenant.
            if (ShouldUseJoinsOnDelete(dataHelper))
            {
                sqlQuery = string.Format(@"
                DELETE disp FROM {0}Dispatch disp
                INNER JOIN {0}DispatchDestination dest
                    ON disp.dispatch_destination_id = dest.dispatch_destination_id
                    AND disp.engine_tenant_id = dest.engine_tenant_id
                WHERE dest.destination_api_id = @destination_api_id
                    AND dest.engine_tenant_id = @engine_tenant_id",
                    ConfigurationManager.GetBaseSettings().SchemaPrefix);
            }
            else
            {
                // Because of =, the subquery must return at most one dispatch_destination_id for
                // the API id and tenant. If it returns none, no dispatch row matches and nothing
                // is deleted.
                sqlQuery = string.Format(@"
                DELETE FROM {0}Dispatch
                WHERE dispatch_destination_id = (
                    SELECT dispatch_destination_id FROM {0}DispatchDestination
                    WHERE destination_api_id = @destination_api_id
                        AND engine_tenant_id = @engine_tenant_id)
                    AND engine_tenant_id = @engine_tenant_id",
                    ConfigurationManager.GetBaseSettings().SchemaPrefix);
            }

            // The destination's registrations go first, in the same transaction as the dispatch
            // delete.
            using (var trans = new DataHelperTransaction(dataHelper))
            {
                DispatchRegistrationDAO.Instance.DeleteByDestinationId(dataHelper, tenantId, destinationId);
                dataHelper.ExecuteSQLNonQuery(sqlQuery, parameters);
                trans.Commit();
            }
        }

        /// <summary>
        /// Removes the dispatch's registrations and then its own row through the base
        /// DeleteRowForApiId, both in one transaction.
        /// </summary>
        public override void DeleteByApiId(IDataHelper dataHelper, int tenantId, string apiId)
        {
            using (var trans = new DataHelperTransaction(dataHelper))
            {
                DispatchRegistrationDAO.Instance.DeleteByDispatchId(dataHelper, tenantId, apiId);
                DeleteRowForApiId(dataHelper, tenantId, apiId);
                trans.Commit();
            }
        }

        /// <summary>
        /// Deletes everything for the tenant: all dispatch registrations first, then all dispatch
        /// rows through the base DeleteAll, committed together.
        /// </summary>
        public override void DeleteAll(IDataHelper dataHelper, int tenantId)
        {
            using (var trans = new DataHelperTransaction(dataHelper))
            {
                DispatchRegistrationDAO.Instance.DeleteAll(dataHelper, tenantId);
                base.DeleteAll(dataHelper, tenantId);
                trans.Commit();
            }
        }

        /// <summary>
        /// Returns the stored counter and the time it was last reset, after checking that exactly
        /// one dispatch matches.
        /// </summary>
        public DispatchRegistrationCountSchema GetRegistrationCount(IDataHelper dataHelper, int tenantId, string dispatchId)
        {
            ArrayList parameters = GetSPParamListForApiId(dispatchId, tenantId);
            var sqlQuery = string.Format(@"
            SELECT registration_count, reset_count_dt
            FROM {0}Dispatch
            WHERE dispatch_api_id = @dispatch_api_id
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters);
            DispatchValidationHelper.ValidateExactlyOneRow(rows, ValidationMessageType, dispatchId, true);
            var countObject = new DispatchRegistrationCountSchema();
            countObject.RegistrationCount = rows[0].GetInt("registration_count");
            var tmpDate = rows[0].GetNullableDateTime("reset_count_dt");
            // The NullDateTime sentinel that stands for a NULL column becomes a null string. Any
            // other value is converted to UTC and formatted with milliseconds and a trailing Z,
            // the text form that SwaggerDateHelper is given.
            string sqlDateString = tmpDate.Equals(NullConstants.NullDateTime) ? null : tmpDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            countObject.LastResetDate = SwaggerDateHelper.GetApiDateTime(sqlDateString);
            return countObject;
        }

        /// <summary>
        /// Sums registration_count over all dispatches of a destination, and throws
        /// NotFoundException when the destination itself does not exist for the tenant.
        /// </summary>
        public int GetRegistrationCountByDestinationId(IDataHelper dataHelper, int tenantId, string destinationId)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@destination_api_id", destinationId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            // The RIGHT JOIN keeps the destination row even when it has no dispatches. Example:
            // three dispatches with counts 5, 0 and 2 give dest_exists 3 and reg_count 7. A
            // destination with no dispatches gives one joined row with NULL dispatch columns, so
            // dest_exists is 1 and COALESCE turns the NULL sum into 0. An unknown destination
            // leaves no rows to aggregate, so the single result row has dest_exists 0.
            var sqlQuery = string.Format(@"
            SELECT COUNT(dest.dispatch_destination_id) AS dest_exists, COALESCE(SUM(registration_count), 0) AS reg_count
            FROM {0}Dispatch disp
            RIGHT JOIN {0}DispatchDestination dest
                ON disp.dispatch_destination_id = dest.dispatch_destination_id
                AND disp.engine_tenant_id = dest.engine_tenant_id
            WHERE dest.destination_api_id = @destination_api_id
                AND dest.engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters);

            // A count of 0 can only come from a missing destination. A destination with no
            // dispatches returns 0 here instead of throwing.
            if (rows[0].GetInt("dest_exists") == 0)
            {
                var notFoundMsg = string.Format("No destinations found with ID: {0}", destinationId);
                throw new NotFoundException(notFoundMsg);
            }
            return rows[0].GetInt("reg_count");
        }

        /// <summary>
        /// Sets the counter to zero and stamps reset_count_dt with the current UTC time. The
        /// affected-row count is not read, so an unknown dispatch id changes nothing and raises
        /// nothing.
        /// </summary>
        public void ResetRegistrationCount(IDataHelper dataHelper, int tenantId, string dispatchId)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@reset_count_dt", DateTime.UtcNow));
            parameters.Add(new EngineSPParam("@dispatch_api_id", dispatchId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            var sqlQuery = string.Format(@"
            UPDATE {0}Dispatch
            SET registration_count = 0, reset_count_dt = @reset_count_dt
            WHERE dispatch_api_id = @dispatch_api_id
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            dataHelper.ExecuteSQLNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// Applies the same reset to every dispatch of one destination. The timestamp is taken once
        /// before the statement runs, so all affected rows get the same value.
        /// </summary>
        public void ResetRegistrationCountByDestinationId(IDataHelper dataHelper, int tenantId, string destinationId)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@reset_count_dt", DateTime.UtcNow));
            parameters.Add(new EngineSPParam("@destination_api_id", destinationId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            var sqlQuery = string.Format(@"
            UPDATE {0}Dispatch SET registration_count = 0, reset_count_dt = @reset_count_dt
            WHERE dispatch_destination_id = (
                SELECT dispatch_destination_id FROM {0}DispatchDestination
                WHERE destination_api_id = @destination_api_id
                    AND engine_tenant_id = @engine_tenant_id)
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            dataHelper.ExecuteSQLNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// The cap test and the increment happen in one UPDATE, so no separate read exists for
        /// another call to slip in between. A cap of 0 means no cap. Example: with cap 10 and count
        /// 9 the row becomes 10; the next call finds 10 not below 10, matches no row and throws
        /// DispatchClosedException.
        /// </summary>
        public void IncrementRegistrationCount(IDataHelper dataHelper, int tenantId, string dispatchId)
        {
            ArrayList parameters = GetSPParamListForApiId(dispatchId, tenantId);
            string sqlQuery = string.Format(@"
            UPDATE {0}Dispatch
            SET registration_count = registration_count + 1
            WHERE dispatch_api_id = @dispatch_api_id
                AND engine_tenant_id = @engine_tenant_id
                AND allow_new_registrations = 1
                AND (registration_cap = 0 OR registration_count < registration_cap)",
            ConfigurationManager.GetBaseSettings().SchemaPrefix);

            int rowsEffected = dataHelper.ExecuteSQLNonQuery(sqlQuery, parameters);

            // Zero affected rows also results from an unknown dispatch id, a different tenant or
            // allow_new_registrations being off. All of these raise the same exception.
            if (rowsEffected == 0) {
                throw new DispatchClosedException();
            }
        }

        /// <summary>
        /// Reads only the enabled flag, with the same exactly-one-row check as the full lookups.
        /// </summary>
        public bool GetEnabled(IDataHelper dataHelper, int tenantId, string dispatchId)
        {
            ArrayList parameters = GetSPParamListForApiId(dispatchId, tenantId);
            var sqlQuery = string.Format(@"
            SELECT enabled FROM {0}Dispatch
            WHERE dispatch_api_id = @dispatch_api_id
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters);
            DispatchValidationHelper.ValidateExactlyOneRow(rows, ValidationMessageType, dispatchId, true);
            return rows[0].GetBoolean("enabled");
        }

        /// <summary>
        /// Sets the flag on one dispatch. No affected-row check is made, so an unknown id does
        /// nothing.
        /// </summary>
        public void UpdateEnabled(IDataHelper dataHelper, int tenantId, string dispatchId, bool value)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@enabled", value));
            parameters.Add(new EngineSPParam("@dispatch_api_id", dispatchId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            var sqlQuery = string.Format(@"
            UPDATE {0}Dispatch
            SET enabled = @enabled
            WHERE dispatch_api_id = @dispatch_api_id
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            dataHelper.ExecuteSQLNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// Sets enabled on every dispatch of the destination. The destination's internal id is
        /// resolved by the same tenant-scoped subquery used by the reset and the subquery form of
        /// the delete.
        /// </summary>
        public void UpdateEnabledByDestinationId(IDataHelper dataHelper, int tenantId, string destinationId, bool value)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@enabled", value));
            parameters.Add(new EngineSPParam("@destination_api_id", destinationId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            var sqlQuery = string.Format(@"
            UPDATE {0}Dispatch
            SET enabled = @enabled
            WHERE dispatch_destination_id = (
                SELECT dispatch_destination_id FROM {0}DispatchDestination
                WHERE destination_api_id = @destination_api_id
                    AND engine_tenant_id = @engine_tenant_id)
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);
            dataHelper.ExecuteSQLNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// Sets the instanced flag on every dispatch of the destination, resolving the destination
        /// the same way as UpdateEnabledByDestinationId.
        /// </summary>
        public void UpdateRegistrationInstancingEnabledByDestinationId(IDataHelper dataHelper, int tenantId, string destinationId, bool value)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@instanced", value));
            parameters.Add(new EngineSPParam("@destination_api_id", destinationId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            var sqlQuery = string.Format(@"
            UPDATE {0}Dispatch
            SET instanced = @instanced
            WHERE dispatch_destination_id = (
                SELECT dispatch_destination_id FROM {0}DispatchDestination
                WHERE destination_api_id = @destination_api_id
                    AND engine_tenant_id = @engine_tenant_id)
                AND engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix);

            dataHelper.ExecuteSQLNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// Saves the list with createOnly off, so existing dispatches are updated.
        /// </summary>
        public void SaveList(IDataHelper dataHelper, int tenantId, IList<Dispatch> dispatches)
        {
            SaveList(dataHelper, tenantId, dispatches, false);
        }

        /// <summary>
        /// One serializable transaction covers the whole list. If any dispatch throws, for example
        /// a duplicate id when createOnly is set, the loop exits before Commit is reached.
        /// </summary>
        public void SaveList(IDataHelper dataHelper, int tenantId, IList<Dispatch> dispatches, bool createOnly)
        {
            using (var trans = new DataHelperTransaction(dataHelper, TransactionType.Serializable))
            {
                foreach (var dispatch in dispatches)
                {
                    Save(dataHelper, tenantId, dispatch, createOnly);
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Partial update: only fields the caller set (non-null) become parameters, so omitted
        /// fields keep their stored values. If every optional field is null, the list holds only
        /// the two key parameters.
        /// </summary>
        public void UpdateExistingDispatch(IDataHelper dataHelper, int tenantId, Dispatch dispatch)
        {
            ArrayList parameters = new ArrayList();

            if (dispatch.AllowNewRegistrations != null)
            {
                parameters.Add(new EngineSPParam("@allow_new_registrations", dispatch.AllowNewRegistrations));
            }
            if (dispatch.Instanced != null)
            {
                parameters.Add(new EngineSPParam("@instanced", dispatch.Instanced));
            }
            if (dispatch.RegistrationCap != null)
            {
                parameters.Add(new EngineSPParam("@registration_cap", dispatch.RegistrationCap));
            }
            if (dispatch.Enabled != null)
            {
                parameters.Add(new EngineSPParam("@enabled", dispatch.Enabled));
            }
            if (dispatch.ExpirationDate != null)
            {
                // The NullDateTime sentinel is bound unchanged and any other date is converted to
                // UTC first, the same rule that SaveImplementation applies.
                var expirationDate = dispatch.ExpirationDate.Value;

                if (!expirationDate.Equals(Constants.NullDateTime))
                {
                    expirationDate = expirationDate.ToUniversalTime();
                }

                parameters.Add(new NullableSPParam("@expiration_dt", expirationDate, SPParamType.DATETIME));
            }
            if (dispatch.ExternalConfig != null)
            {
                // The config is stored without tenant information; GetDispatchFromDbRow supplies
                // the tenant name again when the config is parsed.
                var configCopy = dispatch.ExternalConfig.CreateTenantlessCopy();
                var serializedExternalConfig = configCopy.PersistToString(false);
                parameters.Add(new NullableSPParam("@external_config", serializedExternalConfig, SPParamType.NVARCHAR));
            }

            parameters.Add(new EngineSPParam("@dispatch_api_id", dispatch.ApiId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            // These two names are passed to BuildSqlUpdate as the identifier columns and match the
            // last two parameters added above. The other parameters are the columns being written.
            List<string> whereIdentifierNames = new List<string>();
            whereIdentifierNames.Add("engine_tenant_id");
            whereIdentifierNames.Add("dispatch_api_id");

            string sqlUpdateQuery = SqlUtilities.BuildSqlUpdate(
                             ConfigurationManager.GetBaseSettings().SchemaPrefix,
                             "Dispatch",
                             parameters,
                             whereIdentifierNames);

            dataHelper.ExecuteSQLNonQuery(sqlUpdateQuery, parameters);
        }

        /// <summary>
        /// Resolves the course and the destination to their internal row ids, upserts the dispatch
        /// keyed on tenant and API id, and then fills in a launch secret only where none is stored
        /// yet.
        /// </summary>
        private void SaveImplementation(IDataHelper dataHelper, int tenantId, Dispatch dispatch)
        {
            // Both lookups run before any write. An unknown course raises ValidationException from
            // GetScormPackageIdFromExternalPackageId before the upsert is reached.
            string scormPackageId = GetScormPackageIdFromExternalPackageId(dataHelper, tenantId, dispatch.CourseId);
            string destRowId = DestinationDAO.Instance.GetDatabaseId(dataHelper, tenantId, dispatch.DestinationId);

            IList<SPParam> upsertParams = new List<SPParam>();

            upsertParams.Add(new EngineSPParam("@dispatch_destination_id", destRowId));
            upsertParams.Add(new EngineSPParam("@scorm_package_id", scormPackageId));

            upsertParams.Add(new EngineSPParam("@allow_new_registrations", dispatch.AllowNewRegistrations));
            upsertParams.Add(new EngineSPParam("@instanced", dispatch.Instanced));
            upsertParams.Add(new EngineSPParam("@registration_cap", dispatch.RegistrationCap));

            // ExpirationDate is read with .Value, so it must be set on every dispatch passed to
            // Save. The sentinel passes through unchanged, while real dates become UTC.
            var expirationDate = dispatch.ExpirationDate.Value;
            if (!expirationDate.Equals(Constants.NullDateTime))
            {
                expirationDate = expirationDate.ToUniversalTime();
            }

            upsertParams.Add(new NullableSPParam("@expiration_dt", expirationDate, SPParamType.DATETIME));

            string serializedExternalConfig = null;
            if (dispatch.ExternalConfig != null)
            {
                var configCopy = dispatch.ExternalConfig.CreateTenantlessCopy();
                serializedExternalConfig = configCopy.PersistToString(false);
            }

            upsertParams.Add(new NullableSPParam("@external_config", serializedExternalConfig, SPParamType.NVARCHAR));

            // launch_secret is an upsert column only when the caller supplies one. When it is
            // omitted, the stored secret is not among the columns being written.
            if (dispatch.LaunchSecret != null)
            {
                upsertParams.Add(new EngineSPParam("@launch_secret", dispatch.LaunchSecret));
            }

            upsertParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            upsertParams.Add(new EngineSPParam("@dispatch_api_id", dispatch.ApiId));

            // The upsert matches on tenant and API id to decide whether to insert a new row or
            // update an existing one. Both values were bound just above.
            IList<string> tableKeys = new List<string>();
            tableKeys.Add("engine_tenant_id");
            tableKeys.Add("dispatch_api_id");

            UpsertOperation op = new UpsertOperation("Dispatch", upsertParams, tableKeys);
            UpsertExecutor.Execute(dataHelper, op);

            if (dispatch.LaunchSecret != null)
            {
                return; // skip this phase if a launch secret was provided
            }

            // now add a launch secret if there isn't one there already
            var launchSecretPhaseQuery = string.Format(@"
                UPDATE
                    {0}
                SET
                    launch_secret = @launch_secret
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    dispatch_api_id = @dispatch_api_id AND
                    launch_secret IS NULL
            ", PrefixedTableName);
            // launch_secret IS NULL makes this a fill-only step. A freshly inserted row gets a new
            // random secret, while a row that already had one keeps it across later saves.
            ArrayList parameters = GetSPParamListForApiId(dispatch.ApiId, tenantId);
            parameters.Add(new EngineSPParam("@launch_secret", CommonFunctions.GetCryptoRandomString(21)));
            dataHelper.ExecuteSQLNonQuery(launchSecretPhaseQuery, parameters);
        }

        /// <summary>
        /// Saves with createOnly off, so an existing dispatch with the same API id is updated.
        /// </summary>
        public void Save(IDataHelper dataHelper, int tenantId, Dispatch dispatch)
        {
            Save(dataHelper, tenantId, dispatch, false);
        }

        /// <summary>
        /// The existence check and the write share one serializable transaction. With createOnly
        /// set, an existing API id raises ValidationException before anything is written; otherwise
        /// the upsert updates the existing row.
        /// </summary>
        public void Save(IDataHelper dataHelper, int tenantId, Dispatch dispatch, bool createOnly)
        {
            using (var trans = new DataHelperTransaction(dataHelper, TransactionType.Serializable))
            {
                if (createOnly && Instance.Exists(dataHelper, tenantId, dispatch.ApiId))
                {
                    string errorMessage = "Dispatch with id `" + dispatch.ApiId + "` already exists. Use PUT to edit an existing dispatch";
                    throw new ValidationException(errorMessage);
                }
                SaveImplementation(dataHelper, tenantId, dispatch);
                trans.Commit();
            }
        }

        /// <summary>
        /// Returns the internal package id for a course. A value cached on the ExternalPackageId
        /// object is used when present, and a value found by the query is cached back on that same
        /// object, so later saves that reuse the object skip the query.
        /// </summary>
        private string GetScormPackageIdFromExternalPackageId(IDataHelper dataHelper, int tenantId, ExternalPackageId externalPackageId)
        {
            string scormPackageId;
            var cachedScormPackageId = externalPackageId.GetCachedScormPackageId();

            if (!string.IsNullOrEmpty(cachedScormPackageId))
            {
                scormPackageId = cachedScormPackageId;
            }
            else
            {
                ArrayList columnNames = new ArrayList();
                columnNames.Add("VersionId");
                // The course's own parameters and its WHERE text are built from the same VersionId
                // list, so the parameter names match what BuildWhereClause refers to.
                ArrayList sqlParams = externalPackageId.BuildSPParams(columnNames);
                sqlParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));
                // ORDER BY version_id DESC makes rows[0] the highest matching version, so the
                // dispatch points at the newest package that fits the course id.
                string query = string.Format(@"
                SELECT scorm_package_id FROM {0}ScormPackage pkg
                WHERE engine_tenant_id = @engine_tenant_id AND {1}
                ORDER BY version_id DESC",
                ConfigurationManager.GetBaseSettings().SchemaPrefix,
                externalPackageId.BuildWhereClause("pkg", columnNames));

                var rows = dataHelper.ExecuteSQLReturnDbRows(query, sqlParams);

                // No matching package means the course id is unknown for this tenant. The message
                // shows the id in its string form.
                if (rows.Length <= 0)
                {
                    string exMessage = string.Format("No course found with ID: {0}", externalPackageId);
                    throw new ValidationException(exMessage);
                }

                scormPackageId = rows[0].GetString("scorm_package_id");
                externalPackageId.CacheScormPackageId(scormPackageId);
            }
            return scormPackageId;
        }

        #region GetList

        /// <summary>
        /// Returns one page of all the tenant's dispatches, ordered by update_dt and then
        /// dispatch_id. queryLimits supplies both the extra WHERE text and the row limit.
        /// </summary>
        public DispatchListSchema GetAll(IDataHelper dataHelper, Tenant tenant, ListQueryLimits queryLimits)
        {
            ArrayList fieldNames = new ArrayList();
            fieldNames.Add("VersionId");

            string columnNames = Implementation.GetExternalPackageIdObject().BuildColumnNames("pkg", fieldNames);

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenant.Id));
            // GetAdditionalWhereClause receives the parameter list as well as the alias. It is
            // called after the tenant parameter is in the list and before the query runs, and its
            // text fills {2}.
            string moreClause = GetAdditionalWhereClause(queryLimits, "disp", parameters);

            string sqlQuery = string.Format(@"
            SELECT disp.dispatch_id, disp.dispatch_api_id, disp.dispatch_version, disp.launch_secret, disp.enabled,
                disp.allow_new_registrations, disp.instanced, disp.registration_count, disp.registration_cap,
                disp.reset_count_dt, disp.expiration_dt, disp.external_config, disp.update_dt, dest.destination_api_id,
                {0}
            FROM {1}Dispatch disp
            INNER JOIN {1}DispatchDestination dest
                ON disp.dispatch_destination_id = dest.dispatch_destination_id
                AND disp.engine_tenant_id = dest.engine_tenant_id
            INNER JOIN {1}ScormPackage pkg
                ON disp.scorm_package_id = pkg.scorm_package_id
                AND disp.engine_tenant_id = pkg.engine_tenant_id
            WHERE disp.engine_tenant_id = @engine_tenant_id
                {2}
            ORDER BY disp.engine_tenant_id, disp.update_dt, disp.dispatch_id",
                columnNames,
                ConfigurationManager.GetBaseSettings().SchemaPrefix,
                moreClause);

            // One row more than MaxResults is requested so that BuildDispatchListFromDbRows can
            // tell whether another page exists.
            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters, queryLimits.MaxResults + 1, 1);
            DispatchListSchema response = BuildDispatchListFromDbRows(rows, tenant.Name, queryLimits.MaxResults);

            return response;
        }

        /// <summary>
        /// Same paging, narrowed to dispatches whose package matches the course id. The course's
        /// parameters and its WHERE text are built from the same field list, and the WHERE text
        /// fills {2} ahead of the paging clause in {3}.
        /// </summary>
        public DispatchListSchema GetAllByCourseId(IDataHelper dataHelper, Tenant tenant, ExternalPackageId courseId, ListQueryLimits queryLimits)
        {
            ArrayList fieldNames = new ArrayList();
            fieldNames.Add("VersionId");

            string columnNames = Implementation.GetExternalPackageIdObject().BuildColumnNames("pkg", fieldNames);

            ArrayList parameters = courseId.BuildSPParams(fieldNames);
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenant.Id));
            string moreClause = GetAdditionalWhereClause(queryLimits, "disp", parameters);

            string sqlQuery = string.Format(@"
            SELECT disp.dispatch_id, disp.dispatch_api_id, disp.dispatch_version, disp.launch_secret, disp.enabled,
                disp.allow_new_registrations, disp.instanced, disp.registration_count, disp.registration_cap,
                disp.reset_count_dt, disp.expiration_dt, disp.external_config, disp.update_dt, dest.destination_api_id,
                {0}
            FROM {1}Dispatch disp
            INNER JOIN {1}DispatchDestination dest
                ON disp.dispatch_destination_id = dest.dispatch_destination_id
                AND disp.engine_tenant_id = dest.engine_tenant_id
            INNER JOIN {1}ScormPackage pkg
                ON disp.scorm_package_id = pkg.scorm_package_id
                AND disp.engine_tenant_id = pkg.engine_tenant_id
            WHERE disp.engine_tenant_id = @engine_tenant_id
                AND {2} {3}
            ORDER BY disp.engine_tenant_id, disp.update_dt, disp.dispatch_id",
                    columnNames,
                    ConfigurationManager.GetBaseSettings().SchemaPrefix,
                    courseId.BuildWhereClause("pkg", fieldNames),
                    moreClause);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters, queryLimits.MaxResults + 1, 1);
            DispatchListSchema response = BuildDispatchListFromDbRows(rows, tenant.Name, queryLimits.MaxResults);

            return response;
        }

        /// <summary>
        /// Same paging, filtered through the join on the destination's API id.
        /// </summary>
        public DispatchListSchema GetAllByDestinationId(IDataHelper dataHelper, Tenant tenant, string destinationId, ListQueryLimits queryLimits)
        {
            ArrayList fieldNames = new ArrayList();
            fieldNames.Add("VersionId");

            string columnNames = Implementation.GetExternalPackageIdObject().BuildColumnNames("pkg", fieldNames);

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@destination_api_id", destinationId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", tenant.Id));
            string moreClause = GetAdditionalWhereClause(queryLimits, "disp", parameters);

            string sqlQuery = string.Format(@"
            SELECT disp.dispatch_id, disp.dispatch_api_id, disp.dispatch_version, disp.launch_secret, disp.enabled,
                disp.allow_new_registrations, disp.instanced, disp.registration_count, disp.registration_cap,
                disp.reset_count_dt, disp.expiration_dt, disp.external_config, disp.update_dt, dest.destination_api_id,
                {0}
            FROM {1}Dispatch disp
            INNER JOIN {1}DispatchDestination dest
                ON disp.dispatch_destination_id = dest.dispatch_destination_id
                AND disp.engine_tenant_id = dest.engine_tenant_id
            INNER JOIN {1}ScormPackage pkg
                ON disp.scorm_package_id = pkg.scorm_package_id
                AND disp.engine_tenant_id = pkg.engine_tenant_id
            WHERE dest.destination_api_id = @destination_api_id
                AND disp.engine_tenant_id = @engine_tenant_id
                {2}
            ORDER BY disp.engine_tenant_id, disp.update_dt, disp.dispatch_id",
                columnNames,
                ConfigurationManager.GetBaseSettings().SchemaPrefix,
                moreClause);

            var rows = dataHelper.ExecuteSQLReturnDbRows(sqlQuery, parameters, queryLimits.MaxResults + 1, 1);

            DispatchListSchema response = BuildDispatchListFromDbRows(
                rows, tenant.Name, queryLimits.MaxResults);

            return response;
        }

        /// <summary>
        /// Maps at most limit rows. When the query returned more than limit rows, it builds a
        /// MoreToken from the last included row's update_dt and dispatch_id, the tail of the
        /// callers' ORDER BY. Example: limit 10 with 11 rows returned gives 10 items and a token
        /// taken from rows[9]; 10 or fewer rows give no token.
        /// </summary>
        private DispatchListSchema BuildDispatchListFromDbRows(DbRow[] rows, string tenant, int limit)
        {
            DispatchListSchema value = new DispatchListSchema();
            value.Dispatches = new List<DispatchIdSchema>();
            for (int i = 0; i < limit && i < rows.Length; i++)
            {
                DbRow row = rows[i];
                DispatchIdSchema listItem = new DispatchIdSchema();
                listItem.Id = row.GetString("dispatch_api_id");
                // Each item is mapped through GetDispatchFromDbRow, and only its DispatchSchema is
                // kept, next to the API id.
                listItem.Data = GetDispatchFromDbRow(row, tenant, listItem.Id).DispatchSchema;
                value.Dispatches.Add(listItem);
            }

            if (rows.Length > limit)
            {
                DbRow lastRow = rows[limit - 1];
                MoreToken next = new MoreToken(lastRow.GetDateTime("update_dt"), lastRow.GetString("dispatch_id"));
                value.More = next.Serialize();
            }

            return value;
        }

        #endregion GetList

        # region two-modes-merge-1

        /// <summary>
        /// Built from the base settings on each access. The launch-secret query in
        /// SaveImplementation uses it as its table name.
        /// </summary>
        protected override string PrefixedTableName { get { return ConfigurationManager.GetBaseSettings().SchemaPrefix + "Dispatch"; } }

        /// <summary>
        /// The internal key column. The paging token pairs it with update_dt.
        /// </summary>
        protected override string DatabaseIdColumn { get { return "dispatch_id"; } }

        /// <summary>
        /// The API id column. The upsert keys and the lookups above filter on it together with
        /// engine_tenant_id.
        /// </summary>
        protected override string ApiIdColumn { get { return "dispatch_api_id"; } }

        /// <summary>
        /// Passed to every ValidateExactlyOneRow call in this class.
        /// </summary>
        protected override string ValidationMessageType { get { return "dispatches"; } }

        # endregion two-modes-merge-1
    }
}
