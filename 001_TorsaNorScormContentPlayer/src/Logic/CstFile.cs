/*
 * Parses a course structure file into CstLine rows, each a parent name with its list of child
 * names, skipping the first line and all blank lines. A row that fails to parse, or repeats a
 * parent, is reported through AddParserWarning and parsing goes on. The result can therefore hold
 * fewer rows than the file.
 */
using System;
using System.Collections;
using System.IO;

using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable()]
    public class CstFile : ScormContentPlayerObject
    {
        /// <summary>
        /// Keyed by the parent, so two rows with the same parent make Add throw ArgumentException,
        /// which is reported as a parser warning.
        /// </summary>
        SortedList cstLines = new SortedList();

        public CstFile()
        {
        }

        public CstFile(String cstFilePath)
        {
            using (FileInputStream cstFileContentStream = new FileInputStream(cstFilePath))
            {
                ParseCstFile(cstFileContentStream);
            }
        }

        public CstFile(InputStream cstFileContentStream)
        {
            ParseCstFile(cstFileContentStream);
        }

        private void ParseCstFile(InputStream cstFileContentStream)
        {
            using (StreamReader sr = new StreamReader(cstFileContentStream))
            {
                // The first line in the CST file is skipped
                sr.ReadLine();

                // get the second line and iterate as long as we are receiving content
                String currentLine = sr.ReadLine();

                while (currentLine != null)
                {
                    currentLine = currentLine.Trim();

                    // Replace the <CR> with a carriage return
                    currentLine = currentLine.Replace("<CR>", "\r\n");

                    // Lines that are blank after trimming are skipped without a warning.
                    if (currentLine.Length > 0)
                    {
                        try
                        {
                            CstLine cl = new CstLine(currentLine);
                            cstLines.Add(cl.Parent, cl);
                        }
                        catch (ManifestFormatException e)
                        {
                            // A row with neither a parent nor children lands here, and the message
                            // thrown by CstLine goes into the warning.
                            AddParserWarning(Integration.Implementation.GetString(Helpers.ImportHelper.GetError(ErrorCodes.Cmi5BadLineError), "CST", e.Message));
                        }
                        catch (ArgumentException e)
                        {
                            // This also catches ArgumentOutOfRangeException, which derives from
                            // ArgumentException, if CstLine indexes past the end of its split
                            // result.
                            AddParserWarning(Integration.Implementation.GetString(Helpers.ImportHelper.GetError(ErrorCodes.Cmi5BadLineError), "CST", e.Message));
                        }
                    }

                    // get next line...
                    currentLine = sr.ReadLine();
                }
            }
        }

        public CstLine[] CstLines
        {
            get
            {
                // Rows come back in parent-name order, the SortedList key order, not in file
                // order. Each call builds a new array.
                return new ArrayList(cstLines.Values).ToArray(typeof(CstLine)) as CstLine[];
            }
        }
    }

    [Serializable()]
    public class CstLine
    {
        String parent = "";
        ArrayList children = new ArrayList();

        public CstLine()
        {
        }

        /// <summary>
        /// For a split of "A", "B", "C" the parent is "A" and the children are "B" and "C". Each
        /// part is trimmed.
        /// </summary>
        public CstLine(String line)
        {
            ArrayList parsedLine = ParsingFunctions.SplitCommaDelimitedStringWithOptionalQuotes(line);

            parent = parsedLine[0].ToString().Trim();
            for (int i = 1; i < parsedLine.Count; i++)
            {
                children.Add(parsedLine[i].ToString().Trim());
            }

            // Only a row that is empty on both counts is rejected. A parent with no children is
            // kept, and so are children under an empty parent.
            if (parent.Length == 0 && children.Count == 0)
            {
                throw new ManifestFormatException("The CST file contains an invalid row that is either missing a parent or children.");
            }
        }

        public String Parent
        {
            get
            {
                return parent;
            }
        }

        public String[] Children
        {
            get
            {
                // Returns a new array on each call, so changing it does not change the row.
                return children.ToArray(typeof(String)) as String[];
            }
        }
    }
}
