using System;
using System.Collections.Generic;
using System.Globalization;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    /// <summary>
    /// Tracks row-copy progress for one table under ProgressId, as JSON-serialized values of the
    /// order columns of the last upgraded row.
    /// </summary>
    public class TableUpgradeInfo
    {
	    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TableUpgradeInfo));
	    
        private static readonly JsonConverter JSONConverter = new JsonConverter();

        public int SkippedRows;
        
        public TableUpgradeInfo(string identifier, string tableName)
        {
            // Rejects identifiers over 40 characters and table names over 30. The setters are
            // private, so these limits hold for the object's whole life.
            if (string.IsNullOrEmpty(identifier) || identifier.Length > 40)
            {
                throw new ArgumentException(
                    "identifier must be non-null, non-empty string of 40 or fewer characters", "identifier");
            }

            if (string.IsNullOrEmpty(tableName) || tableName.Length > 30)
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty string of 30 or fewer characters", "tableName");
            }

            ProgressId = identifier;
            TableName = tableName;
        	// The dictionary is created here with OrdinalIgnoreCase and never reassigned.
        	LastUpgradedRowKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public string ProgressId { get; private set; }

        public string TableName { get; private set; }

        /// <summary>
        /// Indicates if row copy queries should be ordered by timestamp (as opposed to ordering by primary key)
        /// If OrderByTimestamp is true, the timestamp column must be NOT NULL
        /// If OrderByTimestamp is false, the table must have at least one legacy primary key
        /// </summary>
        public bool OrderByTimestamp { get; set; }

        public TableInfo __TableInfo { get; set; }

        // This must be a case-insensitive Dictionary, as the ConfigurationStore does not guarentee that
        // enums will pass back with the values the same case as when they were set
        public IDictionary<string, string> LastUpgradedRowKeys { get; private set; }

        /// <summary>
        /// Replaces all stored keys with the given parameters. Duplicate names, even ones differing
        /// only in case, make Add throw ArgumentException after the dictionary was already cleared.
        /// </summary>
        public void SetKeysFromParameters(IList<SPParam> parameters)
        {
            if (__TableInfo == null)
            {
                throw new InvalidOperationException("Cannot call SetKeysFromParameters() unless __TableInfo is initialized");
            }

            LastUpgradedRowKeys.Clear();
            foreach (SPParam param in parameters)
            {
                object value = param.ParamValue;
                if (param.ParamType == SPParamType.DATETIME)
                {
                    // A DATETIME parameter must hold a boxed DateTime, otherwise the cast throws.
                    // ToUniversalTime treats Kind Unspecified as local time. The
                    // "yyyy-MM-ddTHH:mm:ss.fffZ" text keeps milliseconds and does not depend on
                    // culture or time zone.
                    DateTime dateTime = (DateTime) value;
                    value = dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ",
                                                                CultureInfo.InvariantCulture);
                }
                LastUpgradedRowKeys.Add(param.ParamBaseName, JSONConverter.SerializeToJSON(value));
            }
        }

        /// <summary>
        /// A list of column names representing all columns that are the key or nullable
        /// </summary>
        private IList<string> OrderColumns
        {
            // Recomputed on every access from __TableInfo and OrderByTimestamp, so changing either
            // changes which stored keys count as valid.
            get { return KeyOrderedRowFetcher.GetKeyParameterNames(__TableInfo, OrderByTimestamp); }
        }

        /// <summary>
        /// Returns null if upgraded row keys are valid, otherwise returns some string describing what's wrong with them
        /// </summary>
        private string ValidateUpgradedRowKeys()
        {
            // Stored keys must equal the order columns exactly. One missing key or one extra key
            // invalidates all progress.
            ICollection<string> orderablesCollection =
                new HashSet<string>(OrderColumns, StringComparer.OrdinalIgnoreCase);

            foreach (string orderable in orderablesCollection)
            {
                if (!LastUpgradedRowKeys.ContainsKey(orderable))
                {
                    return "LastUpgradedRowKeys must contain `" + orderable + "`";
                }
            }
            foreach (string upgradedColumn in LastUpgradedRowKeys.Keys)
            {
                if (!orderablesCollection.Contains(upgradedColumn))
                {
                    return "LastUpgradedRowKeys has extra column `" + upgradedColumn + "`";
                }
            }
            return null;
        }

        public IList<SPParam> GetParameters()
        {
            if (__TableInfo == null)
            {
                throw new InvalidOperationException("Cannot call GetParameters() unless __TableInfo is initialized");
            }

            IList<SPParam> parameters = new List<SPParam>();
            // With no stored progress, an empty list is returned.
            if (LastUpgradedRowKeys == null || LastUpgradedRowKeys.Count == 0)
            {
                return parameters;
            }

            string validation = ValidateUpgradedRowKeys();
            if (!string.IsNullOrEmpty(validation))
            {
                // There could be lots of reasons this could happen, including things like the upgrades being done in different modes.
                Logger.WarningFormat(
                    "Encountered error while validating row keys for {0}; clearing progress. Error was: \"{1}\"",
                    ProgressId, validation);
                // Without this, we'll keep encountering this error for every run until our progress finallys goes away
                LastUpgradedRowKeys.Clear();
                return parameters;
            }

            // Parameters come out in OrderColumns order and are typed from the __TableInfo schema.
            // All integer widths deserialize as long, and dates are stored as strings and parsed
            // back to DateTime. Any other type, such as BIT or DECIMAL, throws, so such columns
            // cannot serve as order columns.
            foreach (string column in OrderColumns)
            {
                SPParamType parameterType = __TableInfo.GetColumn(column).TypeDefinition.ParamType;
                Type valueType;
                switch (parameterType)
                {
                    case SPParamType.BIGINT:
                    case SPParamType.BYTE:
                    case SPParamType.INT:
                    case SPParamType.MEDIUM:
                    case SPParamType.SHORT:
                        valueType = typeof (long);
                        break;
                    case SPParamType.DATETIME:
                    case SPParamType.GUID:
                    case SPParamType.NVARCHAR:
                    case SPParamType.TIMESTAMP:
                    case SPParamType.VARCHAR:
                        valueType = typeof (string);
                        break;
                    case SPParamType.BINARY:
                        valueType = typeof (byte[]);
                        break;
                    default:
                        throw new InvalidOperationException("TableUpgradeInfo.GetParameters() unexpected SPParamType: " +
                                                            parameterType);
                }
                object deserializedParameter = JSONConverter.DeserializeJSON(LastUpgradedRowKeys[column], valueType);
                if (parameterType == SPParamType.DATETIME || parameterType == SPParamType.TIMESTAMP)
                {
                    // Reverses the text form written by SetKeysFromParameters.
                    deserializedParameter = ParserUtil.GetDateTimeFromString((string) deserializedParameter, false, false);
                }
                parameters.Add(new UpgradeSPParam(column, deserializedParameter, parameterType));
            }

            return parameters;
        }
    }
}
