/*
 * Converts between CSV text and DataTables for the import wizard. CsvReader.Read turns an uploaded
 * file into a staging table: the first column holds each record's row number, and the other
 * columns hold the trimmed text under each header. It reads one record at a time through
 * ReadRecord. CsvWriter goes the other way for templates, exports and error files. It quotes a
 * field only when needed, or always on request, using the same doubled-quote rule the reader
 * undoes. It can also add an Errors column built from each row's row and column errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace BrasaRa.DataObjects.DBImport
{
    /// <summary>Reads a CSV file (first line the headers; fields in double quotes may hold commas, quotes and line breaks).</summary>
    public static class CsvReader
    {
        /// <summary>The staging table's column with the row's number in the file as a spreadsheet shows it (the header is row 1).</summary>
        public const string RowNumberColumnName = "RowNumber";

        /// <summary>The file as a table of text columns named by its headers, plus the row number column; blank lines are skipped.</summary>
        public static DataTable Read(Stream csv)
        {
            var table = new DataTable("StagingData");
            // The third argument lets a byte-order mark pick the encoding; without one the text is
            // read as UTF-8. Disposing the reader also closes the caller's stream.
            using (var reader = new StreamReader(csv, Encoding.UTF8, true))
            {
                List<string> headers = ReadRecord(reader);
                // ReadRecord returns null only when the stream ends before its first character, so
                // a file holding just a line break still yields one blank header and fails in the
                // header check below.
                if (headers == null)
                {
                    throw new InvalidDataException("The file is empty.");
                }
                // The row number column comes first, so header i lands in column i + 1; a header
                // named RowNumber therefore counts as repeated.
                table.Columns.Add(RowNumberColumnName, typeof(int));
                foreach (string header in headers)
                {
                    string name = header.Trim();
                    if (name.Length == 0 || table.Columns.Contains(name))
                    {
                        throw new InvalidDataException("The file's headers are blank or repeated: '" + name + "'.");
                    }
                    table.Columns.Add(name, typeof(string));
                }

                // line counts records, not physical lines. A blank line still advances it, so
                // after a header, a blank line and a data line the data row gets 3. A quoted field
                // holding line breaks adds only one to the count.
                int line = 1;
                List<string> fields;
                while ((fields = ReadRecord(reader)) != null)
                {
                    line++;
                    if (fields.All(f => f.Trim().Length == 0))
                    {
                        continue;
                    }
                    // Fewer fields than headers is allowed: the missing trailing columns stay
                    // DBNull.
                    if (fields.Count > headers.Count)
                    {
                        throw new InvalidDataException("Line " + line + " has more fields than the file has headers.");
                    }
                    DataRow row = table.NewRow();
                    row[RowNumberColumnName] = line;
                    for (int i = 0; i < fields.Count; i++)
                    {
                        // Quoted fields are trimmed too, so spaces inside the quotes at either end
                        // are lost.
                        row[i + 1] = fields[i].Trim();
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// Reads one record from the current position and returns its fields untrimmed, or null at
        /// the end of the stream. A quote opens a quoted field only as the field's first character.
        /// After the closing quote, further characters join the same field, so "ab"c gives abc.
        /// </summary>
        private static List<string> ReadRecord(TextReader reader)
        {
            int c = reader.Read();
            if (c == -1)
            {
                return null;
            }
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            while (true)
            {
                if (quoted)
                {
                    if (c == -1)
                    {
                        throw new InvalidDataException("A quoted field is not closed.");
                    }
                    if (c == '"')
                    {
                        // A doubled quote inside quotes stands for one quote: "a""b" reads as a"b.
                        if (reader.Peek() == '"')
                        {
                            reader.Read();
                            field.Append('"');
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        field.Append((char)c);
                    }
                }
                else if (c == '"' && field.Length == 0)
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n' || c == -1)
                {
                    // \r\n, a lone \r and a lone \n each end a record. The end of the stream ends
                    // the last one, so a final line without a line break is still read, and a
                    // final line break adds no empty record.
                    if (c == '\r' && reader.Peek() == '\n')
                    {
                        reader.Read();
                    }
                    fields.Add(field.ToString());
                    return fields;
                }
                else
                {
                    field.Append((char)c);
                }
                c = reader.Read();
            }
        }
    }

    /// <summary>Writes tables and rows as CSV (the wizard's templates, exports and error files).</summary>
    public static class CsvWriter
    {
        public static void WriteToStream(TextWriter output, DataTable table, bool includeHeaders, bool quoteAll)
        {
            WriteRows(output, table.Columns.Cast<DataColumn>().ToList(), table.Rows.Cast<DataRow>(), includeHeaders, quoteAll, false);
        }

        /// <summary>The rows (of one table); with includeRowErrors a last column "Errors" holds each row's column errors.</summary>
        public static void WriteRowsToStream(TextWriter output, DataRow[] rows, bool includeHeaders, bool quoteAll, bool includeRowErrors)
        {
            // The columns come from the first row's table. With no rows there are none, so the
            // header line holds only Errors, or nothing.
            rows = rows ?? new DataRow[0];
            List<DataColumn> columns = rows.Length == 0 ? new List<DataColumn>() : rows[0].Table.Columns.Cast<DataColumn>().ToList();
            WriteRows(output, columns, rows, includeHeaders, quoteAll, includeRowErrors);
        }

        private static void WriteRows(TextWriter output, List<DataColumn> columns, IEnumerable<DataRow> rows, bool includeHeaders, bool quoteAll, bool includeRowErrors)
        {
            if (includeHeaders)
            {
                var headers = columns.Select(c => c.ColumnName).ToList();
                if (includeRowErrors)
                {
                    headers.Add("Errors");
                }
                output.Write(string.Join(",", headers.Select(h => Field(h, quoteAll))) + "\r\n");
            }
            foreach (DataRow row in rows)
            {
                var values = columns.Select(c => Field(ToText(row[c]), quoteAll)).ToList();
                if (includeRowErrors)
                {
                    // The row error comes first, then each column error as name: message. Example:
                    // RowError Duplicate with a Name error "A value is required." gives
                    // "Duplicate; Name: A value is required."
                    string errors = string.Join("; ", row.GetColumnsInError().Select(c => c.ColumnName + ": " + row.GetColumnError(c)));
                    if (row.RowError.Length > 0)
                    {
                        errors = errors.Length == 0 ? row.RowError : row.RowError + "; " + errors;
                    }
                    values.Add(Field(errors, quoteAll));
                }
                output.Write(string.Join(",", values) + "\r\n");
            }
            // The writer is flushed but left open for the caller.
            output.Flush();
        }

        private static string ToText(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            if (value is DateTime)
            {
                // This is the same fixed, culture-free format GetExportDataTable uses, and the
                // import's invariant DateTime parse reads it back.
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            // Invariant culture writes numbers with a point, e.g. 1.5, matching the invariant
            // parse used on import.
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string Field(string value, bool quoteAll)
        {
            // Example: He said "hi" becomes "He said ""hi""", which ReadRecord turns back into the
            // original text.
            if (quoteAll || value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
