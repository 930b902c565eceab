/*
 * Builds an .xlsx package by hand: a zip holding the content-types, relationship and workbook
 * parts plus one worksheet XML per SheetData. Download sends the resulting bytes as an attachment.
 * Sheets are numbered from 1 in every part, so sheet i+1, relationship rId(i+1) and
 * worksheets/sheet(i+1).xml line up. Each worksheet gets a header row of column names and then one
 * row per DataRow, with column ordering, hiding, row collapsing and time zone conversion applied.
 * Numbers are written as cell values and everything else, dates included, as inline text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;

namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>Writes tables as an Excel workbook (.xlsx), one sheet per table.</summary>
    public class Excel
    {
        /// <summary>Rows whose column holds one of the values are written as collapsed outline rows under the row before them.</summary>
        public class RowCollapseCriteria
        {
            /// <summary>
            /// Compared with the row's value as a string, case-sensitively.
            /// </summary>
            public string ColumnName;
            public string[] Values;
        }

        public class SheetData
        {
            public string Name;
            /// <summary>
            /// A null table is written as a sheet with no columns and no rows.
            /// </summary>
            public DataTable Table;
            /// <summary>Columns put first, in this order; the others follow as they are.</summary>
            public string[] ColumnOrder;
            /// <summary>
            /// Matched ignoring case; hidden columns are left out of the sheet entirely, not
            /// written as hidden Excel columns.
            /// </summary>
            public string[] ColumnsToHide;
            public RowCollapseCriteria[] RowsToCollapse;
            /// <summary>
            /// Date columns are shown in the signed-in user's time zone (they are stored in UTC); a date column whose DateTimeMode is
            /// Unspecified holds local times of its own (e.g. a plan's) and is shown as it is.
            /// </summary>
            public bool LocalizeDateTimes = true;
        }

        /// <summary>
        /// Fills the given response in place and returns it, with fileName sent as given in the
        /// Content-Disposition header.
        /// </summary>
        public static HttpResponseMessage Download(HttpResponseMessage response, SheetData[] sheets, string fileName)
        {
            byte[] workbook = Build(sheets);
            response.StatusCode = HttpStatusCode.OK;
            response.Content = new ByteArrayContent(workbook);
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = fileName };
            return response;
        }

        internal static byte[] Build(SheetData[] sheets)
        {
            // A workbook needs at least one sheet, so an empty array yields one blank sheet named
            // Sheet1.
            if (sheets.Length == 0)
            {
                sheets = new[] { new SheetData { Name = "Sheet1", Table = new DataTable() } };
            }
            SSTimeZone timeZone = null;
            using (var buffer = new MemoryStream())
            {
                // The archive leaves the buffer open, so once the archive is disposed at the end
                // of this block and has written its closing records, the buffer can still be read.
                using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                {
                    Write(zip, "[Content_Types].xml",
                        "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                        "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                        "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                        string.Concat(sheets.Select((s, i) => "<Override PartName=\"/xl/worksheets/sheet" + (i + 1) + ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>")) +
                        "</Types>");
                    Write(zip, "_rels/.rels",
                        "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                        "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                    Write(zip, "xl/workbook.xml",
                        "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets>" +
                        string.Concat(sheets.Select((s, i) => "<sheet name=\"" + Escape(SheetName(s.Name, i)) + "\" sheetId=\"" + (i + 1) + "\" r:id=\"rId" + (i + 1) + "\"/>")) +
                        "</sheets></workbook>");
                    Write(zip, "xl/_rels/workbook.xml.rels",
                        "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                        string.Concat(sheets.Select((s, i) => "<Relationship Id=\"rId" + (i + 1) + "\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet" + (i + 1) + ".xml\"/>")) +
                        "</Relationships>");
                    for (int i = 0; i < sheets.Length; i++)
                    {
                        // The signed-in user's time zone is looked up once, at the first sheet
                        // that localizes dates; with no signed-in user it stays null and dates are
                        // written as stored.
                        if (sheets[i].LocalizeDateTimes && timeZone == null && User.CurrentUserID > 0)
                        {
                            timeZone = User.GetCurrentUser(true).ssTimeZone;
                        }
                        Write(zip, "xl/worksheets/sheet" + (i + 1) + ".xml", SheetXml(sheets[i], sheets[i].LocalizeDateTimes ? timeZone : null));
                    }
                }
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Drops the characters a sheet name may not contain and cuts the rest to 31 characters; an
        /// empty result becomes Sheet plus the sheet's number, so index 2 gives Sheet3.
        /// </summary>
        private static string SheetName(string name, int index)
        {
            string clean = new string((name ?? "").Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray());
            clean = clean.Length > 31 ? clean.Substring(0, 31) : clean;
            return clean.Length == 0 ? "Sheet" + (index + 1) : clean;
        }

        private static string SheetXml(SheetData sheet, SSTimeZone timeZone)
        {
            DataTable table = sheet.Table ?? new DataTable();
            var hidden = new HashSet<string>(sheet.ColumnsToHide ?? new string[0], StringComparer.OrdinalIgnoreCase);
            // Requested columns that the table lacks are skipped, and the remaining columns follow
            // in table order. For columns Name, Date, Id with order Id and hidden date, the sheet
            // gets Id, Name.
            var ordered = (sheet.ColumnOrder ?? new string[0]).Where(c => table.Columns.Contains(c)).ToList();
            var columns = ordered.Concat(table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => !ordered.Contains(c)))
                .Where(c => !hidden.Contains(c)).ToList();

            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            xml.Append("<row r=\"1\">");
            for (int c = 0; c < columns.Count; c++)
            {
                xml.Append(Cell(c, 1, columns[c]));
            }
            xml.Append("</row>");
            // Row 1 is the header, so data rows start at 2.
            int rowNumber = 1;
            foreach (DataRow row in table.Rows)
            {
                rowNumber++;
                // A row is collapsed when any criterion whose column exists matches it; it is then
                // written at outline level 1 and hidden.
                bool collapsed = (sheet.RowsToCollapse ?? new RowCollapseCriteria[0]).Any(rc => table.Columns.Contains(rc.ColumnName) && rc.Values.Contains(Convert.ToString(row[rc.ColumnName])));
                xml.Append("<row r=\"" + rowNumber + "\"" + (collapsed ? " outlineLevel=\"1\" hidden=\"1\"" : "") + ">");
                for (int c = 0; c < columns.Count; c++)
                {
                    object value = row[columns[c]];
                    if (value is DateTime && timeZone != null && table.Columns[columns[c]].DateTimeMode != DataSetDateTime.Unspecified)
                    {
                        value = TimeZoneUtils.ToLocalTime(timeZone, (DateTime)value);
                    }
                    xml.Append(Cell(c, rowNumber, value));
                }
                xml.Append("</row>");
            }
            xml.Append("</sheetData></worksheet>");
            return xml.ToString();
        }

        /// <summary>
        /// Builds one cell. Null and DBNull give an empty cell, and the listed numeric types give a
        /// value written with invariant formatting, so decimals use a point. Anything else becomes
        /// an inline string. Dates become text in the yyyy-MM-dd HH:mm pattern, so Excel does not
        /// treat them as date values.
        /// </summary>
        private static string Cell(int column, int row, object value)
        {
            string reference = ColumnName(column) + row;
            if (value == null || value is DBNull)
            {
                return "<c r=\"" + reference + "\"/>";
            }
            if (value is int || value is long || value is decimal || value is double || value is float || value is short)
            {
                return "<c r=\"" + reference + "\"><v>" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) + "</v></c>";
            }
            string text = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm") : value.ToString();
            return "<c r=\"" + reference + "\" t=\"inlineStr\"><is><t>" + Escape(text) + "</t></is></c>";
        }

        /// <summary>
        /// Turns a zero-based column index into letters, counting in base 26 with no zero digit: 0
        /// gives A and 25 gives Z. For 26, the index becomes 27, which leaves remainder 0 (A) and
        /// then 1, which leaves remainder 0 (A), giving AA.
        /// </summary>
        private static string ColumnName(int index)
        {
            string name = "";
            index++;
            while (index > 0)
            {
                int remainder = (index - 1) % 26;
                name = (char)('A' + remainder) + name;
                index = (index - 1) / 26;
            }
            return name;
        }

        /// <summary>
        /// Removes control characters other than tab, newline and carriage return, which XML 1.0
        /// does not allow, and then escapes the XML special characters.
        /// </summary>
        private static string Escape(string text)
        {
            return SecurityElement.Escape(new string(text.Where(ch => ch == '\t' || ch == '\n' || ch == '\r' || ch >= ' ').ToArray()));
        }

        private static void Write(ZipArchive zip, string name, string content)
        {
            // UTF-8 is written without a byte order mark. Disposing the writer closes the entry
            // before the next one is created, since an archive in create mode allows only one open
            // entry.
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                writer.Write(content);
            }
        }
    }
}
