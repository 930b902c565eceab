/*
 * Builds and runs single-table insert, count, select, update and delete statements through an
 * IDataHelper, taking the SQL text from SqlUtilities builders. Static factory methods create the
 * instances, and the private constructor validates their arguments; the NullTenantId sentinel
 * marks a helper that adds no tenant column. Each public operation first copies the caller's
 * parameters through CopyParamsAndIfNecessaryAddTenantId, which adds or checks engine_tenant_id on
 * a tenanted helper. It then hands that one list both to the SQL builder and to the execute call.
 * Factory overloads that omit the schema prefix or id mode read them from ConfigurationManager
 * base settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Provides methods to perform basic insert/update/query/delete sql functions. 
    /// The table names and column names must be kept consistent with the definitions
    /// in the create scripts as these statements are separate from the *ops.sql files.
    /// </summary>
    public class SimpleQueryHelper
    {
        // sentinel value representing tenantID column should not be used
        private const int NullTenantId = int.MinValue;
        /// <summary>
        /// When true, InsertReturnIdentity generates the id in code instead of reading a database
        /// identity.
        /// </summary>
        private readonly bool _useGuidIds;
        private readonly string _schemaPrefix;
        private readonly string _tableName;
        /// <summary>
        /// Either a tenant id of zero or more, or NullTenantId for helpers that must not touch the
        /// tenant column.
        /// </summary>
        private readonly int _tenantId;
        private readonly DataHelp.IDataHelper _dataHelper;

        private SimpleQueryHelper(string schemaPrefix, DataHelp.IDataHelper dataHelper, string tableName, int tenantId, bool useGuidIds)
        {
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }

            if (dataHelper == null)
            {
                throw new ArgumentNullException("dataHelper");
            }

            // Any negative id other than the sentinel is rejected, so int.MinValue is the only way
            // to get an untenanted helper.
            if ((tenantId != NullTenantId) && (tenantId < 0))
            {
                throw new ArgumentOutOfRangeException("tenantId", tenantId, "tenantId must be > 0");
            }

            // A null prefix becomes empty, so later string building never sees null.
            _schemaPrefix = schemaPrefix ?? "";
            _tableName = tableName;
            _tenantId = tenantId;
            _dataHelper = dataHelper;
            _useGuidIds = useGuidIds;
        }

        public static SimpleQueryHelper GetTenantQueryHelper(string schemaPrefix, DataHelp.IDataHelper dataHelper, string tableName, int tenantId, bool useGuidIds)
        {
            return new SimpleQueryHelper(schemaPrefix, dataHelper, tableName, tenantId, useGuidIds);
        }

        
        /// <summary>
        /// Fills the id mode from base settings; the overloads below also fill the schema prefix,
        /// each delegating down this chain to the full overload.
        /// </summary>
        public static SimpleQueryHelper GetTenantQueryHelper(string schemaPrefix, DataHelp.IDataHelper dataHelper, string tableName, int tenantId)
        {
            return GetTenantQueryHelper(schemaPrefix, dataHelper, tableName, tenantId, ConfigurationManager.GetBaseSettings().UseGuidAsObjectId);
        }

        
        public static SimpleQueryHelper GetTenantQueryHelper(DataHelp.IDataHelper dataHelper, string tableName, int tenantId)
        {
            return GetTenantQueryHelper(ConfigurationManager.GetBaseSettings().SchemaPrefix, dataHelper, tableName, tenantId);
        }
         
        /// <summary>
        /// Takes the prefix from the factory and asks it for a new data helper on every call.
        /// </summary>
        public static SimpleQueryHelper GetTenantQueryHelper(DataHelperFactory dataHelperFactory, string tableName, int tenantId)
        {
            return GetTenantQueryHelper(dataHelperFactory.SchemaPrefix, dataHelperFactory.CreateDataHelper(), tableName, tenantId);
        }

        /// <summary>
        /// System helpers pass NullTenantId, so no engine_tenant_id parameter is ever added to
        /// their statements.
        /// </summary>
        public static SimpleQueryHelper GetSystemQueryHelper(string schemaPrefix, DataHelp.IDataHelper dataHelper, string tableName, bool useGuidIds)
        {
            return new SimpleQueryHelper(schemaPrefix, dataHelper, tableName, NullTenantId, useGuidIds);
        }

        public static SimpleQueryHelper GetSystemQueryHelper(string schemaPrefix, DataHelp.IDataHelper dataHelper, string tableName)
        {
            return GetSystemQueryHelper(schemaPrefix, dataHelper, tableName, ConfigurationManager.GetBaseSettings().UseGuidAsObjectId);
        }
        
        public static SimpleQueryHelper GetSystemQueryHelper(DataHelp.IDataHelper dataHelper, string tableName)
        {
            return GetSystemQueryHelper(ConfigurationManager.GetBaseSettings().SchemaPrefix, dataHelper, tableName);
        }
        
        public static SimpleQueryHelper GetSystemQueryHelper(DataHelperFactory dataHelperFactory, string tableName)
        {
            return GetSystemQueryHelper(dataHelperFactory.SchemaPrefix, dataHelperFactory.CreateDataHelper(), tableName);
        }

        private static SimpleQueryHelper GetRawQueryHelper(string schemaPrefix, DataHelp.IDataHelper dataHelper, string tableName, bool useGuidIds)
        {
            return new SimpleQueryHelper(schemaPrefix, dataHelper, tableName, NullTenantId, useGuidIds);
        }

        /// <summary>
        /// Returns an untenanted helper built through the matching GetSystemQueryHelper overload.
        /// </summary>
        public static SimpleQueryHelper GetRawQueryHelper(string schemaPrefix, DataHelp.IDataHelper dataHelper, string tableName)
        {
            return GetSystemQueryHelper(schemaPrefix, dataHelper, tableName, ConfigurationManager.GetBaseSettings().UseGuidAsObjectId);
        }

        public static SimpleQueryHelper GetRawQueryHelper(DataHelp.IDataHelper dataHelper, string tableName)
        {
            return GetSystemQueryHelper(ConfigurationManager.GetBaseSettings().SchemaPrefix, dataHelper, tableName);
        }

        public static SimpleQueryHelper GetRawQueryHelper(DataHelperFactory dataHelperFactory, string tableName)
        {
            return GetSystemQueryHelper(dataHelperFactory.SchemaPrefix, dataHelperFactory.CreateDataHelper(), tableName);
        }

        private bool IsTenanted { get { return (_tenantId != NullTenantId); } }

        /// <summary>
        /// Returns a new list in every case, so callers can append parameters without changing the
        /// list they were given.
        /// </summary>
        private ArrayList CopyParamsAndIfNecessaryAddTenantId(IList<DataHelp.SPParam> spParams)
        {
            if (!IsTenanted) 
            {
                // not tenanted - return parameters as is
                return new ArrayList((ICollection)spParams);
            }

            ArrayList updatedParams = new ArrayList(spParams.Count + 1);
            bool explicitlyHasTenantId = false;

            // Parameter order is kept and the tenant parameter, when added, goes last; for input
            // [entry_id] on tenant 5 the result is [entry_id, engine_tenant_id=5].
            foreach (DataHelp.SPParam spParam in spParams)
            {
                if (spParam.ParamBaseName == "engine_tenant_id")
                {
                    // A caller may pass engine_tenant_id itself, but only with this helper's
                    // value; a different value throws rather than reaching another tenant's rows.
                    if (! spParam.ParamValue.Equals(_tenantId))
                    {
                        throw new System.InvalidOperationException("found conflicting tenant ID in parameter list");
                    }
                    explicitlyHasTenantId = true;
                }
                updatedParams.Add(spParam);
            }

            if (!explicitlyHasTenantId)
            {
                updatedParams.Add(new DataHelp.EngineSPParam("engine_tenant_id", _tenantId));
            }

            return updatedParams;
        }

        /// <summary>
        /// Returns the new row's id as a string in both modes, so callers need not know which mode
        /// is configured.
        /// </summary>
        public string InsertReturnIdentity(string idColumn, IList<DataHelp.SPParam> spParams)
        {
            ArrayList newParams = CopyParamsAndIfNecessaryAddTenantId(spParams);
            string guid = null;
            // The GUID is added as a parameter before the SQL is built, so the generated insert
            // includes the id column and value.
            if (_useGuidIds)
            {
                guid = Guid.NewGuid().ToString();
                newParams.Add(new DataHelp.SPParam(idColumn, guid, DataHelp.SPParamType.GUID));
            }

            //Build ony Insert sql (with parameters)
            string sql = SqlUtilities.BuildSqlInsert(_schemaPrefix, _tableName, newParams);

            if (_useGuidIds)
            {
                //Call query
                _dataHelper.ExecuteSQLNonQuery(sql, newParams);
                return guid;
            }

            // In identity mode the database assigns the id and ExecuteSQLReturnIdentity reads it
            // back for idColumn.
            return _dataHelper.ExecuteSQLReturnIdentity(idColumn, sql, newParams).ToString();
        }

        public string InsertReturnIdentity(string idColumn, params DataHelp.SPParam[] spParams)
        {
            return InsertReturnIdentity(idColumn, new List<DataHelp.SPParam>(spParams));
        }

        public void Insert(IList<DataHelp.SPParam> spParams)
        {
            ArrayList newParams = CopyParamsAndIfNecessaryAddTenantId(spParams);

            //Build ony Insert sql (with parameters)
            string sql = SqlUtilities.BuildSqlInsert(_schemaPrefix, _tableName, newParams);

            //Call query
            _dataHelper.ExecuteSQLNonQuery(sql, newParams);
        }

        public void Insert(params DataHelp.SPParam[] spParams)
        {
            Insert(new List<DataHelp.SPParam>(spParams));
        }

        /// <summary>
        /// True when the count of rows matching all parameters, including any added tenant id, is
        /// above zero.
        /// </summary>
        public bool Exists(IList<DataHelp.SPParam> spParams)
        {
            ArrayList newParams = CopyParamsAndIfNecessaryAddTenantId(spParams);

            //Build count sql (with parameters)
            string sql = SqlUtilities.BuildCountQuery(_schemaPrefix, _tableName, newParams);

            //Call query
            return _dataHelper.ExecuteSQLReturnInt(sql, newParams) > 0;
        }

        public bool Exists(params DataHelp.SPParam[] spParams)
        {
            return Exists(new List<DataHelp.SPParam>(spParams));
        }
    
        public DataHelp.DbRow[] Query(IList<DataHelp.SPParam> spParams, params string[] columns)
        {
            IList<string> listColumns = new List<string>(columns);
            return Query(spParams, listColumns);
        }

        /// <summary>
        /// Wraps the single filter parameter in a list and reuses the list overload; the IList
        /// columns overload below does the same.
        /// </summary>
        public DataHelp.DbRow[] Query(DataHelp.SPParam spParam, params string[] columns)
        {
            IList<DataHelp.SPParam> newSpParams = new List<DataHelp.SPParam>();
            newSpParams.Add(spParam);
            return Query(newSpParams, columns);
        }

        /// <summary>
        /// Rows come back as DbRow objects holding the requested columns; an empty column list is
        /// passed to the builder unchanged.
        /// </summary>
        public DataHelp.DbRow[] Query(IList<DataHelp.SPParam> spParams, IList<string> columns)
        {
            ArrayList newParams = CopyParamsAndIfNecessaryAddTenantId(spParams);

            string sql = SqlUtilities.BuildSimpleQuery(_schemaPrefix, _tableName, newParams, columns);

            return _dataHelper.ExecuteSQLReturnDbRows(sql, newParams);
        }

        public DataHelp.DbRow[] Query(DataHelp.SPParam spParam, IList<string> columns)
        {
            IList<DataHelp.SPParam> newSpParams = new List<DataHelp.SPParam>();
            newSpParams.Add(spParam);
            return Query(newSpParams, columns);
        }


        /// <summary>
        /// Filter and value parameters share one list, and the builder is told which names are
        /// filters by the separate filterColumns list.
        /// </summary>
        public int Update(IList<DataHelp.SPParam> filterParams, IList<DataHelp.SPParam> valueParams)
        {
            ArrayList newParams = CopyParamsAndIfNecessaryAddTenantId(filterParams);

            // build list of filter columns
            IList<string> filterColumns = new List<string>();
            // Filter names are collected before the value parameters are appended, so value
            // columns never join the filter list; for filter [entry_id] and value [tries] on a
            // tenanted helper, filterColumns is [entry_id, engine_tenant_id] and the parameter
            // list is [entry_id, engine_tenant_id, tries].
            foreach (DataHelp.SPParam param in newParams)
            {
                filterColumns.Add(param.ParamBaseName);
            }

            // build up list of parameters by appending value parameters to filter parameters
            // in a way that is consistent with the Sql builder
            foreach (DataHelp.SPParam param in valueParams)
            {
                newParams.Add(param);
            }

            string sql = SqlUtilities.BuildSqlUpdate(_schemaPrefix, _tableName, newParams, filterColumns);

            // Returns the affected row count reported by the data helper.
            return _dataHelper.ExecuteSQLNonQuery(sql, newParams);
        }

        public int Update(IList<DataHelp.SPParam> filterParams, params DataHelp.SPParam[] valueParams)
        {
            return Update(filterParams, new List<DataHelp.SPParam>(valueParams));
        }

        /// <summary>
        /// Passes no filters, so on a tenanted helper the only parameter given to the delete
        /// builder is the added tenant id.
        /// </summary>
        public int DeleteAll()
        {
            return Delete(new List<DataHelp.SPParam>());
        }

        /// <summary>
        /// Returns the number of rows the data helper reports as deleted.
        /// </summary>
        public int Delete(IList<DataHelp.SPParam> spParams)
        {
            ArrayList newParams = CopyParamsAndIfNecessaryAddTenantId(spParams);

            string sql = SqlUtilities.BuildSqlDelete(_schemaPrefix, _tableName, newParams);

            return _dataHelper.ExecuteSQLNonQuery(sql, newParams);
        }

        public int Delete(params DataHelp.SPParam[] spParams)
        {
            return Delete(new List<DataHelp.SPParam>(spParams));
        }
    }
}
