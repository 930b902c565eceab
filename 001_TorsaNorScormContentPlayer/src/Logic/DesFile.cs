/*
 * Parses a descriptor file whose first line names the columns and whose later lines each describe
 * one course element. It builds one DesLine per row, keyed by the row's lower-cased system id.
 * Physical lines are joined while a row's double-quote count is odd, and the result goes to
 * DesLine. DesLine maps each value to its column and pulls out the system id, developer id, title
 * and description. Bad rows and duplicate ids become parser warnings, but an empty file throws
 * ManifestFormatException.
 */
using System;
using System.Collections;
using System.IO;

using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable()]
    public class DesFile : ScormContentPlayerObject
    {
        private static char COMMA = ',';
        private static char DOUBLE_QUOTE = '"';

        /// <summary>
        /// Sorted by lower-cased system id, so DesLines returns rows in that order rather than in
        /// file order.
        /// </summary>
        SortedList desLines = new SortedList();

        public DesFile()
        {
        }

        public DesFile(String desFilePath)
        {
            using (FileInputStream desFileContentStream = new FileInputStream(desFilePath))
            {
                ParseDesFile(desFileContentStream);
            }
        }

        public DesFile(InputStream desFileContentStream)
        {
            ParseDesFile(desFileContentStream);
        }

        private void ParseDesFile(InputStream desFileContentStream)
        {
            using (StreamReader sr = new StreamReader(desFileContentStream))
            {
                // The first line in the DES file contains the column names
                String currentLine = sr.ReadLine();

                if (currentLine == null)
                {
                    // Only a missing header line is fatal. A header followed by no data rows gives
                    // an empty row list.
                    throw new ManifestFormatException("Unexpected end of input stream while reading from the DES file. Is the DES file empty?");
                }

                currentLine = currentLine.Trim();

                // The header is split on every comma, ignoring quotes, and then quote characters
                // are stripped from each name. For example, "System_ID","Title" gives System_ID
                // and Title.
                String[] columns = currentLine.Split(COMMA);

                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i] = columns[i].Replace(DOUBLE_QUOTE.ToString(), "").Trim();
                }

                // get the second line and iterate as long as we are receiving content
                currentLine = sr.ReadLine();

                while (currentLine != null)
                {
                    currentLine = currentLine.Trim();

                    // Replace the <CR> with a carriage return
                    currentLine = currentLine.Replace("<CR>", "\r\n");

                    // a quoted value may span several lines
                    if (currentLine.Contains(DOUBLE_QUOTE.ToString()))
                    {
                        // Counts the lines joined so far. The post-increment test fires on the
                        // 101st append, so at most 101 lines are added before joining stops.
                        int iterationTracker = 0;
                        //check if we have matched quotes
                        while (!HasMatchedQuotes(currentLine))
                        {
                            //if we don't have matching quotes, we have a carriage return in our quote range
                            //so we should build our line by adding the new line & check the new string for matching quotes.
                            String nextLine = sr.ReadLine();
                            if (nextLine == null)
                            {
                                // If input ends while a quote is still open, joining stops. The
                                // partial line is still passed to DesLine below.
                                AddParserWarning(Integration.Implementation.GetString(Helpers.ImportHelper.GetError(ErrorCodes.Cmi5BadLineError), "DES", "Unmatched Quotes"));
                                break;
                            }
                            // Joined lines are separated by a space, so line breaks inside a
                            // quoted value become spaces.
                            currentLine = currentLine + " " + nextLine.Trim();

                            // Guard against looping endlessly on unmatched quotes
                            if (iterationTracker++ == 100)
                            {
                                AddParserWarning(Integration.Implementation.GetString(Helpers.ImportHelper.GetError(ErrorCodes.Cmi5BadLineError), "DES", "Unmatched Quotes"));
                                break;
                            }
                        }
                    }

                    if (currentLine.Length > 0)
                    {
                        try
                        {
                            // DesLine throws ManifestFormatException on a column-count mismatch or
                            // an empty system id. Either way only this row is skipped.
                            DesLine dl = new DesLine(currentLine, columns);
                            // A duplicate system id makes Add throw ArgumentException, which is
                            // reported as a parser warning. Lookups through ContainsLineKey must
                            // pass the id already lower-cased.
                            desLines.Add(dl.SystemId.ToLowerInvariant(), dl);
                        }
                        catch (ManifestFormatException e)
                        {
                            AddParserWarning(Integration.Implementation.GetString(Helpers.ImportHelper.GetError(ErrorCodes.Cmi5BadLineError), "DES", e.Message));
                        }
                        catch (ArgumentException e)
                        {
                            AddParserWarning(Integration.Implementation.GetString(Helpers.ImportHelper.GetError(ErrorCodes.Cmi5BadLineError), "DES", e.Message));
                        }
                    }
                    // get next line...
                    currentLine = sr.ReadLine();
                }
            }
        }


        // odd amount of double quotes in a line means we havent found the closing double quote
        private static bool HasMatchedQuotes(String nextLine)
        {
            // Counts quotes as the number of characters lost when they are removed. For example,
            // a,"b has 4 characters and 3 without quotes, so the count is 1 and the quotes are
            // unmatched. An escaped "" adds two quotes and leaves the parity unchanged.
            int quotesCount = nextLine.Length - nextLine.Replace(DOUBLE_QUOTE.ToString(), "").Length;
            return (quotesCount % 2 == 0);
        }

        public bool ContainsLineKey(String systemId)
        {
            return desLines.ContainsKey(systemId);
        }

        public DesLine[] DesLines
        {
            get
            {
                // Each call builds a new array, in key order.
                return new ArrayList(desLines.Values).ToArray(typeof(DesLine)) as DesLine[];
            }
        }
    }

    [Serializable()]
    public class DesLine
    {
        SortedList nameValuePairs = new SortedList();
        String systemId = "";
        String developerId = "";
        String title = "";
        String description = "";

        public DesLine()
        {
        }

        /// <summary>
        /// Column names are lower-cased as keys, so CollectValuesFromNVPairs matches headers
        /// written in any case. A header that names the same column twice makes Add throw
        /// ArgumentException for every row, and DesFile turns each into a warning.
        /// </summary>
        public DesLine(String line, String[] columns)
        {
            ArrayList parsedLine = ParsingFunctions.SplitCommaDelimitedStringWithOptionalQuotes(line);

            // For example, a three-column header with a row that splits into four values throws
            // here, and DesFile skips that row with a warning.
            if (columns.Length != parsedLine.Count)
            {
                throw new ManifestFormatException("DES File has uncoordinated columns and values. The line in the DES File (" + line + ") has " + parsedLine.Count + " columns when " + columns.Length + " columns were expected.");
            }

            for (int i = 0; i < columns.Length; i++)
            {
                nameValuePairs.Add(columns[i].ToLowerInvariant(), parsedLine[i].ToString().Trim());
            }

            CollectValuesFromNVPairs();

            // Values were trimmed when stored, so this rejects rows whose System_ID column is
            // blank or missing.
            if (systemId.Trim().Length == 0)
            {
                throw new ManifestFormatException("The DES file contains a line with an empty system id.");
            }
        }

        /// <summary>
        /// A missing column gives "". Only System_ID is then required, and the constructor checks
        /// it.
        /// </summary>
        private void CollectValuesFromNVPairs()
        {
            systemId = nameValuePairs.ContainsKey("System_ID".ToLowerInvariant()) ? nameValuePairs["System_ID".ToLowerInvariant()].ToString() : "";
            developerId = nameValuePairs.ContainsKey("Developer_ID".ToLowerInvariant()) ? nameValuePairs["Developer_ID".ToLowerInvariant()].ToString() : "";
            title = nameValuePairs.ContainsKey("Title".ToLowerInvariant()) ? nameValuePairs["Title".ToLowerInvariant()].ToString() : "";
            description = nameValuePairs.ContainsKey("Description".ToLowerInvariant()) ? nameValuePairs["Description".ToLowerInvariant()].ToString() : "";
        }

        public String SystemId
        {
            get
            {
                return systemId;
            }
        }

        public String DeveloperId
        {
            get
            {
                return developerId;
            }
        }

        public String Title
        {
            get
            {
                return title;
            }
        }

        public String Description
        {
            get
            {
                return description;
            }
        }

        public ScormType DesType
        {
            get
            {
                // Takes the first character of the system id. The parsing constructor guarantees
                // there is at least one. An instance made with the parameterless constructor has
                // an empty id, and there Substring throws ArgumentOutOfRangeException.
                return new ScormType(systemId.Substring(0, 1));
            }
        }
    }
}
