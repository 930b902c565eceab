/*
 * Holds the filters and paging position for one connector-content list request in a single
 * dictionary. That dictionary is also the payload of the signed "more" token. A first request sets
 * the properties directly. A later request rebuilds the object from the token, and JwtHS256Token
 * validates it against a per-process secret. BuildMoreToken records the order-by values of the
 * first row past the page. BuildMoreWhereFragment turns those values back into a keyset WHERE
 * condition that resumes at that row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using NodaTime;
using NodaTime.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Both paging methods take the order-by column list as a parameter, and the caller must pass
    /// the same list to both, in the same order.
    /// </summary>
    public class GetCCContentListParameters
    {
        public const string DefaultOrderBy = "updated";

        private const string ConnectorIdKey = "cid";

        private const string SinceKey = "since";

        private const string SearchKey = "search";

        private const string NotImportedKey = "noImport";

        private const string IncludeAllMetadataKey = "allMeta";

        private const string NextRowKey = "nextRow";

        private const string TenantColumn = "engine_tenant_id";

        /// <summary>
        /// Every property reads and writes this dictionary. BuildMoreToken signs all of it, so
        /// filters set on the first request carry through to later pages.
        /// </summary>
        private IDictionary<string, object> parameters = new Dictionary<string, object>();

        // Drawn at random once per process, so only this process can build a token that validates.
        private static readonly byte[] secret = Encoding.UTF8.GetBytes(CommonFunctions.GetCryptoRandomString(32));


        public GetCCContentListParameters()
        {
            // nop
        }

        /// <summary>
        /// Restores the state of an earlier request from its token. Since and NextRow are given
        /// explicit types so they deserialize as ZonedDateTime? and string[]; the other keys come
        /// back as the token parser decodes them.
        /// </summary>
        public GetCCContentListParameters(string moreToken)
        {
            IDictionary<string, Type> payloadTypes = new Dictionary<string, Type>();
            payloadTypes.Add(SinceKey, typeof(ZonedDateTime?));
            payloadTypes.Add(NextRowKey, typeof(string[]));

            parameters = JwtHS256Token.ParseAndValidate(moreToken, secret, payloadTypes);
        }

        /// <summary>
        /// The content-connector
        /// </summary>
        public string ConnectorId
        {
            get
            {
                // Returns null when the key is absent, which GetContentList treats as no connector
                // filter.
                if (parameters.ContainsKey(ConnectorIdKey))
                {
                    return (string) parameters[ConnectorIdKey];
                }
                return null;
            }
            set
            {
                SetParameter(ConnectorIdKey, value);
            }
        }

        /// <summary>
        /// Lower bound for when the content was updated in the connector
        /// </summary>
        public ZonedDateTime? Since
        {
            get
            {
                if (parameters.ContainsKey(SinceKey))
                {
                    return (ZonedDateTime?) parameters[SinceKey];
                }
                return null;
            }
            set
            {
                SetParameter(SinceKey, value);
            }
        }

        // The search string to use when filtering results
        public string Search
        {
            get
            {
                if (parameters.ContainsKey(SearchKey))
                {
                    return (string) parameters[SearchKey];
                }
                return null;
            }
            // Unlike the other setters, a null value is stored under the key instead of removing
            // it; the getter returns null either way.
            set
            {
                parameters[SearchKey] = value;
            }
        }

        // Whether the result should include only Content Items that have not been imported as courses
        public bool NotImported
        {
            get
            {
                return GetBoolParameter(NotImportedKey, false);
            }
            // False is stored as an absent key; the getter then falls back to the default, false.
            set
            {
                SetParameter(NotImportedKey, value ? (bool?) value : null);
            }
        }

        // Whether metadata info is being requested from the content connector
        public bool IncludeAllMetadata
        {
            get
            {
                return GetBoolParameter(IncludeAllMetadataKey, false);
            }
            set
            {
                SetParameter(IncludeAllMetadataKey, value ? (bool?) value : null);
            }
        }


        /******** Helper methods ********/

        private bool GetBoolParameter(string key, bool defaultValue)
        {
            // Returns the default when the key is missing or holds null; otherwise the stored
            // value is cast to bool?.
            if (parameters.ContainsKey(key) && parameters[key] != null)
            {
                bool? value = (bool?) parameters[key];
                if (value != null)
                {
                    return (bool) value;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// A null value removes the key, so the signed token carries only parameters that were
        /// actually set.
        /// </summary>
        private void SetParameter(string key, object value)
        {
            if (value == null)
            {
                if (parameters.ContainsKey(key))
                {
                    parameters.Remove(key);
                }
            }
            else
            {
                parameters[key] = value;
            }
        }

        /// <summary>
        /// Null on a first request; set either from a parsed token or by BuildMoreToken.
        /// </summary>
        private string[] RowItems
        {
            get
            {
                if (parameters.ContainsKey(NextRowKey))
                {
                    return (string[])parameters[NextRowKey];
                }
                return null;
            }
        }

        /// <summary>
        /// Records the row's value for each order-by column as a string, then signs the whole
        /// dictionary. The tenant column takes its value from config, not from the row, and
        /// connector ids are read as UUID strings. Other values use invariant-culture formatting,
        /// so a content_updated of 1500 becomes "1500". With a null row, only the current filters
        /// are signed.
        /// </summary>
        public string BuildMoreToken(DbRow tokenRow, string[] orderByColumns, ExternalConfiguration config)
        {
            if(tokenRow != null)
            {
                List<string> vals = new List<string>();
                foreach(string orderByCol in orderByColumns)
                {
                    string val;
                    if(orderByCol.Equals(TenantColumn))
                    {
                        val = config.EngineTenant.Id.ToString();
                    }
                    else if(orderByCol.Equals(ConnectorContentRepository.ConnectorIdColumn))
                    {
                        val = tokenRow.GetUuidString(orderByCol);
                    }
                    else
                    {
                        val = Convert.ToString(tokenRow.GetObject(orderByCol), CultureInfo.InvariantCulture);
                    }
                    vals.Add(val);
                }

                parameters[NextRowKey] = vals.ToArray();
            }

            return JwtHS256Token.Build(parameters, secret);
        }

        /// <summary>
        /// Returns "" when there is no next-row data. Otherwise it appends named parameters to
        /// queryParameters and returns a condition that selects rows at or after the stored row in
        /// order-by order. It throws ArgumentException when the value count does not match the
        /// column count.
        /// </summary>
        public string BuildMoreWhereFragment(IList<SPParam> queryParameters, string[] orderByColumns, ExternalConfiguration config)
        {
            StringBuilder whereCondition = new StringBuilder();

            string[] lastPageRowItems = RowItems;
            int i = 0;
            if (lastPageRowItems != null)
            {
                if(orderByColumns.Length != lastPageRowItems.Length)
                {
                    throw new ArgumentException(String.Format("Invalid more token. 'next row' item count of {0} does not match order by column count of {1}", lastPageRowItems.Length, orderByColumns.Length));
                }

                IList<KeyValuePair<string, object>> columnEntries = new List<KeyValuePair<string, object>>();
                for(int j = 0; j < lastPageRowItems.Length; j++)
                {
                    string column = orderByColumns[j];
                    string rowValue = lastPageRowItems[j];

                    // The tenant value is checked against the current configuration but not added
                    // to the condition; the tenant filter itself comes from the repository.
                    if(column.Equals(TenantColumn))
                    {
                        if(config == null) {
                            throw new ArgumentException("More token has a tenant, but Get Connector Content call was made without a tenant.");
                        }

                        if(config.EngineTenant.Id != Int32.Parse(rowValue))
                        {
                            throw new ArgumentException(String.Format("Invalid more token. 'next row' tenant ID {0} does not match configuration tenant ID {1}", lastPageRowItems[j], config.EngineTenant.Id));
                        }

                    }
                    else
                    {
                        columnEntries.Add(new KeyValuePair<string, object>(column, ParseColumnValue(column, rowValue)));
                    }
                }

                // Builds a lexicographic comparison over the remaining columns. For
                // [content_updated = a, content_id = b], the result is "(( content_updated = a AND
                // content_id >= b) OR ( content_updated > a))". The first group holds every
                // earlier column equal and uses >= on the last column, so the stored row itself is
                // included again.
                string joiner = ">";
                whereCondition.Append("(");
                for(int columnAtMaxValueCounter = 0; columnAtMaxValueCounter < columnEntries.Count; columnAtMaxValueCounter++)
                {
                    int numRemainingEntries = columnEntries.Count - 1 - columnAtMaxValueCounter;

                    if (columnAtMaxValueCounter > 0)
                    {
                        whereCondition.Append(" OR ");
                    }
                    whereCondition.Append("(");
                    for (int remainingEntryCounter = 0; remainingEntryCounter <= numRemainingEntries; remainingEntryCounter++ )
                    {
                        bool lastRemainingEntry = remainingEntryCounter == numRemainingEntries;
                        string columnName = columnEntries[remainingEntryCounter].Key;

                        SPParam param = new EngineSPParam(columnName, columnEntries[remainingEntryCounter].Value);
                        // Each parameter gets a unique name from the running counter i, such as
                        // content_updated_more0, content_id_more1 and content_updated_more2, so
                        // repeated columns do not collide in queryParameters.
                        param = param.GetRenamedCopy(param.ParamBaseName + "_more" + i++);

                        queryParameters.Add(param);

                        string procedures = "=";
                        if (lastRemainingEntry)
                        {
                            procedures = columnAtMaxValueCounter == 0 ? joiner + "=" : joiner;
                        }

                        whereCondition.AppendFormat(" {0} {1} {2}", columnName, procedures, param.ParamPrefixedName);

                        if (!lastRemainingEntry)
                        {
                            whereCondition.Append(" AND");
                        }
                    }
                    whereCondition.Append(")");
                }
                whereCondition.Append(")");
            }
            return whereCondition.ToString();
        }

        /// <summary>
        /// Restores the column's type from the schema: BIGINT values such as content_updated become
        /// long, so they compare numerically. All other columns stay strings.
        /// </summary>
        private object ParseColumnValue(string key, string value)
        {
            SPParamType type = SchemaInfo.Current.GetParamType(key);
            if (type == SPParamType.BIGINT)
            {
                return Convert.ToInt64(value);
            }
            else
            {
                return value;
            }
        }
    }
}
