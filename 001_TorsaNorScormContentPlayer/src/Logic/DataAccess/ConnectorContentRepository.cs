/*
 * Stores the content items that content connectors report, per tenant and connector, and reads
 * them back as paged, filterable lists. AddUpdateContent turns each item into an upsert row: the
 * update time becomes milliseconds since epoch, and the search text and title are cut to the
 * column lengths found in the schema. GetContentList builds one SQL query from the connector id,
 * the search and since filters and an optional anti-join against ScormPackage. It pages through
 * the rows with a signed "more" token from GetCCContentListParameters. Paging needs the same
 * column order to build the ORDER BY and the token's keyset condition, so both come from
 * ParseOrderBy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util.Collections;
using NodaTime;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Repository over the prefixed ConnectorContent table; tenant scoping of every query and write
    /// goes through AddTenant from the base repository.
    /// </summary>
    public class ConnectorContentRepository : SystemTenantRepository
    {

        public const string ConnectorIdColumn = "connector_id";

        /// <summary>
        /// Column length limits, set once by the static constructor from the schema's
        /// TenantConnectorContent table definition and applied through ApplyMaxLength before
        /// writing.
        /// </summary>
        private static readonly int MaxTitleLen;
        private static readonly int MaxSearchLen;

        private const string TenantIdColumn = "engine_tenant_id";
        
        private const string ContentIdColumn = "content_id";

        private const string ContentUpdatedColumn = "content_updated";

        private const string SearchColumn = "search_text";

        private const string TitleColumn = "content_title";

        private const string ContentInfoColumn = "content_information";

        /// <summary>
        /// Built from the base class's TablePrefix on every access, so queries and upserts use the
        /// same prefixed table name.
        /// </summary>
        private string ConnectorContentTableName
        {
            get { return TablePrefix + "ConnectorContent"; }
        }

        private static ILogger logger = LoggingFacade.GetLogger(typeof (ConnectorContentRepository));

        private JsonConverter jsonConverter = JsonConverterHelper.DefaultInstance;

        /// <summary>
        /// Runs once per process before first use; a missing column or a column with no declared
        /// length makes .Value throw here, and the type then fails to initialize.
        /// </summary>
        static ConnectorContentRepository()
        {
            MaxTitleLen = SchemaInfo.Current.GetTable("TenantConnectorContent").GetColumn(TitleColumn).TypeDefinition.Length.Value;
            MaxSearchLen = SchemaInfo.Current.GetTable("TenantConnectorContent").GetColumn(SearchColumn).TypeDefinition.Length.Value;
        }


        public ConnectorContentRepository(ExternalConfiguration config) : base(config)
        {
        }

        /// <summary>
        /// Queues one upsert per item and runs them all through a single UpsertExecutor call; an
        /// empty collection sends an empty operation list.
        /// </summary>
        public void AddUpdateContent(ICollection<ContentConnectorContentItem> contentList, string connectorId)
        {
            var opList = new List<UpsertOperation>();

            foreach (ContentConnectorContentItem item in contentList)
            {
                ConnectorContentItemSchema contentItem = item.Item;
                var values = new List<SPParam>();

                values.Add(new EngineSPParam(ConnectorIdColumn, connectorId));
                values.Add(new EngineSPParam(ContentIdColumn, contentItem.Id));

                // A missing Updated value is stored as 0, which the since filter (>=) treats as
                // the earliest possible time.
                long lastUpdated = contentItem.Updated != null ? SwaggerDateHelper.GetMSSinceEpoch(contentItem.Updated.Value) : 0;
                values.Add(new EngineSPParam(ContentUpdatedColumn, lastUpdated));

                // Search text is stored lowercased because GetContentList lowercases the search
                // term before its LIKE match; storing mixed case would make matches miss.
                values.Add(ApplyMaxLength(new EngineSPParam(SearchColumn, item.SearchText.ToLowerInvariant()), MaxSearchLen));
                values.Add(ApplyMaxLength(new EngineSPParam(TitleColumn, contentItem.Title), MaxTitleLen));
                // Metadata is kept as a JSON string and read back with the same converter in
                // GetContentMetadata and BuildContentEntry.
                values.Add(new EngineSPParam(ContentInfoColumn, jsonConverter.SerializeToJSON(contentItem.Metadata)));

                AddTenant(values);
                opList.Add(new UpsertOperation(ConnectorContentTableName, values));
            }

            // The data helper is created per call rather than held as a field.
            new UpsertExecutor(dataHelperFactory.CreateDataHelper()).Execute(opList);
        }

        /// <summary>
        /// Returns at most limit entries, plus a More token when a further row exists. When
        /// parameters came from a More token, the filters and the next-row position both come from
        /// that token.
        /// </summary>
        public ConnectorContentListSchema GetContentList(GetCCContentListParameters parameters, int limit, PluginConfigurationRepository pcr)
        {
            string connectorId = parameters.ConnectorId;
            string search = parameters.Search;
            IList<SPParam> queryParameters = new List<SPParam>();

            // Case-insensitive cache of plugin configuration per connector id, shared with
            // BuildContentEntry so each connector is looked up at most once per call.
            IDictionary<string, PluginConfiguration> connectorDefinitions = new Dictionary<string, PluginConfiguration>(StringComparer.OrdinalIgnoreCase);

            if (!String.IsNullOrEmpty(connectorId))
            {
                // When a connector id is given, its configuration is loaded before the query runs,
                // so a lookup failure happens before any SQL is executed.
                connectorDefinitions[connectorId] = pcr.GetPluginConfiguration(connectorId, false, false);
                queryParameters.Add(new EngineSPParam(ConnectorIdColumn, connectorId));
            }
            AddTenant(queryParameters);

            if (!String.IsNullOrWhiteSpace(search))
            {
                // Substring match on the lowercased stored text; for example a search of " Intro "
                // becomes the pattern "%intro%".
                queryParameters.Add(new OperatingSPParam( new EngineSPParam(SearchColumn, "%" + search.ToLowerInvariant().Trim() + "%"), OperatingParamType.LIKE));
            }

            // Converted to the same milliseconds-since-epoch form written by AddUpdateContent, so
            // the >= comparison works on matching units.
            if (parameters.Since != null)
            {
                queryParameters.Add(
                        new OperatingSPParam(
                                new EngineSPParam(ContentUpdatedColumn, SwaggerDateHelper.GetMSSinceEpoch(parameters.Since.Value)), 
                                OperatingParamType.GREATER_THAN_OR_EQUAL
                            )
                    );
            }

            string[] columnNames = new string[] { ConnectorIdColumn, ContentIdColumn, ContentUpdatedColumn, SearchColumn, TitleColumn, ContentInfoColumn };
            // Produces "cc.connector_id, cc.content_id, cc.content_updated, cc.search_text,
            // cc.content_title, cc.content_information", matching the cc alias used in the FROM
            // clause.
            string columns = "cc." + String.Join(", cc.", columnNames);

            // Join condition if needed
            string joinCondition = "";
            // The LEFT JOIN matches items already imported as packages; together with the
            // "sp.scorm_package_id IS NULL" condition below, it keeps only items with no match.
            if (parameters.NotImported)
            {
                joinCondition = @"LEFT JOIN ScormPackage sp ON
                                sp.engine_tenant_id = cc.engine_tenant_id AND
                                sp.content_connector_id = cc.connector_id AND
                                sp.connector_content_id = cc.content_id";
            }

            // Construct where condition
            string existingWhere = SqlUtilities.BuildSqlWhere(queryParameters, "cc");
            // Adds the keyset condition and its parameters to queryParameters when the parameters
            // came from a More token. It returns an empty string on a first page. The column list
            // must match the one used in BuildMoreToken below.
            string moreWhere = parameters.BuildMoreWhereFragment(queryParameters, ParseOrderBy("updated"), config);
            string excludeWhere = parameters.NotImported ? "sp.scorm_package_id IS NULL" : "";
            string whereCondition = CombineWhereFragments(new string[] { existingWhere, excludeWhere, moreWhere });
            // The prefix is added only when the combined text does not already contain "WHERE", so
            // a fragment that already carries the keyword is left as it is.
            if (!String.IsNullOrEmpty(whereCondition) && !whereCondition.Contains("WHERE"))
            {
                whereCondition = "WHERE " + whereCondition;
            }

            // Construct query
            string sql = String.Format("SELECT {0} FROM {1} {2} {3}", columns, ConnectorContentTableName + " cc", joinCondition, whereCondition);
            // Ascending order on the same columns ParseOrderBy gives to the keyset condition;
            // changing one without the other would make pages skip or repeat rows.
            sql += GetOrderByString("updated", false);

            // One row beyond the page size is requested; that extra row shows whether another page
            // exists.
            DbRow[] contentItemRows = dataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, CommonFunctions.ToArrayList(queryParameters), limit + 1, 1);

            ConnectorContentListSchema list = new ConnectorContentListSchema();
            list.ContentEntries = new List<ConnectorContentListEntrySchema>();

            int counter = 0;
            // For example, with limit 10 and 11 rows returned, rows 1 to 10 become entries and row
            // 11 is encoded into More, so the next page starts at that row.
            foreach (DbRow dr in contentItemRows)
            {
                counter++;
                // Exceeded the limit, so don't add to this list, but add a 'more' token instead
                if (counter <= limit)
                {
                    list.ContentEntries.Add(BuildContentEntry(dr, connectorDefinitions, pcr));
                }else
                {
                    list.More = parameters.BuildMoreToken(dr, ParseOrderBy("updated"), config); 
                }
            }

            return list;
        }
            

        /// <summary>
        /// Joins the non-empty fragments with " AND "; for example {"a = 1", "", "b &gt; 2"} gives
        /// "a = 1 AND b &gt; 2", and all-empty input gives "".
        /// </summary>
        private string CombineWhereFragments(string[] fragments)
        {
            string assembled = "";
            foreach (string fragment in fragments)
            {
                if (!String.IsNullOrEmpty(fragment))
                {
                    string joiner = String.IsNullOrEmpty(assembled) ? "" : " AND ";
                    assembled = assembled + joiner + fragment;
                }
            }

            return assembled;
        }

        /// <summary>
        /// Returns the stored metadata of one item, or null when no row matches. It throws
        /// InvalidOperationException when the connector id and content id pair matches more than
        /// one row.
        /// </summary>
        public MetadataSchema GetContentMetadata(string connectorId, string connectorContentId)
        {
            IList<SPParam> queryParameters = new List<SPParam>();
            queryParameters.Add(new EngineSPParam(ConnectorIdColumn, connectorId));
            queryParameters.Add(new EngineSPParam(ContentIdColumn, connectorContentId));
            AddTenant(queryParameters);

            string[] SELECT = new string[] {ContentInfoColumn};
            DbRow[] contentInfoRow = GetQueryHelper(ConnectorContentTableName).Query(queryParameters, SELECT);

            if (contentInfoRow.Length > 1)
            {
                throw new InvalidOperationException(String.Format("{0} should have only 1 row with connectorId {1} and contentId {2}, but found {3} rows", ConnectorContentTableName, connectorId, connectorContentId, contentInfoRow.Length));
            }
            else if(contentInfoRow.Length == 1)
            {
                // The JSON was written by AddUpdateContent using the same converter.
                MetadataSchema metaSchema = (MetadataSchema) jsonConverter.DeserializeJSON(contentInfoRow[0].GetString(ContentInfoColumn), typeof(MetadataSchema));
                return metaSchema;                
            }
            return null;
        }

        /// <summary>
        /// With descending false and a configuration present, the result is " ORDER BY
        /// cc.engine_tenant_id, cc.content_updated, cc.content_id"; when descending is true, each
        /// column gets " DESC".
        /// </summary>
        private string GetOrderByString(string orderBy, bool descending)
        {
            StringBuilder orderByClause = new StringBuilder(" ORDER BY ");

            bool first = true;
            foreach (string col in ParseOrderBy(orderBy ))
            {
                orderByClause.AppendFormat("{0}{1}{2}",
                    first ? "" : ", ",
                    "cc." + col,
                    descending ? " DESC" : "");
                first = false;
            }

            return orderByClause.ToString();
        }

        /// <summary>
        /// Returns the ordered column list shared by sorting and paging. The tenant column comes
        /// first only when config is set, then content_updated. Any orderBy other than "updated"
        /// (case-insensitive) throws ArgumentException.
        /// </summary>
        private string[] ParseOrderBy(string orderBy)
        {
            List<string> orderList = new List<string>();
            if (config != null)
            {
                orderList.Add(TenantIdColumn);
            }

            if (orderBy.Equals("updated", StringComparison.OrdinalIgnoreCase))
            {
                orderList.Add(ContentUpdatedColumn);
            }
            else
            {
                throw new ArgumentException("Invalid Order by: " + orderBy);
            }

            // content_id breaks ties between items with the same update time, giving each row a
            // unique position that the keyset condition can resume from.
            orderList.Add(ContentIdColumn);

            return orderList.ToArray();
        }

        /// <summary>
        /// Maps one result row to a list entry and fills ConnectorType from the plugin
        /// configuration. It adds to the shared connectorDefinitions cache when a connector appears
        /// for the first time.
        /// </summary>
        private ConnectorContentListEntrySchema BuildContentEntry(DbRow row, IDictionary<string, PluginConfiguration> connectorDefinitions, PluginConfigurationRepository pcr)
        {
            ConnectorContentListEntrySchema entry = new ConnectorContentListEntrySchema();
            entry.ConnectorId = row.GetUuidString(ConnectorIdColumn);

            entry.Details = new ConnectorContentItemSchema();
            ConnectorContentItemSchema detailSchema = entry.Details;
            detailSchema.Id = row.GetString(ContentIdColumn);

            // Metadata is left unset when the column is null or empty.
            string jsonInfo = row.GetNullableString(ContentInfoColumn);
            if (!string.IsNullOrEmpty(jsonInfo))
            {
                detailSchema.Metadata = (MetadataSchema) jsonConverter.DeserializeJSON(jsonInfo, typeof(MetadataSchema));
            }

            detailSchema.Title = row.GetString(TitleColumn);
            // Converts the stored milliseconds back to a date, so an item stored with no update
            // time comes back as the epoch.
            detailSchema.Updated = SwaggerDateHelper.GetDTFromMSSinceEpoch(row.GetLong(ContentUpdatedColumn));

            if (!connectorDefinitions.ContainsKey(entry.ConnectorId))
            {
                connectorDefinitions[entry.ConnectorId] = pcr.GetPluginConfiguration(entry.ConnectorId, false, false);
            }
            entry.ConnectorType = connectorDefinitions[entry.ConnectorId].PluginClass;

            return entry;
        }

        /// <summary>
        /// Deletes stored items for one connector; with a null or empty connectorId, the only
        /// filter is what AddTenant adds.
        /// </summary>
        public void ClearContentList(string connectorId)
        {
            IList<SPParam> queryParameters = new List<SPParam>();
            if (!String.IsNullOrEmpty(connectorId))
            {
                queryParameters.Add(new EngineSPParam(ConnectorIdColumn, connectorId));
            }
            AddTenant(queryParameters);

            GetQueryHelper(ConnectorContentTableName).Delete(queryParameters);
        }

        /// <summary>
        /// Truncates a string parameter in place to maxLength characters and logs the original at
        /// debug level; for example, maxLength 5 turns "abcdefgh" into "abcde". A null value is
        /// passed through unchanged.
        /// </summary>
        private SPParam ApplyMaxLength(SPParam p, int maxLength)
        {
            if (p.ParamValue != null)
            {
                string orig = (string) p.ParamValue;
                if ( orig.Length > maxLength )
                {
                    p.ParamValue = orig.Substring(0, maxLength);
                    logger.DebugFormat("{0} of '{1}' is longer than {2} and was truncated", p.ParamBaseName, orig, maxLength );
                }
            }

            return p;
        }
    }
}
