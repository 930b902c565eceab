/*
 * Stores API-facing destinations in the DispatchDestination table, keyed by tenant and destination
 * API id, and exposes one shared Instance. Save inserts through an upsert when the id is new and
 * otherwise updates only the fields that are non-null. Additional info is encrypted on write and
 * decrypted on read. Deletes remove dispatches before destination rows inside one transaction,
 * because the Dispatch table references DispatchDestination. List queries fetch one row beyond
 * MaxResults so BuildDestinationListFromDbRows can tell whether to emit a continuation token, and
 * they parse the LTI 1.3 configuration from additional info when its key is present.
 */
using System.Collections;
using System.Collections.Generic;
using com.torsanor.scormengine.dispatch.model;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace com.torsanor.scormengine.dispatch.db {
    public class DestinationDAO : ApiDataObject {
        /// <summary>
        /// Key whose presence in the decrypted additional-info JSON marks a destination as carrying
        /// an LTI 1.3 configuration.
        /// </summary>
        public const string Lti13DestinationPersistedConfigurationKey = "Lti13DestinationConfig";

        public static readonly DestinationDAO Instance = new DestinationDAO();

        /// <summary>
        /// Maps one query row to a Destination. The API id comes from the caller rather than the
        /// row, because LookupByApiId does not select that column.
        /// </summary>
        private static Destination GetDestinationFromDbRow(DbRow row, string apiId) {
            var destination = new Destination {
                                                  DatabaseId = row.GetString("dispatch_destination_id"),
                                                  ApiId = apiId,
                                                  Name = row.GetString("name"),
                                                  AdditionalInfo = Decrypt(row.GetNullableString("additional_info"))
                                              };
            return destination;
        }

        public Destination LookupByApiId(IDataHelper dataHelper, int tenantId, string apiId) {
            ArrayList paramList = GetSPParamListForApiId(apiId, tenantId);

            // Builds the table name from the configured schema prefix, the same way
            // PrefixedTableName does.
            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            string sql = string.Format(@"
            SELECT dispatch_destination_id, name, additional_info
            FROM {0}DispatchDestination
            WHERE destination_api_id = @destination_api_id
                AND engine_tenant_id = @engine_tenant_id", schemaPrefix);

            DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(sql, paramList);
            // Rejects zero or multiple matches before rows[0] is read.
            DispatchValidationHelper.ValidateExactlyOneRow(rows, ValidationMessageType, apiId, true);

            return GetDestinationFromDbRow(rows[0], apiId);
        }

        public override void DeleteByApiId(IDataHelper dataHelper, int tenantId, string apiId) {
            using (DataHelperTransaction trans = new DataHelperTransaction(dataHelper)) {
                //DispatchDestination table is referenced by Dispatch table via foreign key,
                //so dispatches must be deleted first
                DispatchDAO.Instance.DeleteByDestinationId(dataHelper, tenantId, apiId);
                // Both deletes share the transaction, so a failure in either leaves Commit
                // unreached.
                DeleteRowForApiId(dataHelper, tenantId, apiId);
                trans.Commit();
            }
        }

        /// <summary>
        /// Applies the same order to a whole tenant: dispatches first, then destinations, to
        /// respect the foreign key.
        /// </summary>
        public override void DeleteAll(IDataHelper dataHelper, int tenantId) {
            using (DataHelperTransaction trans = new DataHelperTransaction(dataHelper)) {
                DispatchDAO.Instance.DeleteAll(dataHelper, tenantId);
                base.DeleteAll(dataHelper, tenantId);
                trans.Commit();
            }
        }

        /// <summary>
        /// Without createOnly, Save creates a missing destination or updates an existing one.
        /// </summary>
        public void Save(IDataHelper dataHelper, int tenantId, Destination destination) {
            this.Save(dataHelper, tenantId, destination, false);
        }

        public void Save(IDataHelper dataHelper, int tenantId, Destination destination, bool createOnly) {
            // The existence check decides between insert and update; with createOnly, an id that
            // is already present is rejected instead of overwritten.
            bool exists = Instance.Exists(dataHelper, tenantId, destination.ApiId);

            if (createOnly && exists) {
                throw new ValidationException("Destination with id `" + destination.ApiId +
                                              "` already exists. Use PUT to edit an existing destination");
            }

            if (!exists) {
                IList<SPParam> insertParams = new List<SPParam>();
                insertParams.Add(SPParam.CreateNameConflictSPParam("@name", destination.Name, SPParamType.NVARCHAR));
                // Encrypt passes null through, so a destination without additional info stores
                // null.
                insertParams.Add(new EngineSPParam("@additional_info", Encrypt(destination.AdditionalInfo)));
                insertParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));
                insertParams.Add(new EngineSPParam("@destination_api_id", destination.ApiId));

                // The column list names tenant and API id, the pair that identifies a destination
                // everywhere else in this class.
                IList<string> insertColumnList = new List<string>();
                insertColumnList.Add("engine_tenant_id");
                insertColumnList.Add("destination_api_id");

                UpsertOperation insertOperation = new UpsertOperation("DispatchDestination", insertParams, insertColumnList);
                UpsertExecutor.Execute(dataHelper, insertOperation);
            } else {
                SimpleQueryHelper updateHelper = SimpleQueryHelper.GetTenantQueryHelper(dataHelper, "DispatchDestination",
                    tenantId);

                IList<SPParam> whereParams = new List<SPParam>();
                whereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));
                whereParams.Add(new EngineSPParam("@destination_api_id", destination.ApiId));
                IList<SPParam> updateParams = new List<SPParam>();
                // Null fields are left out of the update, so a request that omits name or
                // additional info keeps the stored values.
                if (destination.Name != null) {
                    updateParams.Add(SPParam.CreateNameConflictSPParam("@name", destination.Name, SPParamType.NVARCHAR));
                }

                if (destination.AdditionalInfo != null) {
                    updateParams.Add(new EngineSPParam("@additional_info", Encrypt(destination.AdditionalInfo)));
                }

                updateHelper.Update(whereParams, updateParams);
            }
        }

        /// <summary>
        /// All saves share one transaction, so a createOnly conflict on the third destination, for
        /// example, stops the loop before Commit.
        /// </summary>
        public void SaveList(IDataHelper dataHelper, int tenantId, IList<Destination> destinations, bool createOnly) {
            using (var trans = new DataHelperTransaction(dataHelper)) {
                foreach (var destination in destinations) {
                    this.Save(dataHelper, tenantId, destination, createOnly);
                }

                trans.Commit();
            }
        }

        public DestinationListSchema GetAll(IDataHelper dataHelper, int tenantId, ListQueryLimits queryLimits) {
            var paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            // An empty table name is passed because this query has no joins, so the added
            // conditions use bare column names.
            var whereClause = GetAdditionalWhereClause(queryLimits, "", paramList);

            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            // Sorting by update_dt and then dispatch_destination_id matches the two values the
            // continuation token records from the last listed row.
            var sql = $@"
            SELECT dispatch_destination_id, destination_api_id, name, update_dt, additional_info
            FROM {schemaPrefix}DispatchDestination
            WHERE engine_tenant_id = @engine_tenant_id{whereClause}
            ORDER BY engine_tenant_id, update_dt, dispatch_destination_id";
            // Requests MaxResults + 1 rows, where the extra row only signals that more exist. For
            // example, MaxResults 10 fetches up to 11 rows; if 11 come back, 10 are listed and a
            // token is built.
            DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(sql, paramList, queryLimits.MaxResults + 1, 1);

            return this.BuildDestinationListFromDbRows(rows, queryLimits.MaxResults);
        }

        public DestinationListSchema GetAllByCourseId(IDataHelper dataHelper, int tenantId, ExternalPackageId courseId,
                                                      ListQueryLimits queryLimits) {
            var courseParams = new ArrayList();
            // The same courseParams list goes to BuildSPParams and BuildWhereClause, so the
            // parameters and the clause built from the course id stay in step.
            courseParams.Add("VersionId");
            var paramList = courseId.BuildSPParams(courseParams);
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            // The "dest" prefix qualifies the paging columns, which the joins below require.
            var whereClause = GetAdditionalWhereClause(queryLimits, "dest", paramList);

            string courseWhereClause = courseId.BuildWhereClause("pkg", courseParams);
            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            // Selects destinations reached through a dispatch of a package matching the course id,
            // with the tenant matched at each join.
            var sql = $@"
            SELECT dest.dispatch_destination_id, dest.destination_api_id, dest.name, dest.update_dt, dest.additional_info
            FROM {schemaPrefix}DispatchDestination dest
            INNER JOIN {schemaPrefix}Dispatch disp
                ON dest.dispatch_destination_id = disp.dispatch_destination_id
                AND dest.engine_tenant_id = disp.engine_tenant_id
            INNER JOIN {schemaPrefix}ScormPackage pkg
                ON disp.scorm_package_id = pkg.scorm_package_id
                AND disp.engine_tenant_id = pkg.engine_tenant_id
            WHERE pkg.engine_tenant_id = @engine_tenant_id
                AND {courseWhereClause} {whereClause}
            ORDER BY dest.engine_tenant_id, dest.update_dt, dest.dispatch_destination_id";
            DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(sql, paramList, queryLimits.MaxResults + 1, 1);

            return this.BuildDestinationListFromDbRows(rows, queryLimits.MaxResults);
        }


        /// <summary>
        /// Converts at most limit rows and ignores any extra row. An empty rows array yields an
        /// empty list with no More token.
        /// </summary>
        private DestinationListSchema BuildDestinationListFromDbRows(DbRow[] rows, int limit) {
            var destinationListSchema = new DestinationListSchema();
            destinationListSchema.Destinations = new List<DestinationIdSchema>();

            for (var index = 0; index < limit && index < rows.Length; index++) {
                var row = rows[index];
                var schema = new DestinationIdSchema();
                schema.Id = row.GetString("destination_api_id");
                var destination = DestinationDAO.GetDestinationFromDbRow(row, schema.Id);
                schema.Data = destination.DestinationSchema;
                if (destination.AdditionalInfo != null) {
                    // First parses the JSON as a map only to test for the LTI key, then
                    // deserializes the whole additional-info JSON into the typed configuration.
                    var dict = JsonConverterHelper.DefaultInstance.DeserializeJSONToMap(destination.AdditionalInfo);
                    if (dict.Contains(Lti13DestinationPersistedConfigurationKey)) {
                        var persistedConfig =
                            (Lti13DestinationPersistedConfiguration)JsonConverterHelper.DefaultInstance.DeserializeJSON(
                                destination.AdditionalInfo, typeof(Lti13DestinationPersistedConfiguration));
                        // Replaces the plain destination data's LTI part with the API form
                        // converted from the persisted configuration.
                        schema.Data.Lti13Data = Destination.PersistedSchemaToApiSchema(persistedConfig);
                    }
                }

                destinationListSchema.Destinations.Add(schema);
            }

            // More is set only when the extra row came back. The token records the update_dt and
            // database id of the last listed row, rows[limit - 1], not the extra one. For example,
            // with limit 10 and 11 rows, the token comes from rows[9].
            if (rows.Length > limit) {
                var lastDatabaseRetrievedRow = rows[limit - 1];
                var nextToken = new MoreToken(lastDatabaseRetrievedRow.GetDateTime("update_dt"),
                    lastDatabaseRetrievedRow.GetString("dispatch_destination_id"));
                destinationListSchema.More = nextToken.Serialize();
            }

            return destinationListSchema;
        }

        /// <summary>
        /// Returns null for null input, so optional additional info can be stored as null rather
        /// than as encrypted text.
        /// </summary>
        private static string Encrypt(string possiblyNullString) {
            if (possiblyNullString == null) {
                return null;
            }

            return StringEncryption.Instance.Encrypt(possiblyNullString);
        }

        /// <summary>
        /// Mirrors Encrypt: a null database value stays null instead of reaching the decryptor.
        /// </summary>
        private static string Decrypt(string possiblyNullString) {
            if (possiblyNullString == null) {
                return null;
            }

            return StringEncryption.Instance.Decrypt(possiblyNullString);
        }

        /// <summary>
        /// Recomputed from the configured schema prefix on each access, matching the table name
        /// used in the inline SQL above.
        /// </summary>
        protected override string PrefixedTableName {
            get { return ConfigurationManager.GetBaseSettings().SchemaPrefix + "DispatchDestination"; }
        }

        protected override string DatabaseIdColumn {
            get { return "dispatch_destination_id"; }
        }

        protected override string ApiIdColumn {
            get { return "destination_api_id"; }
        }

        /// <summary>
        /// Passed to the exactly-one-row validation as the type label for that check.
        /// </summary>
        protected override string ValidationMessageType {
            get { return "destinations"; }
        }
    }
}
