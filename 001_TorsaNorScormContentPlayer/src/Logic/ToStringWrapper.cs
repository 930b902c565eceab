/*
 * Renders any value as bounded text for logs. ToString calls buildString, which picks a format by
 * runtime type: markers for null and DBNull, bracketed lists for sequences with each element
 * wrapped again, hex for byte arrays, UTC ISO text for DateTime. It then cuts the result to
 * maxLength. When the wrapper was built with applyRedactLogs and LogRedactor.ShouldRedact is on,
 * scalar values other than SPParam become "****" while collection brackets stay visible.
 * NoRedactionToStringWrapper passes false for that flag, so its output is never masked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class ToStringWrapper
    {
        /// <summary>
        /// Limit used by the short constructor and for every nested collection element, whatever
        /// the outer limit is.
        /// </summary>
        public const int DefaultMaxLength = 1024;
        private object wrapped;
        private int maxLength;
        private bool applyRedactLogs;

        public ToStringWrapper(object wrapped, int maxLength)
            : this(wrapped, maxLength, true)
        {
        }

        public ToStringWrapper(object wrapped)
            : this(wrapped, DefaultMaxLength)
        {
        }

        /// <summary>
        /// Protected so that only subclasses can turn redaction off; the public constructors always
        /// pass true.
        /// </summary>
        protected ToStringWrapper(object wrapped, int maxLength, bool applyRedactLogs)
        {
            this.wrapped = wrapped;
            this.maxLength = maxLength;
            this.applyRedactLogs = applyRedactLogs;
        }

        private string buildString(object wrapped)
        {
            if (wrapped == null)
            {
                return ".NULL.";
            }
            else if (wrapped == DBNull.Value)
            {
                return ".DBNull.";
            }
            else if (wrapped is IEnumerable && !(wrapped is string) && !(wrapped is byte[]))
            {
                // Strings and byte arrays are enumerable but are excluded above, so they are
                // printed as text and hex instead. Each element gets its own wrapper with the
                // default limit and the same redaction flag, so { 1, "a" } becomes "[1 , a]", or
                // "[**** , ****]" when redacting.
                StringBuilder buf = new StringBuilder();
                bool first = true;
                buf.Append("[");
                foreach (object item in (IEnumerable)wrapped)
                {
                    buf.Append((first ? String.Empty : " , ") + new ToStringWrapper(item, DefaultMaxLength, applyRedactLogs));
                    first = false;
                }
                buf.Append("]");
                return buf.ToString();
            }
            else if (wrapped is object[])
            {
                IList<object> list = new List<object>();
                foreach (object item in (object[])wrapped)
                {
                    list.Add(item);
                }
                return buildString(list);
            }
            else if (wrapped is SPParam)
            {
                // SPParam is formatted by its own ToString before the redaction check, so this
                // branch never replaces it with the mask.
                return wrapped.ToString();
            }
            else if (applyRedactLogs && LogRedactor.ShouldRedact)
            {
                // Every scalar type that is still unhandled at this point (strings, dates, byte
                // arrays and anything else) is masked once redaction applies.
                return "****";
            }
            else if (wrapped is string)
            {
                return wrapped.ToString();
            }
            else if (wrapped is DateTime)
            {
                DateTime dt = (DateTime)wrapped;
                // ToUniversalTime treats an Unspecified kind as local time; the output has
                // milliseconds and a Z suffix.
                return dt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
            else if (wrapped is byte[])
            {
                return "0x" + EncryptUtils.ConvertDataToHexString((byte[])wrapped);
            }
            else
            {
                return wrapped.ToString();
            }
        }

        public override string ToString()
        {
            try
            {
                string result = buildString(wrapped);
                // Example: with maxLength 5 and result "abcdefgh" this returns "abcde...(3) more".
                // The suffix is added after the cut, so the output can be longer than maxLength.
                return (result.Length > maxLength) ? result.Substring(0, maxLength) + "...(" + (result.Length - maxLength) + ") more" : result;
            }
            catch (Exception e)
            {
                // Formatting errors are returned as text rather than thrown, so logging a value
                // cannot fail from here.
                return "** ERROR(" + e.Message + ")**" ;
            }
        }

    }

}

namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{


    /// <summary>
    /// Same formatting as the base class with redaction forced off; LogRedactor uses it to log its
    /// own name lists.
    /// </summary>
    public class NoRedactionToStringWrapper : ToStringWrapper
    {
        public NoRedactionToStringWrapper(object wrapped, int maxLength)
            : base(wrapped, maxLength, false)
        {
        }

        public NoRedactionToStringWrapper(object wrapped)
            : base(wrapped, DefaultMaxLength, false)
        {
        }
    }

}
