/*
 * Persists per-table upgrade progress in the UpgradeProgress table so that row copying can resume.
 * A record is keyed by the fixed upgrade schema id, this instance's progress tag and a lowercased
 * progress id. It holds the table name, the skipped row count and the last upgraded row's keys as
 * JSON. Save upserts a record, Load reads one back into a TableUpgradeInfo, and Clear deletes one
 * record or truncates the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class UpgradeProgressRepository
    {
        private static readonly JsonConverter Converter = new JsonConverter();

        private readonly DataHelperFactory dataHelperFactory;

        public UpgradeProgressRepository(DataHelperFactory dataHelperFactory, string tag)
        {
            if (dataHelperFactory == null)
            {
                throw new ArgumentNullException("dataHelperFactory");
            }

            // UseTenancyWrapper is switched off on the new factory object built from the argument,
            // not on the argument itself.
            this.dataHelperFactory = new DataHelperFactory(dataHelperFactory);
            this.dataHelperFactory.UseTenancyWrapper = false;

            // The tag is checked after the factory is built; a null or empty tag throws
            // ArgumentNullException.
            if(string.IsNullOrEmpty(tag))
            {
                throw new ArgumentNullException("tag");
            }
            ProgressTag = tag;
        }

        /// <summary>
        /// The keyed queries filter on this id, so records saved under any other id are neither
        /// loaded nor deleted by them. Only the truncate in Clear() removes them.
        /// </summary>
        public string UpgradeSchemaId { get { return "20.1"; } }

        public string ProgressTag { get; private set; }

        public void Save(TableUpgradeInfo info)
        {
            IList<SPParam> spParams = new List<SPParam>();
            spParams.Add(new EngineSPParam("upgrade_schema_id", UpgradeSchemaId));
            spParams.Add(new EngineSPParam("progress_tag", ProgressTag));
            // Save, Load and Clear all lowercase the id, so "Users" and "users" address the same
            // record.
            spParams.Add(new EngineSPParam("progress_id", info.ProgressId.ToLowerInvariant())); 
            spParams.Add(new EngineSPParam("table_name", info.TableName));
            spParams.Add(new EngineSPParam("skipped_rows", info.SkippedRows));
            // Missing or empty keys are stored as a null JSON column, which Load treats as "no
            // keys".
            if (info.LastUpgradedRowKeys != null && info.LastUpgradedRowKeys.Count > 0)
            {
                spParams.Add(new EngineSPParam("last_row_json", Converter.SerializeToJSON(info.LastUpgradedRowKeys)));
            }
            else
            {
                spParams.Add(new EngineSPParam("last_row_json", null));
            }

            UpsertExecutor.Execute(dataHelperFactory, new UpsertOperation("UpgradeProgress", spParams));
        }

        public TableUpgradeInfo Load(string progressId)
        {
            if (string.IsNullOrEmpty(progressId))
            {
                throw new ArgumentNullException("progressId");    
            }
            progressId = progressId.ToLowerInvariant();

            // Only the schema prefix is formatted into the SQL text; every value goes in as a
            // parameter.
            string sql = string.Format(@"
                SELECT
                    table_name,
                    skipped_rows,
                    last_row_json
                FROM
                    {0}UpgradeProgress
                WHERE
                    upgrade_schema_id = @upgrade_schema_id AND
                    progress_tag = @progress_tag AND
                    progress_id = @progress_id
            ", dataHelperFactory.SchemaPrefix);
            var parameters = new ArrayList();
            parameters.Add(new EngineSPParam("upgrade_schema_id", UpgradeSchemaId));
            parameters.Add(new EngineSPParam("progress_tag", ProgressTag));
            parameters.Add(new EngineSPParam("progress_id", progressId));

            IDataHelper dataHelper = dataHelperFactory.CreateDataHelper(); 
            DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(sql, parameters);
            // No matching record yields null; if more rows match, only the first is used.
            if (rows.Length == 0)
            {
                return null;
            }

            string tableName = rows[0].GetString("table_name");

            TableUpgradeInfo result = new TableUpgradeInfo(progressId, tableName); 
            result.SkippedRows = rows[0].GetInt("skipped_rows");
            var jsonOrNull = rows[0].GetNullableString("last_row_json");

            if (!string.IsNullOrEmpty(jsonOrNull))
            {
                var jsonDataMap = Converter.DeserializeJSONToMap(jsonOrNull);
                // Existing keys are cleared first so the loaded map replaces them entirely. The
                // cast assumes each JSON value deserializes to a string.
                result.LastUpgradedRowKeys.Clear();

                foreach (string columnName in jsonDataMap.Keys)
                {
                    result.LastUpgradedRowKeys[columnName] = (string)jsonDataMap[columnName];
                }
            }

            return result;
        }

        public void Clear(string progressId)
        {
            string sql = string.Format(@"
                DELETE FROM
                    {0}UpgradeProgress
                WHERE
                    upgrade_schema_id = @upgrade_schema_id AND
                    progress_tag = @progress_tag AND
                    progress_id = @progress_id
            ", dataHelperFactory.SchemaPrefix);
            var parameters = new ArrayList();
            parameters.Add(new EngineSPParam("upgrade_schema_id", UpgradeSchemaId));
            parameters.Add(new EngineSPParam("progress_tag", ProgressTag));
            parameters.Add(new EngineSPParam("progress_id", progressId.ToLowerInvariant()));

            IDataHelper dataHelper = dataHelperFactory.CreateDataHelper();
            dataHelper.ExecuteSQLNonQuery(sql, parameters);
        }

        public void Clear()
        {
            // Truncation removes records for every tag and schema id, not only this instance's
            // tag.
            string sql = "TRUNCATE TABLE " + dataHelperFactory.SchemaPrefix + "UpgradeProgress";
            IDataHelper dataHelper = dataHelperFactory.CreateDataHelper();
            dataHelper.ExecuteSQLNonQuery(sql, new ArrayList());
        }

    }
}
