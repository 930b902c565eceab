/*
 * Wraps one result row as two parallel lists, column names and values, kept in step by index, with
 * the SQL that produced it so errors can name the query. Name lookups scan the names in order
 * without regard to case and use the first match. Every typed reader fetches the raw value, by
 * name or by index, then converts it through one shared static helper per type. Those helpers
 * accept the shapes different databases return, such as bool, numbers, text, binary, Guid and
 * integer epoch times. Name-based nullable readers go through GetObjectIfPresent, so a missing
 * column reads like a database null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.DataHelp {

    /// <summary>
    /// One row of a query result: the column names (case-insensitive) and their values, plus the SQL that read it.
    /// Database nulls are held as null. The GetNullable* readers of value types give the NullConstants markers
    /// for null, and read a column the query did not return as null (optional columns, e.g. the heuristic
    /// package properties); the plain readers convert the value as it is and require the column.
    /// </summary>
    public class DbRow {
        /// <summary>
        /// Parallel to values: the name at index i belongs to the value at index i, and Add and
        /// Remove change both lists together to keep that pairing.
        /// </summary>
        private readonly List<string> columnNames;
        private readonly List<object> values;
        private readonly string sql;

        /// <summary>
        /// The lists are copied, so later Add or Remove calls on this row never change the caller's
        /// lists, and the caller's changes never reach the row.
        /// </summary>
        public DbRow(IList<string> columnNames, IList<object> values, string sql) {
            this.columnNames = new List<string>(columnNames);
            this.values = new List<object>(values);
            this.sql = sql;
        }

        /// <summary>
        /// Builds an independent copy through the main constructor, which copies the original's
        /// lists again.
        /// </summary>
        public DbRow(DbRow original) : this(original.columnNames, original.values, original.sql) { }

        public string Sql {
            get { return sql; }
        }

        public int ColumnCount {
            get { return columnNames.Count; }
        }

        public IList<string> ColumnNames {
            // AsReadOnly wraps the live list, so the view shows columns added or removed after it
            // was taken but cannot change them.
            get { return columnNames.AsReadOnly(); }
        }

        /// <summary>
        /// Linear scan with OrdinalIgnoreCase, so "Name" finds "NAME"; it returns -1 when absent,
        /// and the first index when a name appears twice.
        /// </summary>
        private int IndexOf(string columnName) {
            for (int i = 0; i < columnNames.Count; i++) {
                if (string.Equals(columnNames[i], columnName, StringComparison.OrdinalIgnoreCase)) {
                    return i;
                }
            }
            return -1;
        }

        public bool HasColumn(string columnName) {
            return IndexOf(columnName) >= 0;
        }

        /// <summary>
        /// Removing a column that is not present does nothing; only the first of two same-named
        /// columns is removed.
        /// </summary>
        public void Remove(string columnName) {
            int i = IndexOf(columnName);
            if (i >= 0) {
                columnNames.RemoveAt(i);
                values.RemoveAt(i);
            }
        }

        /// <summary>
        /// Appends without checking for an existing name, so a name added twice is found at its
        /// earlier position by every name lookup.
        /// </summary>
        public void Add(string columnName, object value) {
            columnNames.Add(columnName);
            values.Add(value);
        }

        /// <summary>
        /// Public entry to the same boolean rules the row readers use, for values that did not come
        /// from a row.
        /// </summary>
        public static bool DoConvertToBoolean(object value) {
            return ToBoolean(value);
        }

        /// <summary>
        /// When two columns share a name, ignoring case, the later one overwrites the earlier in
        /// the dictionary, unlike name lookups on the row.
        /// </summary>
        public IDictionary<string, object> ToIDictionary() {
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < columnNames.Count; i++) {
                result[columnNames[i]] = values[i];
            }
            return result;
        }

        /// <summary>
        /// Strict lookup: a missing column throws DataHelpException with the column and the query,
        /// instead of returning null.
        /// </summary>
        public object GetObject(string columnName) {
            int i = IndexOf(columnName);
            if (i < 0) {
                throw new DataHelpException("Column '" + columnName + "' is not in the result of: " + sql);
            }
            return values[i];
        }

        /// <summary>
        /// Returns null both for a missing column and for a database null; the name-based nullable
        /// readers cannot tell the two apart.
        /// </summary>
        private object GetObjectIfPresent(string columnName) {
            int i = IndexOf(columnName);
            return i < 0 ? null : values[i];
        }

        /// <summary>
        /// An index outside 0 to ColumnCount - 1 throws DataHelpException, not
        /// ArgumentOutOfRangeException.
        /// </summary>
        public object GetObject(int index) {
            if (index < 0 || index >= values.Count) {
                throw new DataHelpException("Column index " + index + " is not in the result of: " + sql);
            }
            return values[index];
        }

        public bool IsNull(string columnName) { return GetObject(columnName) == null; }
        public bool IsNull(int index) { return GetObject(index) == null; }

        /// <summary>
        /// A database null becomes the empty string here, while GetNullableString keeps it as null.
        /// </summary>
        public string GetString(string columnName) { return ToStringValue(GetObject(columnName)) ?? ""; }
        public string GetString(int index) { return ToStringValue(GetObject(index)) ?? ""; }

        public string GetNullableString(string columnName) { return ToStringValue(GetObjectIfPresent(columnName)); }
        /// <summary>
        /// Index-based nullable readers go through GetObject, so an out-of-range index still
        /// throws; only the name-based ones tolerate a missing column.
        /// </summary>
        public string GetNullableString(int index) { return ToStringValue(GetObject(index)); }

        /// <summary>The column's text, or defaultValue when the column is null.</summary>
        public string GetNullableString(string columnName, string defaultValue) { return ToStringValue(GetObjectIfPresent(columnName)) ?? defaultValue; }

        /// <summary>The column's value as the database gave it; null for a database null.</summary>
        public object GetNullableObject(string columnName) { return GetObjectIfPresent(columnName); }
        public object GetNullableObject(int index) { return GetObject(index); }

        /// <summary>
        /// A Guid, a 16-byte binary value or text all come back as one lowercase uuid string; see
        /// ToUuidString.
        /// </summary>
        public string GetUuidString(string columnName) { return ToUuidString(GetObject(columnName)); }
        public string GetUuidString(int index) { return ToUuidString(GetObject(index)); }

        /// <summary>
        /// Convert.ToInt32 turns a null object into 0, so a database null reads as 0 here, not as
        /// NullConstants.NullInt.
        /// </summary>
        public int GetInt(string columnName) { return Convert.ToInt32(GetObject(columnName), CultureInfo.InvariantCulture); }
        public int GetInt(int index) { return Convert.ToInt32(GetObject(index), CultureInfo.InvariantCulture); }

        /// <summary>
        /// A null or missing column gives the NullConstants.NullInt marker, not 0, so callers can
        /// tell it from a stored zero.
        /// </summary>
        public int GetNullableInt(string columnName) { return ToNullableInt(GetObjectIfPresent(columnName)); }
        public int GetNullableInt(int index) { return ToNullableInt(GetObject(index)); }

        /// <summary>A null enum column reads as NullConstants.UndefinedEnum.</summary>
        public int GetNullableEnumInt(string columnName) {
            object value = GetObjectIfPresent(columnName);
            return value == null ? NullConstants.UndefinedEnum : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public long GetLong(string columnName) { return Convert.ToInt64(GetObject(columnName), CultureInfo.InvariantCulture); }
        public long GetLong(int index) { return Convert.ToInt64(GetObject(index), CultureInfo.InvariantCulture); }

        public long GetNullableLong(string columnName) { return ToNullableLong(GetObjectIfPresent(columnName)); }
        public long GetNullableLong(int index) { return ToNullableLong(GetObject(index)); }

        public double GetDouble(string columnName) { return Convert.ToDouble(GetObject(columnName), CultureInfo.InvariantCulture); }
        public double GetDouble(int index) { return Convert.ToDouble(GetObject(index), CultureInfo.InvariantCulture); }

        public double GetNullableDouble(string columnName) { return ToNullableDouble(GetObjectIfPresent(columnName)); }
        public double GetNullableDouble(int index) { return ToNullableDouble(GetObject(index)); }

        public bool GetBoolean(string columnName) { return ToBoolean(GetObject(columnName)); }
        public bool GetBoolean(int index) { return ToBoolean(GetObject(index)); }

        public NullableBoolean GetNullableBoolean(string columnName) { return ToNullableBoolean(GetObjectIfPresent(columnName)); }
        public NullableBoolean GetNullableBoolean(int index) { return ToNullableBoolean(GetObject(index)); }

        public DateTime GetDateTime(string columnName) { return ToDateTime(GetObject(columnName)); }
        public DateTime GetDateTime(int index) { return ToDateTime(GetObject(index)); }

        /// <summary>A null date reads as NullConstants.NullDateTime.</summary>
        public DateTime GetNullableDateTime(string columnName) { return ToNullableDateTime(GetObjectIfPresent(columnName)); }
        public DateTime GetNullableDateTime(int index) { return ToNullableDateTime(GetObject(index)); }

        /// <summary>A null date reads as null.</summary>
        public NullableDateTime GetTrueNullableDateTime(string columnName) {
            object value = GetObjectIfPresent(columnName);
            return value == null ? null : new NullableDateTime(Convert.ToDateTime(value, CultureInfo.InvariantCulture));
        }

        public byte[] GetBytes(string columnName) { return ToBytes(GetObject(columnName)); }
        public byte[] GetBytes(int index) { return ToBytes(GetObject(index)); }

        public byte[] GetNullableBytes(string columnName) { return ToBytes(GetObjectIfPresent(columnName)); }
        /// <summary>
        /// Checks for null first and only then converts, so an existing null column returns null.
        /// </summary>
        public byte[] GetNullableBytes(int index) { return GetObject(index) == null ? null : GetBytes(index); }

        /// <summary>
        /// Shared text conversion: null stays null, binary becomes hex, and dates use a fixed
        /// invariant pattern of year-month-day, 24-hour time and milliseconds, so the text does not
        /// depend on the machine's culture.
        /// </summary>
        private static string ToStringValue(object value) {
            if (value == null) {
                return null;
            }
            // A binary column (a SHA-1 such as a document's content_hash) reads as its lowercase hex form, the form the
            // callers compare with.
            if (value is byte[] bytes) {
                return Util.EncryptUtils.ConvertDataToHexString(bytes);
            }
            if (value is DateTime dt) {
                return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Guid.ToString gives the lowercase hyphenated form; any other value goes through
        /// ToStringValue and is lowercased, so a stored uppercase id text compares equal to the
        /// same id read as a Guid.
        /// </summary>
        private static string ToUuidString(object value) {
            if (value == null) {
                return null;
            }
            if (value is Guid guid) {
                return guid.ToString();
            }
            if (value is byte[] bytes && bytes.Length == 16) {
                // Ids are written as their hex digits in order (EncryptUtils.ConvertHexStringToData),
                // so they are read back the same way, not in Guid's mixed byte order.
                return TorsaNor.ScormContentPlayer.Util.EncryptUtils.ConvertDataToUuidString(bytes);
            }
            return ToStringValue(value).ToLowerInvariant();
        }

        /// <summary>
        /// These markers stand in for database null in value types; a missing name-based column
        /// reads the same way.
        /// </summary>
        private static int ToNullableInt(object value) {
            return value == null ? NullConstants.NullInt : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        private static long ToNullableLong(object value) {
            return value == null ? NullConstants.NullLong : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        private static double ToNullableDouble(object value) {
            return value == null ? NullConstants.NullDouble : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static DateTime ToNullableDateTime(object value) {
            return value == null ? NullConstants.NullDateTime : ToDateTime(value);
        }

        /// <summary>
        /// Times kept as whole numbers (bigint columns such as the xAPI stored times) are
        /// milliseconds since the Unix epoch, UTC.
        /// </summary>
        private static DateTime ToDateTime(object value) {
            if (value is long || value is int) {
                // Integers count milliseconds from the Unix epoch with Kind Utc; for example
                // 90,000 gives one minute thirty seconds past the epoch.
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            // Everything else goes to Convert.ToDateTime, so a DateTime passes through and text is
            // parsed with invariant culture.
            return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Booleans come back as bool, as numbers (bit, tinyint, number(1)) or as text, depending on the DBMS.
        /// </summary>
        private static bool ToBoolean(object value) {
            // Null reads as false; the nullable reader handles null before it gets here.
            if (value == null) {
                return false;
            }
            if (value is bool b) {
                return b;
            }
            if (value is string s) {
                s = s.Trim();
                // After trimming, only "1", "true" and "y" count as true, with "true" and "y" in
                // any case; "0", "false", "N" and "yes" are all false.
                return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)
                       || s.Equals("y", StringComparison.OrdinalIgnoreCase);
            }
            if (value is byte[] bytes) {
                // Binary flags are true when their first byte is non-zero, and false when the
                // array is empty.
                return bytes.Length > 0 && bytes[0] != 0;
            }
            // Any other numeric type is true when it is non-zero, so 0.5 is true; a type that
            // Convert.ToDecimal cannot take throws.
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0m;
        }

        private static NullableBoolean ToNullableBoolean(object value) {
            // Null stays null so a missing answer differs from false; any other value follows
            // ToBoolean.
            return value == null ? null : new NullableBoolean(ToBoolean(value));
        }

        /// <summary>
        /// Byte arrays pass through unchanged. A Guid becomes Guid.ToByteArray's bytes, with its
        /// first three groups little-endian, which is not the in-order hex layout that ToUuidString
        /// reads from 16-byte values. Any other value becomes the UTF-8 bytes of its invariant
        /// text.
        /// </summary>
        private static byte[] ToBytes(object value) {
            if (value == null) {
                return null;
            }
            if (value is byte[] bytes) {
                return bytes;
            }
            if (value is Guid guid) {
                return guid.ToByteArray();
            }
            return System.Text.Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
