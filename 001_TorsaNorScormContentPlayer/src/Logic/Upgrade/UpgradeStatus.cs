/*
 * Accumulates error and warning messages from an upgrade run. Callers add text through the Add
 * methods and read snapshots through the properties.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class UpgradeStatus
    {
        private readonly IList<string> _errors = new List<string>();
        private readonly IList<string> _warnings = new List<string>();

        public bool HasErrors
        {
            get { return _errors.Count > 0; }
        }

        public IList<string> Errors
        {
            // Returns a copy, so callers cannot alter the stored list, and later additions do not
            // appear in an earlier snapshot.
            get { return new List<string>(_errors); }
        }

        public bool HasWarnings
        {
            get { return _warnings.Count > 0; }
        }

        public IList<string> Warnings
        {
            get { return new List<string>(_warnings); }
        }

        public void AddWarning(string warningMessage)
        {
            // Blank messages are refused, so HasWarnings and HasErrors never turn true for empty
            // text.
            if (string.IsNullOrEmpty(warningMessage)) throw new ArgumentException("warningMessage must be non-null, non-empty", "warningMessage");
            _warnings.Add(warningMessage);
        }

        public void AddError(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage)) throw new ArgumentException("errorMessage must be non-null, non-empty", "errorMessage");
            _errors.Add(errorMessage);
        }

        public void AddError(Exception cause)
        {
            if (cause == null) throw new ArgumentNullException("cause");
            // Only the exception message is kept; the stack trace is not recorded here.
            _errors.Add("Exception encountered; consult log for further details. Message was: " + cause.Message);
        }
    }
}
