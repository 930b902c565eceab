/*
 * Decides which logged values must be masked as "****". The static constructor reads RedactLogs
 * once. When it is on, BuildAllowedItems fills allowedItems with the lowercased names that may
 * appear in clear: every schema column, the external id and configuration type names, and every
 * configuration setting id or alias, minus those restricted by the RedactedTables,
 * UnRedactedColumns and RedactedItems pattern lists. Redact returns a value unchanged only when
 * redaction is off or the key name is allowed. ShouldRedact and allowedItems are shared static
 * state and stay fixed after type initialization.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{
    public static class LogRedactor
    {
        public const string Redacted = "****";
        public static bool ShouldRedact { get; private set; }
        /// <summary>
        /// Filled only in the last loop of BuildAllowedItems; if setup fails before that loop it
        /// stays empty, and every keyed value is masked.
        /// </summary>
        private static ICollection<string> allowedItems = new HashSet<string>();
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LogRedactor));


        static LogRedactor()
        {
            IBaseSettings baseSettings = ConfigurationManager.GetBaseSettings();
            // Read once per process; later changes to the setting do not affect this class.
            ShouldRedact = baseSettings.RedactLogs;

            if (ShouldRedact)
            {
                Logger.Info("LogRedactor is enabled.");
                try
                {
                    BuildAllowedItems(baseSettings);
                }
                catch (Exception e) // we can't not redact because of an error
                {
                    Logger.Error(
                        "Error setting up log redaction exemptions, defaulting to maximal redaction.", e);
                }
                // Int32.MaxValue and the non-redacting wrapper let the whole list be logged
                // without masking or truncation.
                Logger.Debug("LogRedactor allowed items/columns: " +
                             new NoRedactionToStringWrapper(allowedItems, Int32.MaxValue));
            }
        }

        private static void BuildAllowedItems(IBaseSettings settings)
        {
            // allItems holds every known name and restrictedItems holds the names to mask. Both
            // store lowercase text, which is why Redact lowercases the key before looking it up.
            ICollection<string> allItems = new HashSet<string>();
            ICollection<string> restrictedItems = new HashSet<string>();
            
            // always allow RegistrationId
            allItems.Add(typeof(ExternalRegistrationId).Name.ToLowerInvariant());
            // always allow PackageId
            allItems.Add(typeof(ExternalPackageId).Name.ToLowerInvariant());
            // always allow Context
            allItems.Add(typeof(ExternalConfiguration).Name.ToLowerInvariant());

            // Every table adds all its columns to allItems. Columns of tables whose whole name
            // matches a RedactedTables pattern are also added to restrictedItems.
            foreach (TableInfo tbl in SchemaInfo.Current.Tables)
            {
                AddColumnsToCollection(tbl, allItems);

                List<Regex> redactedTables = ParseRegexList(settings.RedactedTables);
                foreach (Regex rx in redactedTables)
                {
                    if (rx.IsMatch(tbl.Name))
                    {
                        AddColumnsToCollection(tbl, restrictedItems);
                    }
                }
            }

            // UnRedactedColumns can only lift names that a redacted table restricted: its patterns
            // are matched against restrictedItems, and the matches are removed.
            ICollection<string> unRedactedColumns = new List<string>();
            AddMatchingItems(restrictedItems, unRedactedColumns, settings.UnRedactedColumns);
            foreach (string s in unRedactedColumns)
            {
                restrictedItems.Remove(s);
            }

            // Setting ids and aliases are added after the column exemptions, so UnRedactedColumns
            // never applies to them.
            foreach (var setting in GeneratedConfigurationSettings.AllSettings.Values)
            {
                foreach (var settingId in setting.IdsWithAliases)
                {
                    var settingValue = settingId.ToLowerInvariant();
                    if (!allItems.Contains(settingValue))
                    {
                        allItems.Add(settingValue);
                    }
                }
            }

            // RedactedItems is applied last and can mask any known name, including a column just
            // lifted. Example: column learner_name in a redacted table, lifted by learner_.* but
            // also matched by RedactedItems .*name, stays masked.
            AddMatchingItems(allItems, restrictedItems, settings.RedactedItems);
            foreach (string s in allItems)
            {
                if (!restrictedItems.Contains(s))
                {
                    allowedItems.Add(s);
                }
            }
            Logger.Debug("LogRedactor excluded items/columns: " +
                         new NoRedactionToStringWrapper(restrictedItems, Int32.MaxValue));
        }

        /// <summary>
        /// Patterns are trimmed and anchored so they must match the whole name, ignoring case:
        /// "reg.*" becomes "^reg.*$". An invalid pattern throws from the Regex constructor, and the
        /// static constructor catches that.
        /// </summary>
        private static List<Regex> ParseRegexList(string[] regexps)
        {
            List<Regex> rxs = new List<Regex>();
            foreach (string re in regexps)
            {
                var trimmed = re.Trim();
                if (!trimmed.StartsWith("^"))
                {
                    trimmed = "^" + trimmed;
                }
                if (!trimmed.EndsWith("$"))
                {
                    trimmed = trimmed + "$";
                }
                rxs.Add(new Regex(trimmed, RegexOptions.IgnoreCase));
            }
            return rxs;
        }

        /// <summary>
        /// Adds each src entry that matches any of the patterns to target. A HashSet target
        /// collapses repeats; a List target keeps them.
        /// </summary>
        private static void AddMatchingItems(ICollection<string> src, ICollection<string> target, string[] regexps)
        {
            foreach (Regex rx in ParseRegexList(regexps))
            {
                foreach (string s in src)
                {
                    if (rx.IsMatch(s))
                    {
                        target.Add(s);
                    }
                }
            }
        }

        private static void AddColumnsToCollection(TableInfo tbl, ICollection<String> set)
        {
            foreach (ColumnInfo col in tbl.OrderedColumns)
            {
                string colName = col.Name.ToLowerInvariant();
                if (!set.Contains(colName))
                {
                    set.Add(colName);
                }
            }
        }

        public static object Redact(object value, string keyName)
        {
            if (ShouldRedact && 
                (keyName == null || 
                 !allowedItems.Contains(keyName.ToLowerInvariant().TrimStart('@', '?'))))
            {
                return Redacted;
            }
            return value;
        }

        public static object Redact(object value)
        {
            return Redact(value, null);
        }

        public static string Redact(string value)
        {
            // The cast holds because Redact returns either the input string or the Redacted
            // constant.
            return (string)Redact((object)value);
        }

        public static string Redact(string value, string keyName)
        {
            return (string)Redact((object)value, keyName);
        }

        /// <summary>
        /// Splits on '?' and masks only the query part, so "host/db?user=a" becomes "host/db?****".
        /// A string with no '?' is returned unchanged, and one with two or more is masked whole.
        /// Masking still happens only when ShouldRedact is on.
        /// </summary>
        public static string RedactJdbcConnectionString(string connectionString)
        {
            var vendorConnectionString = connectionString.Split('?');
            if (vendorConnectionString.Length > 2)
            {
                return Redact(connectionString);
            }
            if (vendorConnectionString.Length == 1)
            {
                return connectionString;
            }
            return vendorConnectionString[0] + "?" + Redact(vendorConnectionString[1]);
        }
    }
}
