/*
 * Static helpers for the Tin Can layer: resolving activity ids, turning JSON and ISO date strings
 * into objects, merging flat JSON maps, and spreading table operations over the domains returned
 * by Integration.Implementation.GetTinCanDomains. Parse failures come back as
 * InvalidArgumentException. Writes through PutTable go only to the first domain. Deletes and
 * updates touch every domain, and queries concatenate rows from each domain in list order. The
 * Converter and Logger fields are the only shared state, and no call order is required.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public static class TinCanUtils
    {
        #region Fields

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TinCanUtils));

        /// <summary>
        /// Used only by MergeJson; the other JSON methods take their converter as a parameter.
        /// </summary>
        private static JsonConverter Converter = new JsonConverter();

        #endregion Fields

        #region Methods

        #region Activity

        /// <summary>
        /// Resolves in three lookups: external registration to external package, external package
        /// to internal package id, then package id to its Tin Can activity id.
        /// </summary>
        public static string GetActivityId(ExternalRegistrationId registration, ExternalConfiguration config)
        {
            ExternalPackageId extPkgId = Integration.Implementation.GetExternalPackageIdFromExternalRegId(registration, config, true);
            string pkgId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(extPkgId, config);

            return Retrieve.Implementation.GetTinCanActivityId(pkgId, config);
        }

        /// <summary>
        /// The package must be marked TINCAN and hold exactly one learning object, whose
        /// ItemIdentifier is the activity id. A wrong standard raises InvalidArgumentException,
        /// while a missing or multi-object list raises InvalidOperationException.
        /// </summary>
        public static string GetActivityId(Package package)
        {
            if (package.LearningStandard.Value != LearningStandardValue.TINCAN)
            {
                throw new InvalidArgumentException("Specified Registration does not refer to a Tin Can activity.");
            }
            if (package.LearningObjects == null || package.LearningObjects.Length != 1)
            {
                throw new InvalidOperationException("Invalid Tin Can package.");
            }
            return package.LearningObjects[0].ItemIdentifier;
        }

        #endregion

        #region DataConversions

        /// <summary>
        /// Null or empty JSON yields null rather than an error. A deserialization failure is logged
        /// at debug level with the raw JSON and rethrown as InvalidArgumentException naming the
        /// object. If an InvalidArgumentException sits in the inner chain, its message and instance
        /// become the reported cause.
        /// </summary>
        public static object GetStringAsObject(JsonConverter converter, string objectName, string objectString, Type type)
        {
            if (string.IsNullOrEmpty(objectString)) return null;
            try
            {
                return converter.DeserializeJSON(objectString, type, true);
            }
            catch (Exception e)
            {
                Logger.Debug(string.Format("Exception occurred parsing JSON for '{0}', JSON was: {1}", objectName, objectString), e);
                Exception cause = e;
                InvalidArgumentException rootIAECause = GetRootInvalidArgumentCause(e);
                if (rootIAECause != null)
                {
                    cause = rootIAECause;
                }
                throw new InvalidArgumentException("Object with name '" + objectName + "' could not be created from the provided JSON. Error message: " + cause.Message, cause);
            }
        }

        /// <summary>
        /// Walks the whole InnerException chain and overwrites the match each time, so the deepest
        /// InvalidArgumentException wins. Example: wrapper, then IAE A, then IOException, then IAE
        /// B returns B. A chain with none returns null.
        /// </summary>
        public static InvalidArgumentException GetRootInvalidArgumentCause(Exception e)
        {
            Exception t = e;
            InvalidArgumentException rootIAEException = null;
            while (t != null)
            {
                if (t is InvalidArgumentException)
                {
                    rootIAEException = (InvalidArgumentException) t;
                }
                t = t.InnerException;
            }

            return rootIAEException;
        }

        /// <summary>
        /// Null or empty input returns null. A parse failure is logged with its exception, but the
        /// thrown InvalidArgumentException carries only the field name, not the original exception.
        /// </summary>
        public static NullableDateTime GetStringAsNullableDate(string fieldName, string isoDateTimeString)
        {
            if (string.IsNullOrEmpty(isoDateTimeString)) return null;
            try
            {
                return new NullableDateTime(ParserUtil.GetDateTimeFromIsoTimeString(isoDateTimeString));
            }
            catch (Exception e)
            {
                Logger.Debug("Exception occurred parsing date for " + fieldName, e);
                throw new InvalidArgumentException("The date value posted for the '" + fieldName + "' parameter is malformed.");
            }
        }
        #endregion

        #region Merge

        /// <summary>
        /// Treats both documents as flat maps and lets json2 win on shared keys. Example:
        /// {"a":"1","b":"2"} merged with {"b":"3","c":"4"} gives keys a, b and c, with b set to
        /// "3".
        /// </summary>
        public static string MergeJson(string json1, string json2)
        {
            // deserialize both into dictionaries
            IDictionary from1 = Converter.DeserializeJSONToMap(json1);
            IDictionary from2 = Converter.DeserializeJSONToMap(json2);

            // simple test--since all keys and values are strings, just overwrite keys from m1
            // with those from m2
            foreach (string key in from2.Keys)
            {
                if (from1.Contains(key))
                {
                    from1[key] = from2[key]; //overwrite json1 key with the value from json2
                }
                else
                {
                    from1.Add(key, from2[key]);
                }
            }
            return Converter.SerializeToJSON(from1);
        }
        #endregion

        #region DataAccess

        /// <summary>
        /// Deletes run in every Tin Can domain, so matching rows are removed whichever domain holds
        /// them.
        /// </summary>
        public static void DeleteTable(ISimpleDataHelper sdh, string tableName, IList<SPParam> spParams)
        {
            foreach (string domain in Integration.Implementation.GetTinCanDomains())
            {
                sdh.DeleteTable(domain, tableName, spParams);
            }
        }

        /// <summary>
        /// New rows go to the first domain in the list, so that list must hold at least one entry.
        /// </summary>
        public static void PutTable(ISimpleDataHelper sdh, String tableName, IList<SPParam> spParamAttributes)
        {
            sdh.PutTable(Integration.Implementation.GetTinCanDomains()[0], tableName, spParamAttributes);
        }

        /// <summary>
        /// Same first-domain write, with the batcher passed through to the helper.
        /// </summary>
        public static void PutTable(ISimpleDataHelper sdh, String tableName, IList<SPParam> spParamAttributes,
            ISimpleDataBatcher batcher)
        {
            sdh.PutTable(Integration.Implementation.GetTinCanDomains()[0], tableName, spParamAttributes, batcher);
        }


        /// <summary>
        /// Applies the same update in every domain, so rows matched by searchParams are changed
        /// wherever they are stored.
        /// </summary>
        public static void UpdateTable(ISimpleDataHelper sdh, String tableName, IList<SPParam> updateParams, IList<SPParam> searchParams)
        {
            foreach (string domain in Integration.Implementation.GetTinCanDomains())
            {
                sdh.UpdateTable(domain, tableName, updateParams, searchParams);
            }
        }

        public static void UpdateTable(ISimpleDataHelper sdh, String tableName, IList<SPParam> updateParams, IList<SPParam> searchParams,
            ISimpleDataBatcher batcher)
        {
            foreach (string domain in Integration.Implementation.GetTinCanDomains())
            {
                sdh.UpdateTable(domain, tableName, updateParams, searchParams, batcher);
            }
        }

        /// <summary>
        /// Concatenates each domain's rows in the order GetTinCanDomains returns them; no
        /// de-duplication or re-sorting is done across domains.
        /// </summary>
        public static SimpleDataRow[] QueryTable(ISimpleDataHelper sdh, String tablename, IList<SPParam> spParams)
        {
            ArrayList rows = new ArrayList();
            foreach (string domain in Integration.Implementation.GetTinCanDomains())
            {
                rows.AddRange(sdh.QueryTable(domain, tablename, spParams));
            }
            return (SimpleDataRow[])rows.ToArray(typeof(SimpleDataRow));
        }

        public static SimpleDataRow[] QueryTable(ISimpleDataHelper sdh, String tablename, IList<string> cols, IList<SPParam> spParams)
        {
            ArrayList rows = new ArrayList();
            foreach (string domain in Integration.Implementation.GetTinCanDomains())
            {
                rows.AddRange(sdh.QueryTable(domain, tablename, cols, spParams));
            }
            return (SimpleDataRow[])rows.ToArray(typeof(SimpleDataRow));
        }

        /// <summary>
        /// Fills a single page domain by domain, asking each domain only for the rows still
        /// missing. Example: with pageSize 50, if the first domain returns 30, the second is asked
        /// for 20 and the loop stops once 50 are collected. sortParams needs at least one entry,
        /// since its first value sets the direction for all of them.
        /// </summary>
        public static SimpleDataRow[] QueryStatementsReturnPage(ISimpleDataHelper sdh, IList<string> cols, IList<SPParam> spParams,
            SPParam[] sortParams, int pageSize)
        {
            //Verify that the sort params are all in the same sort order.
            //If/when we need to implement mixed sort order this will need
            //to be removed (and the logic below revised).
            bool order = sortParams[0].ParamValueAsBoolean;
            foreach (SPParam sortParam in sortParams)
            {
                if (sortParam.ParamValueAsBoolean != order)
                {
                    throw new InvalidArgumentException(
                        "Mixed ascending/descending sort order is not supported");
                }
            }

            // get list of statements domain databases
            ArrayList domains = new ArrayList(Integration.Implementation.GetTinCanDomains());

            //If querying in Descending order the databases need to be
            //processed in reverse order.
            if (order)
            {
                // Reversed so that the order in which domains are read follows a descending sort.
                domains.Reverse();
            }

            //We'll always be paging from the first row.
            int pageStart = 1;
            string tablename = TinCanConstants.STATEMENTS_TABLE;

            ArrayList rows = new ArrayList();
            foreach (String domain in domains)
            {
                
                SimpleDataRow[] subRows;
                
                // Each domain is read from its first row, with a limit equal to the rows still
                // needed to fill the page.
                subRows = sdh.QueryTableReturnPage(domain, tablename, cols, spParams, sortParams, pageStart, pageSize-rows.Count);

                rows.AddRange(subRows);

                // Skips the remaining domains once the page is full.
                if (rows.Count >= pageSize)
                {
                    break;
                }
            }

            return (SimpleDataRow[])rows.ToArray(typeof(SimpleDataRow));
        }

        /// <summary>
        /// Returns the first row found across all domains in domain order, or null when no domain
        /// has a match.
        /// </summary>
        public static SimpleDataRow GetRow(ISimpleDataHelper sdh, String tablename, IList<SPParam> spParams)
        {
            SimpleDataRow[] rows = QueryTable(sdh, tablename, spParams);
            if (rows.Length == 0)
            {
                return null;
            }
            return rows[0];
        }

        public static SimpleDataRow GetRow(ISimpleDataHelper sdh, String tablename, IList<string> cols, IList<SPParam> spParams)
        {
            SimpleDataRow[] rows = QueryTable(sdh, tablename, cols, spParams);
            if (rows.Length == 0)
            {
                return null;
            }
            return rows[0];
        }        

        public static SimpleDataRow GetRowByItemName(ISimpleDataHelper sdh, String tableName, String itemName,
            IList<string> cols)
        {
            throw new NotImplementedException("This method doesn't apply for the current schema.");
        }

        public static SimpleDataRow[] GetAllRowsByItemName(ISimpleDataHelper sdh, String tableName, IList<string> itemNames, IList<string> cols)
        {
            throw new NotImplementedException("This method doesn't apply for the current schema.");
        }

        #endregion

        /// <summary>
        /// The flag passed to the converter factory is true for every version outside the 0.9 and
        /// 0.95 families and false for those two.
        /// </summary>
        public static JsonConverterConfiguration GetNullableTypeConvertersForVersion(TinCanVersion version)
        {
            TinCanVersionFamily family = TinCanVersionHelper.GetVersionFamily(version);
            bool isActivitySingleOrDualType = family != TinCanVersionFamily.V0_9 && family != TinCanVersionFamily.V0_95;
            return NullableTypeConverters.CreateAllNullableTypeConverters(isActivitySingleOrDualType);
        }

        /// <summary>
        /// Deserialization and validation failures are wrapped separately, so the message shows
        /// whether the agent JSON could not be parsed or was parsed but invalid. Both keep the
        /// original exception as the cause.
        /// </summary>
        public static Actor GetValidAgentParam(JsonConverter jsonConverter, string agentStr) 
        {
            Actor agent;
			try
			{
				agent = (Actor)jsonConverter.DeserializeJSON(agentStr, typeof(Actor));
			} 
			catch (Exception e) 
			{
				throw new InvalidArgumentException("The following 'agent' parameter could not be deserialized from JSON: '" + agentStr + "'", e);
			}
			
			try 
			{
				agent.Validate();
			} 
			catch (Exception e) 
			{
				throw new InvalidArgumentException("The following 'agent' parameter contains invalid properties: '" + agentStr + "'", e);
			}
			return agent;
        }

        #endregion Methods
    }
}
