/*
 * Checks mailto URI text and collects its recipient addresses. The constructor matches a
 * lowercased copy against mailToPattern, then checks the query part before the mailbox part. The
 * query check can set hasValidToMailbox, which lets an empty mailbox pass when a valid to=
 * parameter is present. Results are reported through Valid, Errors and Recipients instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{

    public class MailtoIRI
    {
        /// <summary>
        /// Initialized from a const declared below; consts are compile-time values, so declaration
        /// order does not matter.
        /// </summary>
        private static readonly Regex rgx = new Regex(mailToPattern);

        public string Value { get; private set; }

        public IList<string> Errors { get; private set; }
        
        public bool Valid { get; private set; }

        public List<string> Recipients { get; private set; }

        /// <summary>
        /// Group 1 is the mailbox part, up to the first '?' or whitespace; group 2 is the optional
        /// query including its '?'. Any whitespace makes the whole match fail.
        /// </summary>
        private const string mailToPattern = @"^mailto:([^\s\?]*)(\?[^\s]*)?$";

        private bool hasValidToMailbox;

        public MailtoIRI(string value)
        {
            Errors = new List<string>();
            Recipients = new List<string>();
            Value = value;
            Valid = true;

            // strict part of MailtoIRI validation only
            var match = rgx.Match(Value.ToLowerInvariant());
            // Matching uses a lowercased copy, so "MAILTO:" is accepted and Recipients holds
            // lowercased addresses; Value keeps the text as given.
            if (!match.Success) 
            {
                Valid = false;
                Errors.Add(@"Not a valid mailto URI");
                return;
            }

            // Must run before the mailbox check because it sets hasValidToMailbox. When there is
            // no query, the group value is empty, and IsValidParamString treats that as valid.
            if (match.Groups[2].Value != null && !IsValidParamString(match.Groups[2].Value)) 
            {
                Valid = false;
                Errors.Add(@"Invalid parameter string");
            }

            // this section performs a general undefined / uri has only a toparam = ok
            var mailbox = match.Groups[1].Value;
            if (mailbox == null || mailbox.Trim().Length == 0)
            {
                if (!hasValidToMailbox)
                {
                    Valid = false;
                    Errors.Add(@"No mailbox value or 'to' parameter");
                    return;
                }
            }
            else if (!IsValidMailbox(mailbox))
            {
                Valid = false;
                Errors.Add(@"Invalid mailbox value");
            }
        }

        /// <summary>
        /// Each '&amp;'-separated part must have the form name=value with a non-empty name, so
        /// "?subject" alone fails. A to= value is checked as a mailbox and its addresses go into
        /// Recipients.
        /// </summary>
        private bool IsValidParamString(string paramStr) 
        {
            if (paramStr.StartsWith("?"))
            {
                paramStr = paramStr.Substring(1);
            }

            if (paramStr.Trim().Length == 0)
            {
                return true;
            }

            // STRICT -- if we have even one param = invalid to param string this is a fail
            var paramDefs = paramStr.Split('&');
            foreach (var paramDef in paramDefs)
            {
                if (!Regex.IsMatch(paramDef, @".+=.*"))
                {
                    return false;
                }

                // force a valid mailbox if one was declared
                // for example:     mailto: ?to=blah@blah
                // this would fail because blah@blah is not a valid email address
                var toRegex = new Regex(@"to=(.*)");
                var toMatch = toRegex.Match(paramDef);
                if (toMatch.Success)
                {
                    if (!IsValidMailbox(toMatch.Groups[1].Value))
                    {
                        return false;
                    }

                    hasValidToMailbox = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Splits on commas and requires every piece to be a valid address. Pieces checked before a
        /// failure are already added, so Recipients can be partly filled when Valid is false.
        /// </summary>
        private bool IsValidMailbox(string mailbox)
        {
            // multiple recipients, comma separated
            var recipients = mailbox.Split(',');


            foreach (var recipient in recipients)
            {
                if (!ValidationHelper.IsValidEmailAddress(recipient))
                {
                    return false;
                }

                Recipients.Add(recipient);
            }

            return true;
        }
    }
}
