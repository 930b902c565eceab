/*
 * Base class for parsed content objects that keeps a list of parser warnings without duplicates
 * and a parse-failed flag. Rollup folds a child object's failure and warnings into its parent,
 * optionally tagging each warning with a location, so problems rise up a tree of objects. Helpers
 * that correct input (best-match lookup, trimming) add a warning whenever they change a value. One
 * persist-failure string is kept and returned as a list, and subclasses can override this to
 * gather more.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public abstract class ScormContentPlayerObject
    {
        /// <summary>
        /// Duplicates are detected by string value, so the same message from several children is
        /// kept once; the same message with different location suffixes is kept once per location.
        /// </summary>
        protected virtual void AddParserWarning(String warning)
        {
            if (!parserWarnings.Contains(warning))
            {
                parserWarnings.Add(warning);
            }
        }

        protected string BestMatchAndWarn(string search, string name)
        {
            // A null or empty best match means no candidate, so the search text stands and no
            // warning is added.
            string bestMatch = ScormStrings.FindBestMatch(search);
            if (string.IsNullOrEmpty(bestMatch))
            {
                bestMatch = search;
            }
            if (!search.Equals(bestMatch))
            {
                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.BestMatchWarning), new object[] { name, bestMatch, search }));
            }
            return bestMatch;
        }

        protected void AddParserWarningCollection(ArrayList warnings)
        {
            AddParserWarningCollection(warnings, null);
        }

        protected void AddParserWarningCollection(ArrayList warnings, string location)
        {
            if (!string.IsNullOrEmpty(location) )
            {
                foreach (string warning in warnings)
                {
                    // For example, warning "Bad id" with location "item 3" is stored as "Bad id
                    // (item 3)".
                    AddParserWarning(warning + " (" + location + ")");
                }
            }
            else
            {
                foreach (string warning in warnings)
                {
                    AddParserWarning(warning);
                }
            }
        }

        protected void Rollup(ScormContentPlayerObject scpo, string location)
        {
            // Failure only moves upward as true; a child that parsed fine never clears the
            // parent's flag.
            if (scpo.parseFailed)
            {
                parseFailed = true;
            }
            AddParserWarningCollection(scpo.ParserWarnings, location);
        }

        protected void Rollup(ScormContentPlayerObject scpo)
        {
            Rollup(scpo, null);
        }

        public ArrayList ParserWarnings { get { return parserWarnings; } }

        private ArrayList parserWarnings = new ArrayList();

        /// <summary>
        /// Write-only for subclasses; readers use HasParseFailed.
        /// </summary>
        protected bool ParseFailed { set { parseFailed = value; } }
        public bool HasParseFailed { get { return parseFailed; } }

        private string persistFailure;
        protected string PersistFailure { get { return persistFailure; } }
        public void SetPersistFailure(string persistFailure)
        {
            this.persistFailure = persistFailure;
        }

        public virtual ArrayList GetPersistFailures()
        {
            ArrayList a = new ArrayList();
            if (!string.IsNullOrEmpty(persistFailure))
            {
                a.Add(persistFailure);
            }
            return a;
        }

        private bool parseFailed;

        protected ScormContentPlayerObject()
        {
        }

        protected virtual string TrimToLength(string str, int length, string elementDesc)
        {
            // Trimming happens before the length test, so surrounding whitespace alone never
            // triggers the warning; for example "  abcdef " with length 4 becomes "abcd" and adds
            // one warning.
            str = str.Trim();
            if (str.Length > length)
            {
                str = str.Substring(0, length);

                //If we have to change anything, add a warning so we can let the user know what happened
                AddParserWarning(Integration.Implementation.GetString(
                    ImportHelper.GetError(ErrorCodes.TrimmedToMaxLengthError),
                    new object[] { elementDesc, length.ToString() })
                    );
            }
            return str;
        }

        public virtual string ToJavaScriptObject(string tabPrefix)
        {
            // Subclasses that can be emitted as script objects override this; the base call always
            // throws.
            throw new NotImplementedException("Called on a base class that doesn't implement the ToJavaScriptObject method.");
        }
    }
}
