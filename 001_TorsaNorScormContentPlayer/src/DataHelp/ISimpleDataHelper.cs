using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// Represents a data helper that operates on generic "tables" and "rows".  The DataHelp namespace has no knowledge
    /// of actual domain concepts like registrations or content packages.  Instead, a companion namespace, 
    /// TorsaNor.ScormContentPlayer.Logic.DataAccess.SimpleAccessors uses these capabilities to implement persistence.
    /// </summary>
    public interface ISimpleDataHelper
    {
        /// <summary>
        /// Indicates whether this data helper implementation supports the passed-in parameter type.  If this method
        /// returns false, then calls to PutTable and UpdateTable with a parameter of that type will result in an
        /// exception. 
        /// </summary>
        /// <param name="spParamType"></param>
        /// <returns></returns>
        bool SupportsParamType(Type spParamType);

        /// <summary>
        /// Obtains a simple data batcher for use with subsequent PutTable and UpdateTable calls.  Once all the
        /// calls are finished, call CompleteBatchTransactions to send the batched operations to the data backend.
        /// </summary>
        /// <returns></returns>
        ISimpleDataBatcher GetDataBatcher();

        /// <summary>
        /// Inserts a row into the target specified by table and sub-domain.
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true).
        /// </summary>
        /// <param name="subDomain"></param>
        /// <param name="tableName"></param>
        /// <param name="spParamAttributes"></param>
        void PutTable(string subDomain, string tableName, IList<SPParam> spParamAttributes);

        /// <summary>
        /// Inserts a row into the target specified by table and sub-domain, using the given batching instance for executing the
        /// update. 
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true).
        /// </summary>
        /// <param name="subDomain"></param>
        /// <param name="tableName"></param>
        /// <param name="spParamAttributes"></param>
        void PutTable(string subDomain, string tableName, IList<SPParam> spParamAttributes, ISimpleDataBatcher batcher);

        /// <summary>
        /// Updates rows from the target specified by table and sub-domain.
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true).
        ///... and one search parameter MUST be specified. This prevents calling code from accidentally updating all records.
        /// </summary>
        /// <param name="subDomain"></param>
        /// <param name="tableName"></param>
        /// <param name="updateParams">Field names and new values</param>
        /// <param name="searchParams">Field names and search values</param>
        void UpdateTable(string subDomain, string tableName, IList<SPParam> updateParams, IList<SPParam> searchParams);

        /// <summary>
        /// Updates rows from the target specified by table and sub-domain, using the given batching instance for
        /// executing the update.
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true). 
        ///... and one search parameter MUST be specified. This prevents calling code from accidentally updating all records.
        /// </summary>
        /// <param name="subDomain"></param>
        /// <param name="tableName"></param>
        /// <param name="updateParams">Field names and new values</param>
        /// <param name="searchParams">Field names and search values</param>
        /// <param name="batcher"></param>
        void UpdateTable(string subDomain, string tableName, IList<SPParam> updateParams, IList<SPParam> searchParams, ISimpleDataBatcher batcher);

        /// <summary>
        /// Updates the given table where a third param condition is met
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="table"></param>
        /// <param name="updateParams"></param>
        /// <param name="searchParams"></param>
        /// <param name="conditionParam"></param>
        void UpdateTableOnCondition(string domain, string table, IList<SPParam> updateParams, IList<SPParam> searchParams, SPParam conditionParam);

        /// <summary>
        /// Retrieve rows from the table specified by subdomain.
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true)..
        /// The query will be formed using an exact match on all to the fields (e.g. equals).
        /// </summary>
        /// <param name="subDomain">Sub domain of specified table.</param>
        /// <param name="tablename">Name of table from which to query.</param>
        /// <param name="spParams">Search Field Names and Search Parameters.</param>
        /// <returns>If no results found. 0 count SimpleDataRow[].</returns>
        SimpleDataRow[] QueryTable(string subDomain, string tablename, IList<SPParam> spParams);

        /// <summary>
        /// Retrieve rows from the table specified by subdomain only for the specified cols.
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true)..
        /// The query will be formed using an exact match on all to the fields (e.g. equals).
        /// </summary>
        /// <param name="subDomain">Sub domain of specified table.</param>
        /// <param name="tablename">Name of table from which to query.</param>
        /// <param name="cols">List of column names to retrieve</param>
        /// <param name="spParams">Search Field Names and Search Parameters.</param>
        /// <returns>If no results found. 0 count SimpleDataRow[].</returns>
        SimpleDataRow[] QueryTable(string subDomain, string tablename, IList<string> cols, IList<SPParam> spParams);

        /// <summary>
        /// Retrieve rows from the table specified by subdomain only for the specified cols.sorted by the sort column specified.
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true)..
        /// The query will be formed using an exact match on all to the fields (e.g. equals).
        /// </summary>
        /// <param name="subDomain">Sub domain of specified table.</param>
        /// <param name="tablename">Name of table from which to query.</param>
        /// <param name="cols">List of column names to retrieve</param>
        /// <param name="spParams">Search Field Names and Search Parameters.</param>
        /// <param name="sortParams">Sort Field Names and Search Parameters.</param>
        /// <returns>If no results found. 0 count SimpleDataRow[].</returns>
        SimpleDataRow[] QueryTable(string subDomain, string tablename, IList<string> cols, IList<SPParam> spParams, SPParam[] sortParams);

        /// <summary>
        /// Executes the desired sql as a query and returns the results as an SimpleDataRow array
        /// 
        /// This method is primarily meant to return a "page" of results from a larger result set.  It does this by doing
        /// the following two operations which are database specific:
        /// 1. Determine the total count of results
        /// 2. Narrow the result set to just the matches that would appear on the desired page.
        /// </summary>
        /// <param name="subDomain">Subdomain on which to query.</param>
        /// <param name="tablename">Name of table where data is being stored.</param>
        /// <param name="cols">Column name that will be queried. If null, defaults to all columns.</param>
        /// <param name="spParams">Parameters being used in the query, such as search value</param>
        /// <param name="sortParams">Parameters that will be sorted on. Default is InstanceId</param>
        /// <param name="pageNum">This is the page number, controlled by the caller.</param>
        /// <param name="pageSize">This is the number of rows to display on a page, controlled by caller.</param>
        /// <returns></returns>
        SimpleDataRow[] QueryTableReturnPage(string subDomain, string tablename, IList<string> cols, IList<SPParam> spParams, SPParam[] sortParams, int pageNum, int pageSize);

        /// <summary>
        /// Take the given batcher, which has batches of operations still pending, and send the data to the underlying
        /// data system.
        /// </summary>
        /// <param name="batcher"></param>
        void CompleteBatchTransactions(ISimpleDataBatcher batcher);

        /// <summary>
        /// Deletes the results from the table specified by subdomain using an exact match on the fields provided.
        /// 
        /// At least one SPParam instance MUST target a subdomain column (SPParam.SubDomainParam == true)
        /// </summary>
        /// <param name="subDomain">Sub domain of specified table.</param>
        /// <param name="tableName">Name of table from which to delete.</param>
        /// <param name="spParams">Search Field Names and Search Parameters.</param>
        void DeleteTable(string subDomain, string tableName, IList<SPParam> spParams);
    }
}
