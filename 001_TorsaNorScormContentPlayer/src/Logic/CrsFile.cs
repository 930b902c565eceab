/*
 * Reads a course description file line by line into a sorted, lower-cased key/value table, then
 * copies a fixed set of known keys into string fields exposed by read-only properties. Both the
 * path and the stream constructors call ParseCrsFile, which fills nameValuePairs and ends by
 * calling CollectValuesFromNVPairs, so the properties hold data only once parsing has run to the
 * end. Each trimmed line is handled as a block header, a key=value pair, or continuation text
 * appended to the current block. A repeated key makes SortedList.Add throw ArgumentException,
 * which is not caught here and so escapes the constructor.
 */
using System;
using System.Collections;
using System.IO;

using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable()]
    public class CrsFile : ScormContentPlayerObject
    {
        /// <summary>
        /// Keys are stored lower-cased, so any lookup must lower-case the name first. Values are
        /// strings, and a block's value holds its lines joined by "\n".
        /// </summary>
        SortedList nameValuePairs = new SortedList();
        String description = "";
        String title = "";
        String version = "";
        String courseCreator = "";
        String courseId = "";
        String courseSystem = "";
        String level = "";
        String maxFieldsCst = "";
        String maxFieldsOrt = "";
        String totalAus = "";
        String total_Bocks = "";
        String totalObjectives = "";
        String totalComplexObj = "";
        String maxNormal = "";

        /// <summary>
        /// Runs no parsing, so every property stays an empty string and the pair table stays empty.
        /// </summary>
        public CrsFile()
        {
        }

        public CrsFile(String crsFilePath)
        {
            // The file stream lives only for this constructor, so parsing must finish before it is
            // disposed.
            using (FileInputStream crsFileContentStream = new FileInputStream(crsFilePath))
            {
                ParseCrsFile(crsFileContentStream);
            }
        }

        public CrsFile(InputStream crsFileContentStream)
        {
            ParseCrsFile(crsFileContentStream);
        }

        private void ParseCrsFile(InputStream crsFileContentStream)
        {
            using (StreamReader sr = new StreamReader(crsFileContentStream))
            {
                String currentLine = sr.ReadLine();
                // Names the block that later plain lines extend. While it is null, lines with no
                // usable "=" are dropped.
                String lastKeyName = null;

                while (currentLine != null)
                {
                    // Trimming first means the block test and the "=" split below never see
                    // surrounding spaces.
                    currentLine = currentLine.Trim();

                    // Replace the <CR> with a carriage return
                    currentLine = currentLine.Replace("<CR>", "\r\n");

                    if (ParsingFunctions.IsLineBlock(currentLine))
                    {
                        // The block name is trimmed and lower-cased so that it matches the lookups
                        // in CollectValuesFromNVPairs.
                        lastKeyName = ParsingFunctions.GetBlockName(currentLine).Trim().ToLowerInvariant();

                        // The course description is on the line following the declaration (whether there is something on the declaration
                        // line or not) -- parse that out...
                        if (lastKeyName.ToLowerInvariant() == "Course_Description".ToLowerInvariant())
                        {
                            // The description is read straight from the reader. At end of input
                            // this gives null, and an empty description is stored.
                            String descriptionLine = sr.ReadLine();
                            nameValuePairs.Add(lastKeyName, descriptionLine == null ? "" : descriptionLine.Trim());
                        }
                        else
                        {
                            // Other blocks start empty and collect their text from the
                            // continuation lines that follow.
                            nameValuePairs.Add(lastKeyName, "");
                        }
                    }
                    else
                    {
                        int equals = currentLine.IndexOf("=");

                        // Inside the description block every later line is appended to the
                        // description, even one holding "=". This lasts until another block header
                        // changes lastKeyName.
                        bool mustContinueExistingValue = lastKeyName != null && lastKeyName.ToLowerInvariant() == "Course_Description".ToLowerInvariant();

                        // Requiring equals > 0 means a line starting with "=" is not a pair and
                        // falls through to the continuation branch. Example: "Course_ID = C101"
                        // gives key "course_id" and value "C101". A line such as "a=b=c" splits at
                        // the first "=", giving key "a" and value "b=c".
                        if (!mustContinueExistingValue && equals > 0)
                        {
                            // A pair ends the current block, so plain lines after it are no longer
                            // appended to that block.
                            lastKeyName = null;
                            String crsKeyName = currentLine.Substring(0, equals).ToLowerInvariant().Trim();
                            String crsValue = currentLine.Substring(equals + 1).Trim();
                            nameValuePairs.Add(crsKeyName, crsValue);
                        }
                        else if (lastKeyName != null)
                        {
                            // Combine it with the previous value -- a block's value can be spread
                            // over multiple lines
                            nameValuePairs[lastKeyName] = nameValuePairs[lastKeyName] + "\n" + currentLine;
                        }
                    }

                    // get next line...
                    currentLine = sr.ReadLine();
                }

                // Runs only after the whole stream is read, so multi-line block values are
                // complete before they are copied into the fields.
                CollectValuesFromNVPairs();
            }
        }

        public String Description
        {
            get
            {
                return description;
            }
        }

        public String Title
        {
            get
            {
                return title;
            }
        }

        public String Version
        {
            get
            {
                return version;
            }
        }

        public String CourseCreator
        {
            get
            {
                return courseCreator;
            }
        }

        public String CourseId
        {
            get
            {
                return courseId;
            }
        }

        public String CourseSystem
        {
            get
            {
                return courseSystem;
            }
        }

        public String Level
        {
            get
            {
                return level;
            }
        }

        public String MaxFieldsCST
        {
            get
            {
                return maxFieldsCst;
            }
        }

        public String MaxFieldsORT
        {
            get
            {
                return maxFieldsOrt;
            }
        }

        public String TotalAUs
        {
            get
            {
                return totalAus;
            }
        }

        public String TotalBlocks
        {
            get
            {
                return total_Bocks;
            }
        }

        public String TotalObjectives
        {
            get
            {
                return totalObjectives;
            }
        }

        public String TotalComplexObjectives
        {
            get
            {
                return totalComplexObj;
            }
        }

        public String MaxNormal
        {
            get
            {
                return maxNormal;
            }
        }

        /// <summary>
        /// Returns the live table itself. Changing it alters this object's data, but the fields
        /// filled at parse time are not recomputed.
        /// </summary>
        public SortedList NameValuePairs
        {
            get
            {
                return nameValuePairs;
            }
        }

        /// <summary>
        /// Copies the known keys into fields; a missing key yields "". The lookup for maxFieldsOrt
        /// uses the key "Max_Fields_ORT".
        /// </summary>
        private void CollectValuesFromNVPairs()
        {
            // Each lookup tests ContainsKey first because the non-generic SortedList indexer
            // returns null for a missing key, and calling ToString on that null would throw.
            description = nameValuePairs.ContainsKey("Course_Description".ToLowerInvariant()) ? nameValuePairs["Course_Description".ToLowerInvariant()].ToString() : "";
            title = nameValuePairs.ContainsKey("Course_Title".ToLowerInvariant()) ? nameValuePairs["Course_Title".ToLowerInvariant()].ToString() : "";
            version = nameValuePairs.ContainsKey("Version".ToLowerInvariant()) ? nameValuePairs["Version".ToLowerInvariant()].ToString() : "";
            courseCreator = nameValuePairs.ContainsKey("Course_Creator".ToLowerInvariant()) ? nameValuePairs["Course_Creator".ToLowerInvariant()].ToString() : "";
            courseId = nameValuePairs.ContainsKey("Course_ID".ToLowerInvariant()) ? nameValuePairs["Course_ID".ToLowerInvariant()].ToString() : "";
            courseSystem = nameValuePairs.ContainsKey("Course_System".ToLowerInvariant()) ? nameValuePairs["Course_System".ToLowerInvariant()].ToString() : "";
            level = nameValuePairs.ContainsKey("Level".ToLowerInvariant()) ? nameValuePairs["Level".ToLowerInvariant()].ToString() : "";
            maxFieldsCst = nameValuePairs.ContainsKey("Max_Fields_CST".ToLowerInvariant()) ? nameValuePairs["Max_Fields_CST".ToLowerInvariant()].ToString() : "";
            maxFieldsOrt = nameValuePairs.ContainsKey("Max_Fields_ORT".ToLowerInvariant()) ? nameValuePairs["Max_Fields_ORT".ToLowerInvariant()].ToString() : "";
            totalAus = nameValuePairs.ContainsKey("Total_AUs".ToLowerInvariant()) ? nameValuePairs["Total_AUs".ToLowerInvariant()].ToString() : "";
            total_Bocks = nameValuePairs.ContainsKey("Total_Blocks".ToLowerInvariant()) ? nameValuePairs["Total_Blocks".ToLowerInvariant()].ToString() : "";
            totalObjectives = nameValuePairs.ContainsKey("Total_Objectives".ToLowerInvariant()) ? nameValuePairs["Total_Objectives".ToLowerInvariant()].ToString() : "";
            totalComplexObj = nameValuePairs.ContainsKey("Total_Complex_Obj".ToLowerInvariant()) ? nameValuePairs["Total_Complex_Obj".ToLowerInvariant()].ToString() : "";
            maxNormal = nameValuePairs.ContainsKey("Max_Normal".ToLowerInvariant()) ? nameValuePairs["Max_Normal".ToLowerInvariant()].ToString() : "";
        }
    }
}
