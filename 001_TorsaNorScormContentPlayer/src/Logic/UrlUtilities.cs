/*
 * Builds URL query strings from string dictionaries and parses them back into dictionaries.
 * MakeQueryString joins pairs with "&", URL-encodes only the values and handles null values as
 * NullParamterHandling says; its one-argument overload uses Throw. ParseQueryString hands the
 * parsing to HttpUtil.ParseQueryString and copies the result into a dictionary whose keys ignore
 * case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public static class UrlUtilities
    {
        public enum NullParamterHandling
        {
            Throw = 1,
            Ignore,
            Empty
        };

        /// <summary>
        /// Keys are written unchanged and only values are encoded, in the dictionary's enumeration
        /// order. For example, {a:"x y", b:null} with Empty gives "a=x+y&amp;b=", and with Ignore
        /// gives "a=x+y".
        /// </summary>
        public static string MakeQueryString(IDictionary<string, string> parameters, NullParamterHandling nullHandling)
        {
            if (parameters == null)
            {
                throw new ArgumentException("Argument `parameters` cannot be null");
            }

            // The "&" is written only after a pair was actually emitted, so pairs skipped under
            // Ignore leave no leading or doubled separator.
            bool wroteOne = false;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                if (null == pair.Key)
                {
                    throw new ArgumentException("Found null key in query string dictionary.");
                }

                string value = pair.Value;
                if (null == value)
                {
                    if (nullHandling == NullParamterHandling.Throw)
                    {
                        throw new ArgumentException("Null parameter value found in query string dictionary.");
                    }
                    if (nullHandling == NullParamterHandling.Ignore)
                    {
                        continue;
                    }
                    if (nullHandling == NullParamterHandling.Empty)
                    {
                        value = "";
                    }
                }

                if (wroteOne)
                {
                    builder.Append("&");
                }
                builder.Append(pair.Key);
                builder.Append("=");
                builder.Append(HttpUtility.UrlEncode(value));

                wroteOne = true;
            }

            return builder.ToString();
        }

        public static string MakeQueryString(IDictionary<string, string> parameters)
        {
            return MakeQueryString(parameters, NullParamterHandling.Throw);
        }

        public static IDictionary<string,string> ParseQueryString(string queryString)
        {
            IDictionary pairsInWebsFormat = HttpUtil.ParseQueryString(queryString);

            // Lookups on the result ignore case, and Add throws ArgumentException if two parsed
            // keys differ only in case.
            IDictionary<string,string> parameters = new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in pairsInWebsFormat.Keys)
            {
                parameters.Add(key, (string)pairsInWebsFormat[key]);
            }

            return parameters;
        }
    }
}
