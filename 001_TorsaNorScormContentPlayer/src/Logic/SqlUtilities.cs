using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Builds SQL text from column names, table names and parameter names that are appended
    /// verbatim; only values travel as @-parameters.
    /// </summary>
    public static class SqlUtilities
    {
        /// <summary>
        /// Values start at 1, so a default (zero) ComparisonType matches no case and
        /// TupleComparison returns just "()".
        /// </summary>
        public enum ComparisonType
        {
            // Less than comparison
            LessThan = 1,
            // Less than or equal comparison
            LessThanOrEqual,
            // Equal comparison
            Equal,
            // Not equal comparison
            NotEqual,
            // Greater than or equal comparison
            GreaterThanOrEqual,
            // Greater than comparison
            GreaterThan
        };

        /// <summary>
        /// Compares collections of qualified sql fields so as to make a comparison across them.
        /// This is useful for for-loops over data-sets where the output sort order is dependent 
        /// on multiple columns, and Where clauses must therefore become inequalities
        /// on multiple columns, with the later columns applying only when the earlier ones
        /// are equal.
        /// For example: ComparisonType.GreaterThan with fieldPairs of ['a','1'] and ['b','2']
        /// builds (a > '1' OR (a = '1' AND b > '2'))
        /// </summary>
        /// <param name="leftFields">sequence of fields to compare against right fields</param>
        /// <param name="rightFields">sequence of fields to compare against left fields</param>
        /// <param name="comparisonType">expected comparison</param>
        /// <returns>SQL expression reflecting the comparison</returns>
        /// <exception cref="ArgumentNullException">Thrown if either leftFields
        /// or rightFields is null</exception>
        /// <exception cref="ArgumentException">Thrown if leftFields or rightFields is empty or
        /// of different length</exception>
        public static string TupleComparison(IList<string> leftFields, IList<string> rightFields, ComparisonType comparisonType)
        {
            if (null == leftFields) { throw new ArgumentNullException("leftFields"); }
            if (null == rightFields) { throw new ArgumentNullException("rightFields"); }
            // Each left field is paired with the right field at the same index, so the lists must
            // line up one to one.
            if (leftFields.Count != rightFields.Count)
            {
                throw new ArgumentException("leftFields and rightFields must have same length");
            }
            // An empty tuple would produce "()", which is not a valid SQL expression.
            if (leftFields.Count == 0)
            {
                throw new ArgumentException("leftFields and rightFields must have at least one element");
            }

            // The outer parentheses keep the OR terms grouped when the result is ANDed into a
            // larger WHERE clause.
            StringBuilder builder = new StringBuilder("(");
            switch (comparisonType)
            {
                case ComparisonType.LessThan:
                    BuildInequalityExpression(builder, leftFields, rightFields, true);
                    break;
                case ComparisonType.LessThanOrEqual:
                    // Less-or-equal is built as strict less-than OR full equality. For a,b against
                    // 1,2: (a < 1 OR (a = 1 AND b < 2) OR (a = 1 AND b = 2)).
                    BuildInequalityExpression(builder, leftFields, rightFields, true);
                    builder.Append(" OR (");
                    BuildEqualityExpression(builder, leftFields, rightFields, true);
                    builder.Append(")");
                    break;
                case ComparisonType.Equal:
                    BuildEqualityExpression(builder, leftFields, rightFields, true);
                    break;
                case ComparisonType.NotEqual:
                    // By De Morgan, the tuple differs when any one column differs, so the pairs
                    // are joined with OR.
                    BuildEqualityExpression(builder, leftFields, rightFields, false);
                    break;
                case ComparisonType.GreaterThanOrEqual:
                    BuildInequalityExpression(builder, leftFields, rightFields, false);
                    builder.Append(" OR (");
                    BuildEqualityExpression(builder, leftFields, rightFields, true);
                    builder.Append(")");
                    break;
                case ComparisonType.GreaterThan:
                    BuildInequalityExpression(builder, leftFields, rightFields, false);
                    break;
            }
            builder.Append(")");

            return builder.ToString();
        }

        /// <summary>
        /// With isEqual the pairs are joined by AND ("a = x AND b = y"); otherwise by OR ("a
        /// &lt;&gt; x OR b &lt;&gt; y").
        /// </summary>
        private static void BuildEqualityExpression(StringBuilder builder, IList<string> leftFields, IList<string> rightFields, bool isEqual)
        {
            string comparison = isEqual ? " = " : " <> ";
            string joiner = isEqual ? " AND " : " OR ";
            for (int i = 0; i < leftFields.Count; i++)
            {
                if (i != 0)
                {
                    builder.Append(joiner);
                }
                builder.Append(leftFields[i]);
                builder.Append(comparison);
                builder.Append(rightFields[i]);
            }
        }

        /// <summary>
        /// Term i requires every earlier column to be equal and column i to be strictly less or
        /// greater. For three columns: a &gt; x OR (a = x AND b &gt; y) OR (a = x AND b = y AND c
        /// &gt; z).
        /// </summary>
        private static void BuildInequalityExpression(StringBuilder builder, IList<string> leftFields, IList<string> rightFields, bool isLessThan)
        {
            string comparison = isLessThan ? " < " : " > ";
            for (int i = 0; i < leftFields.Count; i++)
            {
                if (i != 0)
                {
                    builder.Append(" OR (");
                }
                for (int k = 0; k < i; k++)
                {
                    builder.Append(leftFields[k]);
                    builder.Append(" = ");
                    builder.Append(rightFields[k]);
                    builder.Append(" AND ");
                }
                builder.Append(leftFields[i]);
                builder.Append(comparison);
                builder.Append(rightFields[i]);
                if (i != 0)
                {
                    builder.Append(")");
                }
            }
        }

        /// <summary>
        /// Runs a tuple comparison across the specified columns of the tables.
        /// </summary>
        /// <param name="leftTable">name of left table used in comparison</param>
        /// <param name="rightTable">name of right table used in comparison</param>
        /// <param name="columnNames">name of columns in the tables</param>
        /// <param name="comparisonType">type of comparison</param> 
        /// <returns></returns>
        public static string TableTupleComparison(string leftTable, string rightTable, IList<string> columnNames, ComparisonType comparisonType)
        {
            // Same column names on both sides, with no quoting.
            return TableTupleComparison(leftTable, rightTable, columnNames, null, comparisonType);
        }

        /// <summary>
        /// Runs a tuple comparison across the specified columns of the tables.
        /// </summary>
        /// <param name="leftTable">name of left table used in comparison</param>
        /// <param name="rightTable">name of right table used in comparison</param>
        /// <param name="columnNames">name of columns in the tables</param>
        /// <param name="quoter">quotes each column name if non-null</param>
        /// <param name="comparisonType">type of comparison</param> 
        /// <returns></returns>
        public static string TableTupleComparison(string leftTable, string rightTable, IList<string> columnNames, IDataHelper quoter, ComparisonType comparisonType)
        {
            return TableTupleComparison(leftTable, columnNames, rightTable, columnNames, quoter, comparisonType);
        }

        /// <summary>
        /// Runs a tuple comparison across the specified columns of the tables.
        /// </summary>
        /// <param name="leftTable">name of left table used in comparison</param>
        /// <param name="leftColumns">left columns used in comparison</param>
        /// <param name="rightTable">name of right table used in comparison</param>
        /// <param name="rightColumns">right columns used in comparison</param>
        /// <param name="quoter">quotes each column name if non-null</param>
        /// <param name="comparisonType">type of comparison</param>
        /// <returns></returns>
        public static string TableTupleComparison(string leftTable, IList<string> leftColumns, string rightTable, IList<string> rightColumns, IDataHelper quoter, ComparisonType comparisonType)
        {
            // Quoting happens before the table prefix is added, so the result is table.[col] and
            // not [table.col].
            if (quoter != null)
            {
                leftColumns = QuoteColumns(quoter, leftColumns);
                rightColumns = QuoteColumns(quoter, rightColumns);
            }

            IList<string> leftFields = PrefixColumnNames(leftTable, leftColumns);
            IList<string> rightFields = PrefixColumnNames(rightTable, rightColumns);

            return TupleComparison(leftFields, rightFields, comparisonType);
        }

        private static IList<string> QuoteColumns(IDataHelper quoter, IList<string> columnNamesToQuote)
        {
            if (null == quoter)
            {
                throw new ArgumentNullException("quoter");
            }

            IList<string> qColumns = new List<string>();
            foreach (string column in columnNamesToQuote)
            {
                qColumns.Add(quoter.QuoteColumn(column));
            }
            return qColumns;
        }
        
        /// <summary>
        /// A null or empty table name leaves the columns unqualified, which lets SPParam
        /// comparisons work without a table.
        /// </summary>
        private static IList<string> PrefixColumnNames(string tableName, IList<string> columnNames)
        {
            string tablePrexisThatCanBeEmpty = String.IsNullOrEmpty(tableName) ? "" : tableName + ".";
            IList<string> prefixedFields = new List<string>();
            foreach (string column in columnNames)
            {
                prefixedFields.Add(tablePrexisThatCanBeEmpty + column);
            }
            return prefixedFields;
        }

        /// <summary>
        /// Produces a tuple comparison using the column names and parameter names(s) from each SPParam.
        /// If column names are escaped, quoter is required to correctly escape column names when
        /// they have a tableName prefix.
        /// </summary>
        /// <param name="tableName">prefix for SPParam column names</param>
        /// <param name="quoter">quoter to be used for qualifiedColumnNames</param>
        /// <param name="spParams">SPParams to use the column names and parameter names from</param>
        /// <param name="comparisonType">type of comparison</param>
        /// <returns>qualified comparison such as (table.column1 = @column1 AND table.column2 = @column2)
        /// given 'table', ComparisonType.Equal, 'column1', '@column1' and 'column2', '@column2'</returns>
        public static string SPParamTupleComparison(string tableName, IDataHelper quoter, ArrayList spParams, ComparisonType comparisonType)
        {
            // ParamBaseName is the column side and ParamPrefixedName the value side, so each
            // SPParam pairs its column with its own parameter.
            IList<string> qualifiedColumnNames = SPParamsToColumns(spParams);
            if (quoter != null)
            {
                qualifiedColumnNames = QuoteColumns(quoter, qualifiedColumnNames);
            }
            IList<string> prefixedFields = PrefixColumnNames(tableName, qualifiedColumnNames);
            IList<string> prefixedParams = SPParamsToParameters(spParams);

            return TupleComparison(prefixedFields, prefixedParams, comparisonType);
        }

        public static string SPParamTupleComparison(IDataHelper quoter, ArrayList spParams, ComparisonType comparisonType)
        {
            return SPParamTupleComparison("", quoter, spParams, comparisonType);
        }

        public static string SPParamTupleComparison(string tableName, ArrayList spParams, ComparisonType comparisonType)
        {
            return SPParamTupleComparison(tableName, null, spParams, comparisonType);
        }

        public static string SPParamTupleComparison(ArrayList spParams, ComparisonType comparisonType)
        {
            return SPParamTupleComparison("", null, spParams, comparisonType);
        }

        /// <summary>
        /// Extracts the Columns from a collection of SPParams
        /// </summary>
        /// <param name="spParams"></param>
        /// <returns></returns>
        private static IList<string> SPParamsToColumns(ArrayList spParams)
        {
            IList<string> columns = new List<string>();
            foreach (SPParam param in spParams)
            {
                columns.Add(param.ParamBaseName);
            }
            return columns; 
        }

        /// <summary>
        /// Extracts the Parameters from a collection of SPParams
        /// </summary>
        /// <param name="spParams"></param>
        /// <returns></returns>
        private static IList<string> SPParamsToParameters(ArrayList spParams)
        {
            IList<string> columns = new List<string>();
            foreach (SPParam param in spParams)
            {
                columns.Add(param.ParamPrefixedName);
            }
            return columns; 
        }

        /// <summary>
        /// Column list and VALUES list are both written in spParams order, so position i of each
        /// belongs to the same SPParam.
        /// </summary>
        public static string BuildSqlInsert(string schemaPrefix, string tableName, ArrayList spParams)
        {
            StringBuilder builder = new StringBuilder(@"
                INSERT INTO ");
            builder.Append(schemaPrefix);
            builder.Append(tableName);
            builder.Append(@" (
                    ");

            bool first = true;
            foreach (SPParam spParam in spParams)
            {
                if (!first)
                {
                    builder.Append(",\n                    ");
                }
                builder.Append(spParam.ParamBaseName);
                first = false;
            }

            builder.Append(@"
                ) VALUES (
                    ");

            first = true;
            foreach (SPParam spParam in spParams)
            {
                if (!first)
                {
                    builder.Append(",\n                    ");
                }
                builder.Append(spParam.ParamPrefixedName);
                first = false;
            }

            builder.Append(@"
                )
            ");

            return builder.ToString();
        }

        public static string BuildSimpleQuery(string schemaPrefix, string tablename, ArrayList spParams, IList<string> columns)
        {
            // A null prefix or parameter list is treated as empty; an empty list gives a query
            // with no WHERE clause.
            schemaPrefix = schemaPrefix ?? "";
            spParams = spParams ?? new ArrayList();

            if (String.IsNullOrEmpty(tablename))
            {
                throw new ArgumentException("tablename cannot be null or empty", "tablename");
            }

            if (null == columns || columns.Count == 0)
            {
                throw new ArgumentException("must specify columns to select", "columns");
            }

            StringBuilder builder = new StringBuilder(@"
                SELECT
                    ");
            bool first = true;
            foreach (string column in columns)
            {
                if (!first)
                {
                    builder.Append(",\n                    ");
                }
                builder.Append(column);
                first = false;
            }

            builder.Append(@"
                FROM
                    ");
            builder.Append(schemaPrefix);
            builder.Append(tablename);

            AppendWhereClauseParams(builder, spParams, null);

            return builder.ToString();
        }

        public static string BuildCountQuery(string schemaPrefix, string tablename, ArrayList spParams)
        {
            schemaPrefix = schemaPrefix ?? "";
            spParams = spParams ?? new ArrayList();

            if (String.IsNullOrEmpty(tablename))
            {
                throw new ArgumentException("tablename cannot be null or empty", "tablename");
            }


            StringBuilder builder = new StringBuilder(@"
                SELECT
                    COUNT(*)
                FROM
                    ");

            builder.Append(schemaPrefix);
            builder.Append(tablename);

            // With no parameters this counts every row of the table.
            AppendWhereClauseParams(builder, spParams, null);

            return builder.ToString();
        }

        public static string BuildSqlUpdate(string schemaPrefix, string tableName, ArrayList allParams)
        {
            // The table's primary key columns form the WHERE filter, and they are left out of the
            // SET list.
            IList<string> primaryKeyColNames = SchemaInfo.Current.GetPrimaryKeyColumns(tableName);

            return BuildSqlUpdate(schemaPrefix, tableName, allParams, primaryKeyColNames);
        }


        public static string BuildSqlUpdate(string schemaPrefix, string tableName, ArrayList allParams, IList<string> filterColumns)
        {
            StringBuilder builder = new StringBuilder(@"
                UPDATE
                    ");
            builder.Append(schemaPrefix);
            builder.Append(tableName);

            builder.Append(@"
                SET
                    ");

            bool first = true;
            foreach (SPParam param in allParams)
            {
                // Filter columns are only matched, never assigned. If every parameter is a filter
                // column, SET is left empty.
                if (!filterColumns.Contains(param.ParamBaseName))
                {
                    if (!first)
                    {
                        builder.Append(",\n                    ");
                    }
                    builder.Append(param.ParamBaseName);
                    builder.Append(" = ");
                    builder.Append(param.ParamPrefixedName);
                    first = false;
                }
            }

            // Each filter column is compared with @column, which assumes a parameter of that name
            // exists among allParams.
            AppendWhereClauseColumns(builder, AddOperatorsToColumns(filterColumns, CommonFunctions.ToList<SPParam>(allParams)), null);

            return builder.ToString();
        }

        /// <summary>
        /// Given a List of column names and a list of SPParam objects, this method will return a list of KeyValuePairs 
        /// that contain the column name and the operator that should be used in the query.  By default, the operator returned is "=".
        /// </summary>
        /// <param name="columns">The collection of columns being used in a query.</param>
        /// <param name="parameters">The collection of SPParames.  If an OperatingSPparam is found, we should use it's operator in the query.</param>
        /// <returns>Returns a list of KeyValuePairs that contain the column names and the corresponding operator to use in a query.</returns>
        private static IList<KeyValuePair<string,string>> AddOperatorsToColumns(IList<string> columns, IList<SPParam> parameters)
        {
            IList<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
            // Matching ignores case, so a column named "ID" picks up the operator from an
            // OperatingSPParam named "id".
            IDictionary<string, OperatingSPParam> paramDictionary = new Dictionary<string, OperatingSPParam>(StringComparer.OrdinalIgnoreCase);

            foreach(SPParam p in parameters)
            {
                OperatingSPParam opp = p as OperatingSPParam;
                if (opp != null)
                {
                    // Two OperatingSPParams whose names differ only by case make Add throw.
                    paramDictionary.Add(p.ParamBaseName, opp);
                }
            }

            foreach (string col in columns)
            {
                // Columns with no OperatingSPParam fall back to equality.
                string op = "=";
                if (paramDictionary.ContainsKey(col))
                {
                    op = GetOperatorForParam(paramDictionary[col]);
                }
                kv.Add(new KeyValuePair<string, string>(col,op));

            }

            return kv;
        }


        public static ArrayList ExtractQueryParamsFromRow(string query, DbRow row)
        {
            return ExtractQueryParamsFromRow(query, row.ToIDictionary());
        }

        public static ArrayList ExtractQueryParamsFromRow(string query, IDictionary<string, Object> row)
        {

            ArrayList queryParams = new ArrayList();
            foreach (string key in row.Keys)
            {
                // This is a plain substring test, so "@id" also matches inside "@idx" and a
                // parameter for id is added as well.
                if (query.Contains("@" + key))
                {
                    queryParams.Add(new SPParam(key, row[key]));
                }
            }
            return queryParams;
        }

        public static string BuildSqlDelete(string schemaPrefix, string tableName, ArrayList spParams)
        {
            StringBuilder builder = new StringBuilder(@"
                DELETE FROM
                    ");
            builder.Append(schemaPrefix);
            builder.Append(tableName);

            // With an empty spParams there is no WHERE clause and every row of the table is
            // deleted.
            AppendWhereClauseParams(builder, spParams, null);

            return builder.ToString();
        }

        /// <summary>
        /// returns an SQL where statment built from the list of SPParams
        ///
        /// tableAlias can be null if you don't want anything to prefix the column name
        /// </summary>
        public static string BuildSqlWhere(IList<SPParam> queryParameters, string tableAlias)
        {
            StringBuilder builder = new StringBuilder();

            AppendWhereClauseParams(builder, CommonFunctions.ToArrayList(queryParameters), tableAlias);

            return builder.ToString();
        }

        /// <summary>
        /// Appends a WHERE clause based on the given parameters if any exist
        ///
        /// If tableAlias is non-null, each column name is prefixed with tableAlias + "."
        /// </summary>
        /// <param name="queryBuilder"></param>
        /// <param name="spParams">Parameters used to build the WHERE clause</param>
        /// <param name="tableAlias">Either a valid table alias to prefix the side of the WHERE equality or null to not prefix the columns</param>
        private static void AppendWhereClauseParams(StringBuilder queryBuilder, ArrayList spParams, string tableAlias)
        {
            /* Create list of just wanted columns and operators */

            IList<KeyValuePair<string, string>> columnsAndOperators = new List<KeyValuePair<string, string>>(spParams.Count);

            foreach (SPParam param in spParams)
            {
                columnsAndOperators.Add(new KeyValuePair<string,string>(param.ParamBaseName,GetOperatorForParam(param)));
            }

            /* Append clause based on only needed columns */

            AppendWhereClauseColumns(queryBuilder, columnsAndOperators, tableAlias);
        }

        private static string GetOperatorForParam(SPParam p)
        {
            OperatingSPParam opp = p as OperatingSPParam;
            if (opp != null)
            {
                // IN takes a list of values, which the single "column op @column" form used here
                // cannot express.
                if (opp.ParamOperator == OperatingParamType.IN)
                {
                    throw new NotImplementedException("SqlUtilities does not support 'IN' OperatingSPParams");
                }
                return opp.ParamOperatorString;
            }
            return "=";
        }

        private static void AppendWhereClauseColumns(StringBuilder queryBuilder, IList<KeyValuePair<string, string>> columnsAndOperators, string tableAlias)
        {
            // No parameters means no WHERE keyword at all, rather than an empty clause.
            if (columnsAndOperators.Count == 0)
            {
                return;
            }

            queryBuilder.Append(@"
                WHERE
                    ");
            bool first = true;
            foreach(KeyValuePair<string,string> columnsOperatorPair in columnsAndOperators)
            {
                string columnName = columnsOperatorPair.Key;
                string op = columnsOperatorPair.Value;
                if (!first)
                {
                    queryBuilder.Append(@" AND
                    ");
                }

                // e.g. p.ParamBaseName [=] @p.ParamBaseName
                queryBuilder.Append((String.IsNullOrWhiteSpace(tableAlias) ? "" : tableAlias + ".") + columnName);
                queryBuilder.Append(" " + op + " ");
                // The parameter name is always @ plus the bare column name, even when the column
                // is prefixed with a table alias.
                queryBuilder.Append("@");
                queryBuilder.Append(columnName);


                first = false;
            }
        }

        /// <summary>
        /// Takes a string and returns a byte[] that is [Uncompressed Length as a 4 byte little endian][Encoded Deflated Bytes][0x2E padding if nessecary]
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] CompressTextToBlob(string data)
        {
            byte[] deflatedBytes = new byte[0];
            using (MemoryOutputStream output = new MemoryOutputStream())
            {
                using (InputStream input = new MemoryInputStream(Encoding.UTF8.GetBytes(data)))
                {
                    ZipFunctions.Deflate(input, output);
                    deflatedBytes = output.GetAsArray();
                }
            }

            // The stored length is the UTF-16 character count of the text, not its UTF-8 byte
            // count, and reading never uses it.
            byte[] lengthStringBytes = GetLittleEndiantFourByteStringLength(data);

            byte[] padding = new byte[0];
            // When the deflated data ends in a space byte, a '.' byte is appended so the blob does
            // not end in a space. Reading ignores any bytes after the deflate stream ends.
            if (Encoding.UTF8.GetString(new byte[] { deflatedBytes[deflatedBytes.Length - 1] }).Equals(" "))
            {
                padding = Encoding.UTF8.GetBytes(".");
            }

            byte[] paddedAndLengthedDeflated = new byte[lengthStringBytes.Length + deflatedBytes.Length + padding.Length];

            for (int i = 0; i < lengthStringBytes.Length; i++)
            {
                paddedAndLengthedDeflated[i] = lengthStringBytes[i];
            }

            for (int i = 0; i < deflatedBytes.Length; i++)
            {
                paddedAndLengthedDeflated[i + lengthStringBytes.Length] = deflatedBytes[i];
            }

            for (int i = 0; i < padding.Length; i++)
            {
                paddedAndLengthedDeflated[i + lengthStringBytes.Length + deflatedBytes.Length] = padding[i];
            }

            return paddedAndLengthedDeflated;
        }

        /// <summary>
        /// Takes a byte[] that is [Uncompressed Length as a 4 byte little endian][Encoded Deflated Bytes][0x2E padding if nessecary] and returns a string
        /// </summary>
        /// <param name="blob"></param>
        /// <returns></returns>
        public static string UncompressBlobToText(byte[] blob)
        {
            if (blob == null)
            {
                throw new ArgumentNullException("blob");
            }

            // Skips the 4-byte length header. A blob shorter than 4 bytes makes the array size
            // negative and throws.
            byte[] deflateSectionOfBlob = new byte[blob.Length - 4];

            Array.Copy(blob, 4, deflateSectionOfBlob, 0, deflateSectionOfBlob.Length);

            using(InputStream input = new MemoryInputStream(deflateSectionOfBlob))
            {
                using (MemoryOutputStream output = new MemoryOutputStream())
                {
                    ZipFunctions.Undeflate(input, output);

                    string s = output.GetAsString();

                    return s;
                }
            }
        }
        
        private static byte[] GetLittleEndiantFourByteStringLength(string str)
        {
            int length = str.Length;

            // Bytes are taken lowest first, for little-endian order; the cast to byte keeps the
            // low 8 bits. Example: length 300 = 0x12C gives {0x2C, 0x01, 0x00, 0x00}.
            int b2 = length >> 8;

            int b3 = length >> 16;

            int b4 = length >> 24;

            return new byte[] { (byte)length, (byte)b2, (byte)b3, (byte)b4 };
        }
    }
}
