/*
 * Carries one import through its stages on a single staging table. LoadData adds ImportAction and
 * ID columns to the table CsvReader builds. ValidateData checks every row over one PostgreSQL
 * connection, resolves each row to an existing ID (given, or found by its key columns) and sets
 * ImportAction to Insert, Update or Rejected. ImportData then writes only Insert and Update rows,
 * fills in new IDs and saves the run through DataImport.Save; Rollback later deletes the rows a
 * saved run inserted. Each stage reads columns the previous one wrote, so the calls must come in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Npgsql;

namespace BrasaRa.DataObjects.DBImport
{
    /// <summary>
    /// The work of every data import: the file's rows are staged (all text, with their line number, ImportAction and ID),
    /// validated against the import's columns (types, required values, lookups, the key that finds an existing row), then
    /// inserted into or updated in the import's table. Blank cells leave a column as it is on update. The import is recorded
    /// (DataImport) with its rows, so the rows it inserted can be rolled back.
    /// </summary>
    public abstract class DataImportBase : DataImportInterface
    {
        /// <summary>
        /// Stored as text in the ImportAction column and in the saved XML, so the member names are
        /// what ImportData, Rows and Rollback compare.
        /// </summary>
        public enum DataImportRowAction
        {
            Insert,
            Update,
            Rejected
        }

        public const string ImportActionColumnName = "ImportAction";
        public const string IDColumnName = "ID";

        /// <summary>
        /// The user recorded as the importer in Save and as the one who rolled back in
        /// MarkRolledBack.
        /// </summary>
        protected readonly int UserID;
        private readonly DataImportType.DataImportTypes _type;
        private readonly string _tableName;
        /// <summary>
        /// Holds the errors of the last Rollback only; validation and import errors are kept on the
        /// staging rows instead.
        /// </summary>
        private readonly List<DataImportError> _errors = new List<DataImportError>();

        protected DataImportBase(int userId, DataImportType.DataImportTypes type, string tableName)
        {
            UserID = userId;
            _type = type;
            _tableName = tableName;
            // Keys are compared ignoring case, so two columns whose names differ only in case
            // cannot both be added.
            ExpectedColumns = new Dictionary<string, ExpectedColumn>(StringComparer.OrdinalIgnoreCase);
            ImportParameters = new Dictionary<string, bool>();
            // This goes through the setter, so the path starts as the Data/Temp folder rather than
            // null.
            ImportFilesTempPath = null;
        }

        public virtual string DisplayName { get { return DataImportType.Name(_type); } }
        public DataTable StagingData { get; private set; }
        public Dictionary<string, ExpectedColumn> ExpectedColumns { get; private set; }
        public Dictionary<string, bool> ImportParameters { get; private set; }
        private string _importFilesTempPath;

        /// <summary>The folder of the files the rows name (imports that take files); blank means the site's Data/Temp folder.</summary>
        public string ImportFilesTempPath
        {
            get { return _importFilesTempPath; }
            set { _importFilesTempPath = string.IsNullOrWhiteSpace(value) ? Path.Combine(Database.DataDirectory, "Temp") : value; }
        }
        public virtual bool AllowFileUpload { get { return false; } }
        public virtual bool AllowRollback { get { return true; } }
        public int InsertRows { get; private set; }
        public int UpdateRows { get; private set; }
        public int DeleteRows { get; private set; }
        public int ErrorRows { get; private set; }

        public bool HasErrors
        {
            // True when any row has a row error or a column error, whether set by validation or by
            // ImportData.
            get { return StagingData != null && StagingData.Rows.Cast<DataRow>().Any(r => r.HasErrors); }
        }

        public virtual string SummaryHtml
        {
            get
            {
                var html = new StringBuilder();
                html.Append("<p>").Append(HttpUtility.HtmlEncode(DisplayName)).Append(": ");
                html.Append(string.Join(", ", ExpectedColumns.Values.Where(c => !c.IsHidden)
                    .Select(c => c.IsRequired ? "<b>" + HttpUtility.HtmlEncode(c.Name) + "</b>" : HttpUtility.HtmlEncode(c.Name))));
                html.Append(".</p><p>Columns in bold are required. A row whose ");
                html.Append(string.Join(", ", ExpectedColumns.Values.Where(c => c.IsKey).Select(c => HttpUtility.HtmlEncode(c.Name))));
                html.Append(" (or ID) matches an existing row updates it; blank cells leave a value as it is.</p>");
                return html.ToString();
            }
        }

        /// <summary>Adds a column of the import file (in the order of the template).</summary>
        protected internal ExpectedColumn AddColumn(string name, string dbColumn, Type type, bool required = false, bool key = false)
        {
            // Key columns get ColumnSelectDisabled, which makes ImportData write them on update
            // even without IncludeInUpdate. A repeated name makes Dictionary.Add throw.
            var column = new ExpectedColumn(name, dbColumn, type) { IsRequired = required, IsKey = key, ColumnSelectDisabled = key };
            ExpectedColumns.Add(name, column);
            return column;
        }

        /// <summary>Further rules of a row (set column errors on it).</summary>
        protected virtual void ValidateRow(DataRow row, bool insert)
        {
        }

        /// <summary>Further values of a row to write (table column → value), e.g. fixed values of new rows.</summary>
        protected virtual void SetValues(DataRow row, Dictionary<string, object> values, bool insert)
        {
        }

        /// <summary>What a written row keeps beside its table row (e.g. its file), once its id is known.</summary>
        protected virtual void RowWritten(Dictionary<string, object> values, int id)
        {
        }

        public void LoadData(Stream csv)
        {
            // The whole file is read into memory before any check. CsvReader's errors (empty file,
            // blank or repeated headers, an unclosed quote) reach the caller as
            // InvalidDataException.
            LoadData(CsvReader.Read(csv));
        }

        public void LoadData(DataTable stagingData)
        {
            // With a null table, HasErrors and the row getters treat the import as having no rows.
            StagingData = stagingData;
            if (StagingData == null)
            {
                return;
            }
            if (!StagingData.Columns.Contains(ImportActionColumnName))
            {
                StagingData.Columns.Add(ImportActionColumnName, typeof(string));
            }
            // A file exported by GetExportDataTable already has an ID column. Its values stay, and
            // ValidateOne treats them as the IDs to update.
            if (!StagingData.Columns.Contains(IDColumnName))
            {
                StagingData.Columns.Add(IDColumnName, typeof(string));
            }
        }

        /// <summary>Empty when the file has every required column, else the message naming the columns it lacks.</summary>
        public string ValidateRequiredColumnNames()
        {
            // Only presence is checked, by header name; optional and key columns may be absent.
            var missing = ExpectedColumns.Values.Where(c => c.IsRequired && !StagingData.Columns.Contains(c.Name)).Select(c => c.Name).ToList();
            return missing.Count == 0 ? string.Empty
                : string.Format(CultureInfo.InvariantCulture, "The file lacks the required column(s): {0}.", string.Join(", ", missing));
        }

        public void ValidateData()
        {
            // Shared by all rows so that a key repeated later in the file is caught. Each key maps
            // to the row number where it first appeared.
            var keys = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            using (NpgsqlConnection connection = Open())
            {
                foreach (DataRow row in StagingData.Rows)
                {
                    // Errors are cleared first, so validating again starts each row fresh.
                    row.ClearErrors();
                    ValidateOne(connection, row, keys);
                }
            }
        }

        /// <summary>
        /// Decides whether the row updates an existing row (found from its ID cell, else its key
        /// columns) or inserts a new one. It sets column errors and writes ImportAction and the
        /// resolved ID into the row.
        /// </summary>
        private void ValidateOne(NpgsqlConnection connection, DataRow row, Dictionary<string, int> keys)
        {
            int? existingId = null;
            string givenId = Text(row, IDColumnName);
            if (givenId.Length > 0)
            {
                int id;
                // Text that is not an integer gets the same message as an ID that no row has.
                if (!int.TryParse(givenId, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || !Exists(connection, id))
                {
                    row.SetColumnError(IDColumnName, "No row has this ID.");
                }
                else
                {
                    existingId = id;
                }
            }

            foreach (ExpectedColumn column in ExpectedColumns.Values.Where(c => StagingData.Columns.Contains(c.Name)))
            {
                string text = Text(row, column.Name);
                if (text.Length == 0)
                {
                    // existingId here comes only from the ID cell. The key lookup runs later, so a
                    // row that will match by key still needs its required cells.
                    if (column.IsRequired && !existingId.HasValue)
                    {
                        row.SetColumnError(column.Name, "A value is required.");
                    }
                    continue;
                }
                object value;
                string error;
                // Parses the cell and, for lookup columns, resolves it. The value is discarded
                // here and worked out again in ImportData.
                if (!TryValue(connection, column, text, out value, out error))
                {
                    row.SetColumnError(column.Name, error);
                }
            }

            List<ExpectedColumn> keyColumns = ExpectedColumns.Values.Where(c => c.IsKey).ToList();
            // The key lookup runs only for rows with no ID, no errors so far and every key cell
            // filled. So each key value has already passed TryValue above.
            if (!existingId.HasValue && !row.HasErrors && keyColumns.Count > 0 && keyColumns.All(c => Text(row, c.Name).Length > 0))
            {
                existingId = FindByKey(connection, row, keyColumns);
            }
            if (keyColumns.Count > 0 && keyColumns.All(c => Text(row, c.Name).Length > 0))
            {
                // The key is the trimmed texts joined by a control character, matched ignoring
                // case. The texts are not parsed, so 01 and 1 are different keys. Example: rows 2
                // and 5 with the same key give row 5 the error Repeats row 2.
                string key = string.Join("\u0001", keyColumns.Select(c => Text(row, c.Name)));
                int firstRow;
                if (keys.TryGetValue(key, out firstRow))
                {
                    row.SetColumnError(keyColumns[0].Name, string.Format(CultureInfo.InvariantCulture, "Repeats row {0}.", firstRow));
                }
                else
                {
                    // Needs the RowNumber column, which CsvReader.Read adds. The first row with a
                    // key is recorded even when it has other errors.
                    keys[key] = Convert.ToInt32(row[CsvReader.RowNumberColumnName], CultureInfo.InvariantCulture);
                }
            }

            // The subclass's rules run last, before the action is chosen, so an error they set
            // makes the row Rejected.
            ValidateRow(row, !existingId.HasValue);
            if (existingId.HasValue)
            {
                // The found ID is written back as text; ImportData, RowWritten and the saved XML
                // read it from here.
                row[IDColumnName] = existingId.Value.ToString(CultureInfo.InvariantCulture);
            }
            // Any error makes the row Rejected. Otherwise it becomes Update when an ID was given
            // or found, and Insert when not.
            row[ImportActionColumnName] = (row.HasErrors ? DataImportRowAction.Rejected : existingId.HasValue ? DataImportRowAction.Update : DataImportRowAction.Insert).ToString();
        }

        public void ImportData()
        {
            // DeleteRows keeps its value from any rollback; only the import counters restart.
            InsertRows = UpdateRows = ErrorRows = 0;
            using (NpgsqlConnection connection = Open())
            {
                // Read once per import from the database schema, and used only to fill new rows.
                Dictionary<string, Type> notNullColumns = NotNullColumnsWithoutDefault(connection);
                foreach (DataRow row in StagingData.Rows)
                {
                    string action = Text(row, ImportActionColumnName);
                    // Rows rejected by validation, and rows never validated (blank action), are
                    // counted as errors and not written.
                    if (action != DataImportRowAction.Insert.ToString() && action != DataImportRowAction.Update.ToString())
                    {
                        ErrorRows++;
                        continue;
                    }
                    bool insert = action == DataImportRowAction.Insert.ToString();
                    try
                    {
                        // Keyed by table column name, compared exactly, so SetValues can overwrite
                        // a file value by using the same name.
                        var values = new Dictionary<string, object>(StringComparer.Ordinal);
                        foreach (ExpectedColumn column in ExpectedColumns.Values.Where(c => c.DbColumn != null && StagingData.Columns.Contains(c.Name)))
                        {
                            string text = Text(row, column.Name);
                            // Blank cells are never written. On update, a filled cell is written
                            // only when its column has IncludeInUpdate, is required or is a key
                            // column; other columns keep their stored values.
                            if (text.Length == 0 || (!insert && !column.IncludeInUpdate && !column.IsRequired && !column.ColumnSelectDisabled))
                            {
                                continue;
                            }
                            object value;
                            string error;
                            // The value is parsed and looked up again here. A failure now throws
                            // and rejects only this row.
                            if (!TryValue(connection, column, text, out value, out error))
                            {
                                throw new InvalidDataException(column.Name + ": " + error);
                            }
                            values[column.DbColumn] = value;
                        }
                        // The subclass may add or replace values after the file's ones are in.
                        SetValues(row, values, insert);
                        if (insert)
                        {
                            // For inserts only, a NOT NULL column with no default that got no
                            // value takes ZeroValue, e.g. 0 for an integer column or an empty
                            // string for a text column.
                            foreach (var column in notNullColumns.Where(c => !values.ContainsKey(c.Key)))
                            {
                                values[column.Key] = ZeroValue(column.Value);
                            }
                            // The new ID is stored in the staging row, so the saved run can be
                            // rolled back and RowWritten receives it.
                            row[IDColumnName] = Insert(connection, values).ToString(CultureInfo.InvariantCulture);
                            InsertRows++;
                        }
                        else
                        {
                            // Update does nothing when no value is to be written, but the row
                            // still counts as updated.
                            Update(connection, int.Parse(Text(row, IDColumnName), CultureInfo.InvariantCulture), values);
                            UpdateRows++;
                        }
                        // For both inserts and updates, the ID is read back from the staging row,
                        // where it is now always set.
                        RowWritten(values, int.Parse(Text(row, IDColumnName), CultureInfo.InvariantCulture));
                    }
                    catch (Exception e) when (e is PostgresException || e is InvalidDataException || e is FormatException)
                    {
                        // Only database, data and format errors reject a single row; any other
                        // exception ends the import before the run is saved. Each row is written
                        // on its own, so rows written earlier stay written.
                        row.RowError = e.Message;
                        row[ImportActionColumnName] = DataImportRowAction.Rejected.ToString();
                        ErrorRows++;
                    }
                }
            }
            // The run is saved even when every row failed. It can be rolled back only when it
            // inserted at least one row.
            DataImport.Save(_type, UserID, StagingData, InsertRows > 0);
        }

        /// <summary>Deletes the rows the import inserted (rows in use elsewhere stay, with an error), and marks it rolled back.</summary>
        public void Rollback(DataImport dataImport)
        {
            DeleteRows = ErrorRows = 0;
            _errors.Clear();
            var data = new DataSet();
            // The saved XML has no schema, so every column reads back as text and the values are
            // compared as strings.
            data.ReadXml(dataImport.ImportData.CreateReader());
            using (NpgsqlConnection connection = Open())
            {
                foreach (DataRow row in data.Tables.Count == 0 ? new DataRow[0] : data.Tables[0].Rows.Cast<DataRow>().ToArray())
                {
                    int id;
                    // Only rows the run inserted and whose ID parses are deleted; rows it updated
                    // keep their new values.
                    if (!row.Table.Columns.Contains(ImportActionColumnName) || row[ImportActionColumnName].ToString() != DataImportRowAction.Insert.ToString()
                        || !int.TryParse(row[IDColumnName].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        continue;
                    }
                    try
                    {
                        using (var command = new NpgsqlCommand("DELETE FROM \"" + _tableName + "\" WHERE \"ID\" = @id", connection))
                        {
                            command.Parameters.AddWithValue("id", id);
                            command.ExecuteNonQuery();
                        }
                        DeleteRows++;
                    }
                    catch (PostgresException e)
                    {
                        // A delete that PostgreSQL refuses leaves the row in place and is reported
                        // with the row's line number and the database's message.
                        ErrorRows++;
                        _errors.Add(new DataImportError { RowNumber = row[CsvReader.RowNumberColumnName].ToInt(0), ColumnName = IDColumnName, Message = e.MessageText });
                    }
                }
            }
            // The run is marked rolled back even when some deletes failed; those rows are listed
            // by GetErrors().
            dataImport.MarkRolledBack(UserID);
        }

        public DataRow[] GetErrorRows() { return Rows(DataImportRowAction.Rejected); }
        public DataRow[] GetUpdateRows() { return Rows(DataImportRowAction.Update); }
        public DataRow[] GetInsertRows() { return Rows(DataImportRowAction.Insert); }

        /// <summary>
        /// Before ValidateData every action is blank, so all three getters return no rows.
        /// </summary>
        private DataRow[] Rows(DataImportRowAction action)
        {
            return StagingData == null ? new DataRow[0]
                : StagingData.Rows.Cast<DataRow>().Where(r => Text(r, ImportActionColumnName) == action.ToString()).ToArray();
        }

        /// <summary>The errors of the last rollback.</summary>
        public List<DataImportError> GetErrors()
        {
            // Returns a copy, so callers cannot change the stored list.
            return _errors.ToList();
        }

        /// <summary>The errors of a staging table's rows, a row and column each, by line.</summary>
        public static List<DataImportError> GetErrors(DataTable stagingData)
        {
            var errors = new List<DataImportError>();
            foreach (DataRow row in stagingData.Rows.Cast<DataRow>().Where(r => r.HasErrors))
            {
                int line = stagingData.Columns.Contains(CsvReader.RowNumberColumnName) ? row[CsvReader.RowNumberColumnName].ToInt(0) : 0;
                if (row.RowError.Length > 0)
                {
                    errors.Add(new DataImportError { RowNumber = line, ColumnName = string.Empty, Message = row.RowError });
                }
                errors.AddRange(row.GetColumnsInError().Select(c => new DataImportError { RowNumber = line, ColumnName = c.ColumnName, Message = row.GetColumnError(c) }));
            }
            // OrderBy is stable, so within a line the row error stays before the column errors.
            return errors.OrderBy(e => e.RowNumber).ToList();
        }

        public string GetValidationCountHtml()
        {
            // The three counts need not add up to the total when some rows were never validated.
            return string.Format(CultureInfo.InvariantCulture, "{0} rows: {1} new, {2} to update, {3} with errors.",
                StagingData.Rows.Count, GetInsertRows().Length, GetUpdateRows().Length, GetErrorRows().Length);
        }

        public string GetImportCountHtml()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} rows added, {1} rows updated, {2} rows not imported.", InsertRows, UpdateRows, ErrorRows);
        }

        /// <summary>
        /// The parameters come as updated, inserted, errors, while the text lists added rows first.
        /// </summary>
        public string GetSavedImportDetailsHtml(int updatedCount, int insertedCount, int errorCount)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} rows added, {1} rows updated, {2} rows not imported.", insertedCount, updatedCount, errorCount);
        }

        /// <summary>
        /// The import's columns (a template: no rows, and when minimal only the required and key columns), or every row of
        /// its table with its ID, ready to be edited and imported again.
        /// </summary>
        public DataTable GetExportDataTable(bool headersOnly, bool minimalImportOnly)
        {
            // Hidden columns never appear; a minimal export keeps only required and key columns.
            List<ExpectedColumn> columns = ExpectedColumns.Values.Where(c => !c.IsHidden && (!minimalImportOnly || c.IsRequired || c.IsKey)).ToList();
            var table = new DataTable(DisplayName);
            if (!headersOnly)
            {
                // A template has no ID column. A full export puts ID first so that re-importing
                // the edited file updates the same rows.
                table.Columns.Add(IDColumnName, typeof(int));
            }
            foreach (ExpectedColumn column in columns)
            {
                table.Columns.Add(column.Name, typeof(string));
            }
            if (headersOnly)
            {
                return table;
            }

            // Columns with neither a table column nor ExportSql stay blank in the export.
            // ExportSql is an SQL expression over the table, which has the alias t.
            List<ExpectedColumn> stored = columns.Where(c => c.DbColumn != null || c.ExportSql != null).ToList();
            string sql = "SELECT t.\"ID\"" + string.Concat(stored.Select(c => ", " + (c.ExportSql ?? "t.\"" + c.DbColumn + "\"")))
                + " FROM \"" + _tableName + "\" t ORDER BY t.\"ID\"";
            using (NpgsqlConnection connection = Open())
            using (var command = new NpgsqlCommand(sql, connection))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    row[IDColumnName] = reader.GetInt32(0);
                    for (int i = 0; i < stored.Count; i++)
                    {
                        // Reader column 0 is ID, so stored column i is read at i + 1.
                        object value = reader.GetValue(i + 1);
                        // Nulls become empty cells. Dates use the same fixed invariant format as
                        // CsvWriter, so the file can be imported again as it is.
                        row[stored[i].Name] = value == DBNull.Value ? string.Empty
                            : value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                            : Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>Marks the row's column in error (the row itself when the file lacks the column).</summary>
        protected static void SetError(DataRow row, string column, string message)
        {
            // Example: when the file lacks an Email column and RowError is already Bad ID, the row
            // error becomes "Bad ID; Email: " followed by the message.
            if (row.Table.Columns.Contains(column))
            {
                row.SetColumnError(column, message);
            }
            else
            {
                row.RowError = row.RowError.Length == 0 ? column + ": " + message : row.RowError + "; " + column + ": " + message;
            }
        }

        protected static string Text(DataRow row, string column)
        {
            // A missing column or a DBNull cell reads as empty text, so absent columns behave like
            // blank cells.
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString().Trim() : string.Empty;
        }

        private static NpgsqlConnection Open()
        {
            // The caller owns the opened connection and disposes it.
            var connection = new NpgsqlConnection(Database.GetVelreVioConnectionString());
            connection.Open();
            return connection;
        }

        /// <summary>The cell's value as the column's type, through its lookup when it has one.</summary>
        private static bool TryValue(NpgsqlConnection connection, ExpectedColumn column, string text, out object value, out string error)
        {
            error = null;
            value = null;
            // The cell is parsed first, so the lookup query receives a typed value as parameter
            // @v. The query's single result, not the cell, becomes the value written.
            if (!TryParse(column.Type, text, out value))
            {
                error = "Not a valid " + TypeName(column.Type) + ".";
                return false;
            }
            if (column.LookupSql != null)
            {
                using (var command = new NpgsqlCommand(column.LookupSql, connection))
                {
                    command.Parameters.AddWithValue("v", value);
                    value = command.ExecuteScalar();
                }
                // ExecuteScalar gives null when the lookup finds no row and DBNull when the found
                // value is NULL; both count as not found.
                if (value == null || value == DBNull.Value)
                {
                    error = "'" + text + "' is not found.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// On failure, value may still hold the type's default, so callers must check the result.
        /// </summary>
        internal static bool TryParse(Type type, string text, out object value)
        {
            value = null;
            if (type == typeof(string))
            {
                value = text;
                return true;
            }
            if (type == typeof(int))
            {
                int n;
                // NumberStyles.Integer allows a sign and surrounding spaces but no separators, so
                // 1,000 fails.
                bool ok = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
                value = n;
                return ok;
            }
            if (type == typeof(decimal))
            {
                decimal d;
                // NumberStyles.Number allows thousands separators and a decimal point: 1,234.5
                // gives 1234.5.
                bool ok = decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
                value = d;
                return ok;
            }
            if (type == typeof(bool))
            {
                // Matching ignores case; anything else, such as 2, is not a yes/no value.
                switch (text.ToLowerInvariant())
                {
                    case "true": case "yes": case "y": case "1": value = true; return true;
                    case "false": case "no": case "n": case "0": value = false; return true;
                    default: return false;
                }
            }
            if (type == typeof(DateTime))
            {
                DateTime date;
                // The invariant culture is tried first, so a date that could be read either way is
                // taken month first. Only text it rejects falls back to the server's current
                // culture.
                bool ok = DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
                value = date;
                return ok;
            }
            // NotSupportedException is not among the exceptions ImportData catches per row. A
            // column of another type therefore stops the whole import, and ValidateData too.
            throw new NotSupportedException("Import columns of type " + type.Name + " are not read.");
        }

        private static string TypeName(Type type)
        {
            return type == typeof(int) ? "whole number" : type == typeof(decimal) ? "number" : type == typeof(bool) ? "yes/no value" : type == typeof(DateTime) ? "date" : "text";
        }

        private bool Exists(NpgsqlConnection connection, int id)
        {
            // ExecuteScalar returns null when no row matches.
            using (var command = new NpgsqlCommand("SELECT 1 FROM \"" + _tableName + "\" WHERE \"ID\" = @id", connection))
            {
                command.Parameters.AddWithValue("id", id);
                return command.ExecuteScalar() != null;
            }
        }

        private int? FindByKey(NpgsqlConnection connection, DataRow row, List<ExpectedColumn> keyColumns)
        {
            var where = new List<string>();
            using (var command = new NpgsqlCommand { Connection = connection })
            {
                for (int i = 0; i < keyColumns.Count; i++)
                {
                    object value;
                    string error;
                    // Each key cell is resolved the same way as in validation, so a lookup key is
                    // matched on its resolved value. Text keys compare ignoring case through
                    // lower(), and other keys compare exactly.
                    TryValue(connection, keyColumns[i], Text(row, keyColumns[i].Name), out value, out error);
                    where.Add(value is string ? "lower(\"" + keyColumns[i].DbColumn + "\") = lower(@k" + i + ")" : "\"" + keyColumns[i].DbColumn + "\" = @k" + i);
                    command.Parameters.AddWithValue("k" + i, value);
                }
                // When several rows match, the one with the lowest ID is taken.
                command.CommandText = "SELECT \"ID\" FROM \"" + _tableName + "\" WHERE " + string.Join(" AND ", where) + " ORDER BY \"ID\" LIMIT 1";
                object id = command.ExecuteScalar();
                return id == null ? (int?)null : Convert.ToInt32(id, CultureInfo.InvariantCulture);
            }
        }

        private int Insert(NpgsqlConnection connection, Dictionary<string, object> values)
        {
            var names = values.Keys.ToList();
            // The columns are the values' keys: file columns, SetValues additions and zero-filled
            // columns. RETURNING gives back the new row's ID.
            string sql = "INSERT INTO \"" + _tableName + "\" (" + string.Join(", ", names.Select(n => "\"" + n + "\"")) + ") VALUES ("
                + string.Join(", ", names.Select((n, i) => "@p" + i)) + ") RETURNING \"ID\"";
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < names.Count; i++)
                {
                    // A null value is sent as DBNull, so a subclass can write SQL NULL.
                    command.Parameters.AddWithValue("p" + i, values[names[i]] ?? DBNull.Value);
                }
                return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        private void Update(NpgsqlConnection connection, int id, Dictionary<string, object> values)
        {
            // With nothing to set, no statement is run.
            if (values.Count == 0)
            {
                return;
            }
            var names = values.Keys.ToList();
            string sql = "UPDATE \"" + _tableName + "\" SET " + string.Join(", ", names.Select((n, i) => "\"" + n + "\" = @p" + i)) + " WHERE \"ID\" = @id";
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < names.Count; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[names[i]] ?? DBNull.Value);
                }
                command.Parameters.AddWithValue("id", id);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The table's columns that must have a value and get none by default (a new row's other columns take their zero value).</summary>
        private Dictionary<string, Type> NotNullColumnsWithoutDefault(NpgsqlConnection connection)
        {
            var columns = new Dictionary<string, Type>(StringComparer.Ordinal);
            // Identity columns and columns with a default are left out, since the database fills
            // them; only the public schema is searched.
            using (var command = new NpgsqlCommand("SELECT column_name, data_type FROM information_schema.columns WHERE table_schema = 'public' AND table_name = @t "
                + "AND is_nullable = 'NO' AND column_default IS NULL AND is_identity = 'NO'", connection))
            {
                command.Parameters.AddWithValue("t", _tableName);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string type = reader.GetString(1);
                        // Maps PostgreSQL type names to the types ZeroValue knows; any other type,
                        // e.g. text or character varying, counts as string.
                        columns[reader.GetString(0)] = type == "integer" || type == "bigint" || type == "smallint" ? typeof(int) : type == "numeric" || type == "double precision" || type == "real" ? typeof(decimal)
                            : type == "boolean" ? typeof(bool) : type.StartsWith("timestamp", StringComparison.Ordinal) || type == "date" ? typeof(DateTime) : type == "uuid" ? typeof(Guid) : typeof(string);
                    }
                }
            }
            return columns;
        }

        private static object ZeroValue(Type type)
        {
            // A DateTime column gets the current UTC time and a Guid column a new value, rather
            // than a zero.
            return type == typeof(int) ? (object)0 : type == typeof(decimal) ? (object)0m : type == typeof(bool) ? (object)false
                : type == typeof(DateTime) ? (object)DateTime.UtcNow : type == typeof(Guid) ? (object)Guid.NewGuid() : string.Empty;
        }
    }
}
