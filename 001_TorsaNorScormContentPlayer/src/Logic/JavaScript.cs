using System;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic.Utilities;


namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// Encodes JavaScript string values to encoded versions for output to JavaScript.
	/// It is recommended that this class be used extensively as a replacement for standard
	/// encoding when writing content to the browser directly as string versions of JavaScript.
	/// This is a security measure to guard against cross-site scripting attacks (XSS) as recognized
	/// by the OWASP organization (http://www.owasp.org/index.php/Cross_Site_Scripting)
	/// </summary>
	public class JavaScript
	{
        /// <summary>
        /// Separators are emitted between array items, never after the last one.
        /// </summary>
        public const string ARGUMENT_SEPERATOR = ", \r\n";
        public const string PAREN_SEPERATOR = "\r\n";
		/// <summary>
		/// Encodes input appropriately for use in a JavaScript string literal value.
		/// Any quote marks, HTML angle brackets, etc are escaped with double back slashes(\)
		/// </summary>
		/// <param name="untrustedInput">Any untrusted string input</param>
		/// <returns>a encoded version of untrustedInput safe for use as a string literal value in JavaScript</returns>
        public static string Encode(string untrustedInput)
        {
            if (untrustedInput == null)
            {
                throw new ArgumentNullException("untrustedInput");
            }

            // The false argument means the result has no surrounding quotes; Write adds single
            // quotes itself.
            return HttpUtility.JavaScriptStringEncode(untrustedInput, false);
        }
        /// <summary>
		/// Prepares a string as an encoded JavaScript string literal value
		/// </summary>
		/// <param name="untrustedInput">the string to write</param>
		/// <returns>a string representing the string encoded as a JavaScript string literal value</returns>
		public static string Write(string untrustedInput)
		{
            // Null becomes the JavaScript null literal rather than an empty string; Encode itself
            // rejects null.
            if (untrustedInput == null)
            {
                return "null";
            }
			
            return "'" + Encode(untrustedInput) + "'";
		}

		/// <summary>
		/// Prepares a float (double) value as a JavaScript literal
		/// </summary>
		/// <param name="val">the double value</param>
		/// <returns>a string representing the double as a JavaScript literal value</returns>
		public static string Write(double val)
		{
            // NaN and the NullDouble sentinel both become null. The invariant culture keeps '.' as
            // the decimal mark whatever the server locale.
            if (Double.IsNaN(val) || val == NullConstants.NullDouble)
            {
                return "null";
            }
            return val.ToString(CultureInfo.InvariantCulture);
		}

        /// <summary>
        /// Prepares a long value as a JavaScript literal
        /// </summary>
        /// <param name="val">the long value</param>
        /// <returns>a string representing the long as a JavaScript literal value</returns>
        public static string Write(long val)
        {
            // long.MinValue is the null sentinel, so that real value cannot be written.
            if (val == NullConstants.NullLong)
            {
                return "null";
            }

            return val.ToString();
        }

        /// <summary>
        /// Prepares a int value as a JavaScript literal
        /// </summary>
        /// <param name="val">the int value</param>
        /// <returns>a string representing the int as a JavaScript literal value</returns>
        public static string Write(int val)
        {
            if (val == NullConstants.NullInt)
            {
                return "null";
            }

            return val.ToString();
        }

        /// <summary>
        /// Prepares a bool value as a JavaScript literal
        /// </summary>
        /// <param name="val">the bool value</param>
        /// <returns>a string representing the bool as a JavaScript literal value</returns>
        public static string Write(bool val)
        {
            // Gives "true" or "false", the JavaScript spellings, rather than "True" or "False".
            return val.ToString(CultureInfo.InvariantCulture).ToLowerInvariant();
        }

        /// <summary>
        /// Prepares a ScormTimeSpan value as a JavaScript literal
        /// </summary>
        /// <param name="val">the ScormTimeSpan value</param>
        /// <returns>a ScormTimeSpan as a JavaScript literal value</returns>
        public static string Write(ScormTimeSpan val)
        {
            if (val.Value == NullConstants.NullLong)
            {
                return "null";
            }
            return "'" + val.ToIso8601String() + "'";
        }

		/// <summary>
		/// Prepares a ScormTime as a JavaScript literal
		/// </summary>
		/// <param name="val">the ScormTime value</param>
		/// <returns>a ScormTime as a JavaScript literal value</returns>
		public static string Write(ScormTime val)
		{
            if (val.Value == ScormTime.UNDEFINED)
            {
                return "null";
            }
			return "'" + val.ToString() + "'";
		}
		/// <summary>
		/// Prepares a InteractionType as a JavaScript literal
		/// </summary>
		/// <param name="val">the InteractionType value</param>
		/// <returns>a InteractionType as a JavaScript literal value</returns>
		public static string Write(InteractionType val)
		{
            // An enum value of 0 is treated as undefined, so a real member with value 0 cannot be
            // written.
            if ((int)val.Value == NullConstants.UndefinedEnum)
            {
                return "null";
            }
			return "'" + val.ToString() + "'";
		}

		/// <summary>
		/// Prepares a InteractionResult as a JavaScript literal
		/// </summary>
		/// <param name="val">the InteractionResult value</param>
		/// <returns>a InteractionResult as a JavaScript literal value</returns>
		public static string Write(InteractionResult val)
		{
            if ((int)val.Value == NullConstants.UndefinedEnum)
            {
                return "null";
            }
			return "'" + val.ToString() + "'";
		}

		/// <summary>
		/// Generates an ArrayList containing ScormContentPlayerObjects as a JavaScript literal
		/// Calls ToJavaScriptObject on each ScormContentPlayerObject in the collection, and 
		/// wraps it in a comma delimited list bound by parentheses
		/// </summary>
		/// <param name="items">An ArrayList containing ScormContentPlayerObjects</param>
		/// <param name="tabPrefix">Inherited tabPrefix to insert before each generated line for human viewing</param>
		/// <returns>A string representing the ScormContentPlayerObject collection written as a JavaScript Array literal</returns>
		public static string WriteCollectionAsArray(ArrayList items, string tabPrefix)
		{
			int collectionCount = items.Count;

			// This is only an initial capacity; the builder grows as needed.
			StringBuilder sb = new StringBuilder(collectionCount * 2 + 1);

			if (collectionCount == 0)
			{
				sb.Append(tabPrefix + "new Array()" );
			}
			else 
			{
				sb.Append(tabPrefix + "new Array(" + PAREN_SEPERATOR );

				for (int i = 0; i < collectionCount; i++)
				{
					// Items may be mixed objects and strings; anything else, including null,
					// throws after partial output has been built.
					if (items[i] is ScormContentPlayerObject)
					{
						ScormContentPlayerObject scormContentPlayerObject = items[i] as ScormContentPlayerObject;
                        sb.Append(tabPrefix + scormContentPlayerObject.ToJavaScriptObject(tabPrefix + "\t"));
						if (i < collectionCount-1) 
						{
                            sb.Append(ARGUMENT_SEPERATOR);
						}
					}
					else if (items[i] is string)
					{
						sb.Append(tabPrefix + JavaScript.Write(items[i] as string));
						if (i < collectionCount-1) 
						{
                            sb.Append(ARGUMENT_SEPERATOR);
						}
					}
					else
					{
						throw new ScormContentPlayerApplicationException("The items collection can only contain ScormContentPlayerObjects or strings.");

					}
				}

				sb.Append( PAREN_SEPERATOR + tabPrefix + ")" );
			}
			return sb.ToString();
		}

		/// <summary>
		/// Generates an ScormContentPlayerObject array as a JavaScript literal
		/// Calls ToJavaScriptObject on each ScormContentPlayerObject in the collection, and
		/// wraps it in a comma delimited list bound by parentheses
		/// </summary>
		/// <param name="items">An ArrayList containing ScormContentPlayerObjects</param>
		/// <param name="tabPrefix">Inherited tabPrefix to insert before each generated line for human viewing</param>
		/// <returns>A string representing the ScormContentPlayerObject collection written as a JavaScript Array literal</returns>
		public static string WriteCollectionAsArray(ScormContentPlayerObject[] items, string tabPrefix)
		{
			// The ArrayList copies the array's elements; the source array is not changed.
			ArrayList arrayList = new ArrayList(items);
			return WriteCollectionAsArray(arrayList, tabPrefix);
		}

		/// <summary>
		/// Generates a string array as a JavaScript literal
		/// Calls Write on each string in the collection, and wraps it in
		/// a comma delimited list bound by parentheses
		/// </summary>
		/// <param name="items">An ArrayList containing ScormContentPlayerObjects</param>
		/// <param name="tabPrefix">Inherited tabPrefix to insert before each generated line for human viewing</param>
		/// <returns>A string representing the ScormContentPlayerObject collection written as a JavaScript Array literal</returns>
		public static string WriteCollectionAsArray(string[] items, string tabPrefix)
		{
			ArrayList arrayList = new ArrayList(items);
			return WriteCollectionAsArray(arrayList, tabPrefix);
		}

        /// <summary>
        /// Generates an array of Nam/Values as a JavaScript literal
        /// </summary>
        /// <param name="items"></param>
        /// <param name="tabPrefix"></param>
        /// <returns>A string representing a NameValue collection as JavaScript Object properties</returns>
        public static string WriteNameValuesAsObject(NameValue[] items, string objectName, string tabPrefix)
        {
            int collectionCount = items.Length;

            StringBuilder sb = new StringBuilder(collectionCount * 2 + 1);

            foreach (NameValue nameValue in items)
            {
                // Property names are encoded and quoted, so any key string yields valid bracket
                // syntax. Example: obj['a'] = 'b';
                sb.Append(tabPrefix + objectName + "[" + JavaScript.Write(nameValue.Name) + "] = " + JavaScript.Write(nameValue.Value) + ";\r\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Every item must be a NameValue; the first other item throws before any output is
        /// produced.
        /// </summary>
        public static string WriteNameValuesAsObject(ArrayList items, string objectName, string tabPrefix)
        {
            NameValue[] nvs = new NameValue[items.Count];

            int i = 0;

            foreach (object obj in items)
            {
                if (!(obj is NameValue))
                {
                    throw new ScormContentPlayerApplicationException("Only ArrayLists of NameValue objects are valid parameters to the items argument of WriteNameValuesAsObject");
                }

                nvs[i] = ((NameValue)obj);
                
                i++;
            }

            return WriteNameValuesAsObject(nvs, objectName, tabPrefix);
        }
	}
}
