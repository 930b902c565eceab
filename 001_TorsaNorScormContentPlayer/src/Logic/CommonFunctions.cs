using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.Cryptography;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Various functions that are used throughout the system.
    /// </summary>
	public class CommonFunctions
	{
		private static RNGCryptoServiceProvider cryptoRand = null;
		
		/// <summary>
        /// Removes the trailing file name from the specified path and returns the path without a trailing forward or back slash.
        /// It supports both "C:\\folder\\stuff.txt" and "http://www.example.com/stuff/info.asp"
        /// </summary>
        /// <param name="fullPath">The Full path or URL to process</param>
        /// <returns>The full path or URL without any text after the last forward or back slash.</returns>
		public static string RemoveTrailingFilename(string fullPath) 
		{
			if (fullPath.Length >0) 
			{
				// LastIndexOf with startIndex equal to Length searches the whole string. A forward
				// slash anywhere wins over any back slash, so a mixed path like "C:\a/b\c.txt" is
				// cut after "a", not after "b".
				int lastPos = fullPath.LastIndexOf("/", fullPath.Length);
				if (lastPos < 0) 
				{
					lastPos = fullPath.LastIndexOf("\\", fullPath.Length);
				}
	
				// A non-empty path with no separator at all cannot have its file name removed, so
				// it throws rather than returning an empty string. An empty input is returned
				// unchanged.
				if (lastPos < 0)
				{
					throw new ScormContentPlayerApplicationException("Error removing trailing file name.  fullPath=" + fullPath);
				}
	
				string result = fullPath.Substring(0, lastPos);
				return(result);
			}
			else 
			{
				return(fullPath);
			}
		}

		/// <summary>
        /// This will take a "truthy" or "falsy" string and intepret that into a boolean result
        /// </summary>
        /// <param name="toConvert"></param>
        /// <returns></returns>
		public static bool ConvertStringToBoolean(string toConvert)
		{
			// A null input throws here before any check. Surrounding spaces and case are ignored,
			// so " TRUE " and "t" both read as true.
			string lowerCaseValue = toConvert.ToLowerInvariant().Trim();
			// Any value starting with "t" counts as true, so "tomato" also reads as true, and any
			// value starting with "f" reads as false. "-1" is accepted as true alongside "1".
			if( lowerCaseValue.StartsWith("t")  || 
				lowerCaseValue == "yes" || 
				lowerCaseValue == "1" ||
				lowerCaseValue == "-1" )
			{
				return true;
			}
			else if( lowerCaseValue.StartsWith("f") || 
					lowerCaseValue == "no" ||
					lowerCaseValue == "0" )
			{
				return false;
			}
			else
			{
				// An empty or whitespace-only string matches no rule and ends up here, so callers
				// must supply a default themselves.
				throw new ScormContentPlayerApplicationException("The value " + toConvert + " could not be interpreted as a valid boolean value.");
			}
		}
		
		public static string ConvertToString(object obj)
		{
			return Convert.ToString(obj);
		}

		/// <summary>Checks a string to see if it ends in a '/' or '\', whichever was already being used.  If not,
        /// adds a '/'
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string EnsureTrailingSlash(string path)
        {
            string result;
            // A back slash anywhere takes precedence, so a path holding both kinds of slash always
            // gets a back slash appended. For example, "C:\dir/sub" becomes "C:\dir/sub\".
            if (path.IndexOf("\\")>=0)
            {
                if (!path.EndsWith("\\"))
                {
                    result = path + "\\";
                }
                else
                {
                    result = path;
                }
            }
            else if (path.IndexOf("/")>=0)
            {
                if (!path.EndsWith("/"))
                {
                    result = path + "/";
                }
                else
                {
                    result = path;
                }
            }
            else
            {
                // There were no slashes so just add one
                result = path + "/";
            }

            return result;
        }

        /// <summary>
        /// Some databases have smallish length limits on certain fields (like varchar(255)'s on Oracle and some MSSQL
        /// installations).  Meanwhile, our API may allow lengths quite a bit longer, especially for fields
        /// like those storing activity names and descriptions.  Therefor we often have to split these "long text" values
        /// into the main value itself and an additional "overflow" string.
        /// This function takes a string argument and returns a string array with 2 entries.  If the argument is shorter
        /// than the specified length, the first entry in the returned array will be the entire string and the second
        /// entry will be an empty string ("").  If the argument is longer than the specified maximum, the first entry
        /// will be a substring of the argument - the beginning that matches the specified maximum length - and the second
        /// index will be the rest of the string - the "overflow" that was longer than our maximum length.
        /// </summary>
        /// <param name="toSplit">The string you need split into two pieces</param>
        /// <param name="maxSize">The maximum size <i>toSplit</i> should be</param>
        /// <param name="availableOverflow">The amount of overflow space you have available if the second part is larger
        /// than the maxSize.  For example, if you really wanted to make sure the first part conformed to <i>maxSize</i>
        /// you would pass in 0 here.  If the extra characters past <i>maxSize</i> from <i>toSplit</i> can be stored elsewhere,
        /// you would pass in the amount of room that can be stored elsewhere.</param>
        /// <returns>string array that, if maxSize is less than <i>toSplit</i>'s length, the first entry in the returned array will be the entire
        /// string and the second entry will be an empty string ("").  If the argument is longer than the specified maximum, 
        /// the first entry will be a substring of <i>toSplit</i> - the beginning that matches the specified maximum length - 
        /// and the second index will be the rest of the string - the "overflow" that was longer than our maximum length.</returns>
        public static string[] SplitLargeString(string toSplit, int maxSize, int availableOverflow)
        {
            string[] result = new String[2];

            if (toSplit == null)
            {
                result[0] = null;
                result[1] = null;
            }
            else
            {
                // Check the combined room first so an over-long string is rejected before it is
                // cut. With maxSize 255 and availableOverflow 100, any length over 355 throws.
                if (toSplit.Length > (maxSize + availableOverflow))
                {
                    throw new ScormContentPlayerApplicationException("The string is too " +
                                                                     "long for the field even with the available overflow. Len=" +
                                                                     toSplit.Length.ToString() + ", max len=" +
                                                                     (maxSize + availableOverflow).ToString());
                }
                else if (toSplit.Length <= maxSize)
                {
                    result[0] = toSplit;
                    result[1] = "";
                }
                else
                {
                    // Have to split it
                    result[0] = toSplit.Substring(0, maxSize);
                    // The overflow holds everything after maxSize. Its length is at most
                    // availableOverflow because of the earlier check.
                    result[1] = toSplit.Substring(maxSize);
                }
            }

            return result;
        }

		/// <summary>
        /// Returns a string which is the result of calling ToString() on all objects in an ArrayList and also 
        /// delimiting them by the specified delimiter
        /// </summary>
        /// <param name="list">The ArrayList to use</param>
        /// <param name="delimiter">The string to use as a delimiter</param>
        /// <returns>The string of the ArrayList</returns>
	    public static string GetStringRepresentationOfArrayList(ArrayList list, string delimiter)
	    {
	        StringBuilder stringrep = new StringBuilder();
            foreach (Object obj in list)
            {
                // Every item, including the last, is followed by the delimiter, so [a, b] with ","
                // gives "a,b,". A null element throws.
                stringrep.Append(obj.ToString() + delimiter);
            }
            return stringrep.ToString();
	    }

        /// <summary>
        /// This will take two strings and merge their querystring parameters into a single custom URL.
        ///  Parameters that appear in multiple querystirngs will be repeated multiple times in the merged strings.
        ///  
        /// If they both have the same base URL (e.g. http://www.google.com/ ), that same prefix will
        /// be used
        /// 
        /// If they both have the same anchor (e.g. "#target1"), that same anchor will be used.
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
	    public static string MergeQueryStrings(String str1, String str2)
	    {
	        return MergeQueryStrings( new ArrayList {str1, str2} );
	    }
        
        /// <summary>
        /// This will take ArrayList of strings an merge the querystring parameters into a single custom URL.
        ///  Parameters that appear in multiple querystirngs will be repeated multiple times in the merged strings.
        ///  
        /// If they both have the same base URL (e.g. http://www.google.com/ ), that same prefix will
        /// be used
        /// 
        /// If they both have the same anchor (e.g. "#target1"), that same anchor will be used.
        /// </summary>
        /// <param name="queryStrings"></param>
        /// <returns></returns>
        public static string MergeQueryStrings(ArrayList queryStrings)
        {
            ArrayList names = new ArrayList();
            ArrayList values = new ArrayList();

            string url = null;
            string anchor = null;

            // Count the non-empty inputs first. When only one is present it is returned untouched,
            // so a lone URL is never rebuilt, reordered or given an extra "?".
            int nonEmptyStringCount = 0;
            string firstValidString = null;
            foreach (string str in queryStrings)
            {
                if(str != null && str.Length > 0)
                {
                    nonEmptyStringCount++;
                    if (firstValidString == null)
                    {
                        firstValidString = str;     
                    }   
                }
            }
            if (nonEmptyStringCount == 1)
            {
                return firstValidString;
            } 

            // From here every entry is dereferenced, so a null entry throws whenever two or more
            // non-empty strings were supplied.
            foreach (string queryString in queryStrings)
            {
                string workingString = queryString;

                if (workingString.IndexOf("#") > -1)
                {
                    // Only the first anchor found is kept. Later anchors are discarded, but their
                    // text is still removed from the string before parsing.
                    if (workingString.StartsWith("#"))
                    {
                        if (anchor == null)
                        {
                            anchor = workingString.Substring(1);
                        }

                        workingString = "";
                    }
                    else
                    {
                        // Splitting on '#' keeps only the text between the first and second '#'.
                        // Any text after a second '#' is lost.
                        string[] PartPlusAnchor = workingString.Split('#');

                        if (anchor == null)
                        {
                            anchor = PartPlusAnchor[1];
                        }

                        workingString = PartPlusAnchor[0];
                    }
                }

                // A "?" at position 0 is not treated as a base/query split. The leading "?" is
                // stripped further down instead.
                if (workingString.IndexOf("?") > 0)
                {
                    // Only the first base URL encountered is kept. Base URLs of later strings are
                    // dropped, while their parameters are still merged.
                    string newBaseUrl = workingString.Substring(0, workingString.IndexOf("?"));
                    string newQueryString = workingString.Substring(workingString.IndexOf("?") + 1);

                    if (url == null)
                    {
                        url = newBaseUrl;
                    }

                    workingString = newQueryString;
                }
                // A string with no query syntax at all is taken as a bare base URL. It becomes the
                // url only when none has been set yet, otherwise it is ignored.
                if (workingString.IndexOf("?") < 0 &&
                    workingString.IndexOf("#") < 0 &&
                    workingString.IndexOf("&") < 0 &&
                    workingString.IndexOf("=") < 0)
                {
                    // no querystring exists
                    if (url == null)
                    {
                        url = workingString;
                    }

                    workingString = "";
                }

                if (workingString.StartsWith("?"))
                {
                    workingString = workingString.Substring(1);
                }
                if (workingString.StartsWith("&"))
                {
                    workingString = workingString.Substring(1);
                }

                if (workingString.IndexOf("&") > -1)
                {
                    // Empty segments such as those from "a=1&&b=2" are added as parameters with an
                    // empty name and no value.
                    string[] PartFoundArray = workingString.Split('&');

                    foreach (string currentPart in PartFoundArray)
                    {
                        AddQueryStringParm(names, values, currentPart);
                    }
                }
                else if (workingString.Length > 0)
                {
                    AddQueryStringParm(names, values, workingString);
                }
            }

            StringBuilder result = new StringBuilder();
            if(url != null)
            {
                result.Append(url);
            }

            result.Append("?");

            bool first = true;
            for (int i = 0; i < names.Count; i++)
            {
                // Parameters keep their input order, and duplicates are not combined. "a=1" merged
                // with "a=2" gives "?a=1&a=2".
                if (first)
                {
                    first = false;
                }
                else
                {
                    result.Append("&");
                }

                result.Append((string)names[i]);
                string val = (string)values[i];
                // A null value marks a flag-style parameter with no "=", which is written back as
                // just its name.
                if (val != null)
                {
                    result.Append("=" + val);
                }
            }

            if (anchor != null)
            {
                result.Append("#" + anchor);
            }

            return result.ToString();
        }

        /// <summary>
        /// Turns absolute URLs into relative URLS by deleting protocol, host, and path components from a URL. Example:
        /// Given this url - http://www.google.com/img/woo.jpg
        /// This method would return: /img/woo.jpg
        /// </summary>
        /// <param name="url">Url to make relative</param>
        /// <returns>string with relative URL</returns>
        public static string MakeRelativeUrl(string url)
        {
            //Ensure that this is a valid URL
            if (AbsoluteUri.IsValid(url))
            {
                string[] ElementsOfUrl = url.Split('/');
                string protAndServer = string.Join("/", new string[] { ElementsOfUrl[0], ElementsOfUrl[1], ElementsOfUrl[2] });

                // Replace removes every occurrence of the prefix, including any later copy inside
                // the path or query, not only the leading one.
                url = url.Replace(protAndServer, "");
            }
            
            return url;
        }

        /// <summary>
        /// Adds name/value pairs to the provided arrays.
        /// </summary>
        /// <param name="names">ArrayList of parameter names</param>
        /// <param name="values">ArrayList of parameter values</param>
        /// <param name="qs">Querystring formatted string of the name/value pair as name=value</param>
        private static void AddQueryStringParm(ArrayList names, ArrayList values, string qs)
        {
            if (qs.IndexOf("=") > -1)
            {
                // Only the first "=" separates the name from the value, so "a=b=c" stores value
                // "b=c".
                string[] b = qs.Split(new char[] { '=' }, 2);
                names.Add(b[0]);
                values.Add(b[1]);
            }
            else
            {
                names.Add(qs);
                values.Add(null);
            }
        }
        
        //Replaces tabs and line breaks with spaces and collapses repeated spaces.
        public static string CollapseWhitespace(string value)
        {
            if (value != null)
            {
                value = value.Replace("\t", " ");
                value = value.Replace("\n", " ");
                value = value.Replace("\r", " ");
                // Trim runs after tabs and line breaks become spaces, so leading and trailing line
                // breaks are removed too.
                value = value.Trim();

                // A single Replace pass of "  " can leave doubled spaces behind, so it repeats
                // until none remain. For example, four spaces become two, then one.
                while (value.Contains("  "))
                {
                    value = value.Replace("  ", " ");
                }
            }

            return value;
        }
        
        /// <summary>
        /// Ensures that any character at or above 128 is encoded.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string EncodeToLatinCharSet(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder result = new StringBuilder();

            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\')
                {
                    result.Append("\\\\");
                }
                else if (value[i] >= 128)
                {
                    string unicodePrefix = "0000";
                    string unicodeChar = unicodePrefix + ((int)(value[i])).ToString("X");
                    result.Append("\\u" + unicodeChar.Substring(unicodeChar.Length - 4));    
                }
                else
                {
                    result.Append(value[i]);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Ensures that any character encoded is returned to its original value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string DecodeFromLatinCharSet(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder result = new StringBuilder();

            for (int i = 0; i < value.Length; i++)
            {
                // A back slash as the last character has no following character to pair with, so
                // it is copied as is.
                if (i != (value.Length - 1) && value[i] == '\\')
                {
                    if (value[i + 1] == '\\')
                    {
                        result.Append('\\');
                        i += 1;
                        continue;
                    }

                    if (value[i + 1] == 'u' && i <= (value.Length - 6))
                    {
                        try
                        {
                            int val = int.Parse(value.Substring(i + 2, 4), NumberStyles.HexNumber);
                            result.Append((char)val);
                            i += 5;
                            continue;
                        }
                        catch (Exception)
                        {
                            //Failed to find 4 hex digits - pattern did not match
                        }
                    }
                }

                result.Append(value[i]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Rewrites relative AICC Hrefs into absolute ones under webPathToCourse. For any other
        /// learning standard the manifest is left unchanged. Hrefs starting with "http" are treated
        /// as already absolute.
        /// </summary>
        public static void MakeAiccRelativeUrlsIntoFullUrls(string webPathToCourse, Logic.Manifest manifest, ExternalConfiguration externalConfig)
        {
            if (manifest.LearningStandard.IsAICC())
            {
                foreach (LearningObject sco in manifest.Scos)
                {
                    AiccLearningObject aiccSco = (AiccLearningObject)sco;

                    if (aiccSco.Href != null && !aiccSco.Href.ToLowerInvariant().StartsWith("http"))
                    {
                        //Check Href for relative file references
                        string url = aiccSco.Href.Replace("\\", "/");
                        // Trim the trailing slash once so that the later LastIndexOf("/") cuts
                        // drop a whole directory level, not just an empty trailing segment.
                        webPathToCourse = webPathToCourse.TrimEnd('/');
                        string[] baseLocationParts = manifest.BaseLocation.Replace("\\", "/").Split('/');
                        int partIndex = baseLocationParts.Length - 1;
                        // Each "../" consumes one segment of the base location, walking from the
                        // last segment backward. That segment is removed from webPathToCourse only
                        // when the web path contains it.
                        while (url.StartsWith("../"))
                        {
                            url = url.Substring(3, (url.Length - 3));
                            String locationPart = baseLocationParts[partIndex--];
                            
                            //Cut off location part from final url when the Scorm Url includes it
                            if (webPathToCourse.ToLowerInvariant().Contains(locationPart.ToLowerInvariant()))
                            {
                                webPathToCourse = webPathToCourse.Substring(0, webPathToCourse.LastIndexOf("/"));
                            }

                        }
                        //Support Scorm Urls that have all or part of a subdirectory in the Url: No subdirectory is stripped off here,
                        //so that it can be handled in the "while" above.
                        string scoDirectory = Path.GetDirectoryName(url);
                        if (scoDirectory != null && scoDirectory.EndsWith("/"))
                        {
                            scoDirectory.TrimEnd('/');
                        }
                        //remove some subfolder from the final url, when both servers know the directory
                        if (scoDirectory != null && webPathToCourse.ToLowerInvariant().EndsWith(scoDirectory.ToLowerInvariant()))
                        {
                            webPathToCourse = webPathToCourse.Substring(0, webPathToCourse.Length - scoDirectory.Length);
                        }
                        if (!url.StartsWith("/"))
                        {
                            url = "/" + url;
                        }
                        // At this point url always starts with "/" and webPathToCourse carries no
                        // trailing slash, so exactly one separator joins the two parts.
                        aiccSco.Href = webPathToCourse + url;
                    }
                }

            }
        }

        public static int GenerateHashCode(params object[] components)
        {
            // A non-zero seed means that a leading null component (hash -1) still changes the
            // result.
            return AddToHashCode(23, components);
        }

        public static int AddToHashCode(int currentHashCode, params object[] components)
        {
            foreach(object component in components)
            {
                int componentHashCode;

                // Strings are hashed in lower case so that values differing only in case hash the
                // same, which matches equality checks that ignore case.
                if(component as String != null)
                {
                    //Handle equals-ignores-case
                    componentHashCode = ((string) component).ToLowerInvariant().GetHashCode();
                }
                else if (component == null)
                {
                    componentHashCode = -1;
                }
                else
                {
                    componentHashCode = component.GetHashCode();
                }

                // The multiply by 31 makes the order of components matter. Overflow wraps
                // silently, because C# arithmetic is unchecked by default. For example, seed 23
                // with one null component gives 23*31-1 = 712.
                currentHashCode = currentHashCode*31 + componentHashCode;
            }

            return currentHashCode;
        }

        public static bool AreDictionariesEqual<K,V>(IDictionary<K,V> dict1, IDictionary<K,V> dict2)
        {
            if(dict1 == null || dict2 == null)
            {
                // Two nulls count as equal. One null against a non-null never does.
                return (dict1 == null && dict2 == null);
            }
            
            // With the counts equal, checking that every key of dict1 exists in dict2 with an
            // equal value is enough to prove the two have the same entries.
            if(dict1.Count != dict2.Count)
            {
                return false;
            }
            
            foreach(K key in dict1.Keys)
            {
                if(!dict2.ContainsKey(key) || !Object.Equals(dict1[key], dict2[key]))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool AreListsEqual<T>(IList<T> col1, IList<T> col2)
        {
            if (col1 == null || col2 == null)
            {
                return (col1 == null && col2 == null);
            }

            if (col1.Count != col2.Count)
            {
                return false;
            }

            // Order is ignored and only membership is checked, so [a, a, b] and [a, b, b] compare
            // equal. Each Contains call is a linear scan.
            foreach (T element in col1)
            {
                if (!col2.Contains(element))
                {
                    return false;
                }
            }

            return true;
        }
        
        public static string[] ArrayToLower(string[] original)
        {
            if(original == null)
            {
                return null;
            }

            string[] working = new String[original.Length];
            for(int i = 0; i<original.Length; i++)
            {
                // A null element throws here.
                working[i] = original[i].ToLowerInvariant();
            }

            return working;
        }

        public static T GetNextElement<T>(IEnumerator<T> enumerator)
        {
            bool isAvailable = enumerator.MoveNext();
            if(!isAvailable)
            {
                // Throws instead of returning default(T), so running out of elements is never
                // mistaken for a real null or zero value.
                throw new Exception("Next element not available");
            }
            
            return enumerator.Current;
        }
        
        public static string GetZeroPaddedNumber(long integer, int width)
        {
            // maxValue starts at 10^(width-1), and one "0" is added for each power of ten that
            // integer is below. For example, (42, 5) gives "00042". A number wider than width is
            // not cut. Negative numbers get zeros placed before the minus sign.
            double maxValue = Math.Pow(10, (width - 1));
            
            var sb = new StringBuilder();
            while((integer < maxValue) && (maxValue > 1))
            {
                sb.Append("0");
                maxValue /= 10;
            }

            sb.Append(integer.ToString());
            return sb.ToString();
        }
        
        public static string GetCryptoRandomString(int bytes)
        {
            // The generator is created lazily and shared across calls. This null check is not
            // synchronized.
            if (CommonFunctions.cryptoRand == null)
            {
                CommonFunctions.cryptoRand = new RNGCryptoServiceProvider();
            }

            byte[] b = new byte[bytes];
            cryptoRand.GetBytes(b);
            string value;

            // if there are only 1 or 2 bytes (few enough to be unlikely to have 
            // all the bits fill up) then just get the integer shifted value of them
            if( bytes <= 2 )
            {
                int sum = 0;
                foreach(byte myByte in b)
                {
                    // The shift is skipped while the sum is still zero, so a leading zero byte
                    // does not scale the next byte. For example, bytes {0, 5} give 5, not 5 and
                    // not 1280.
                    if( sum > 0)
                    {
                        sum = sum << 8;
                    }
                                    
                    sum = sum | ( myByte & 0xFF); 
                }

                value = sum.ToString();
            }
            else
            {
                // convert the bytes to a string and strip out characters that don't fit our requirements
                value = HttpUtil.Base64Encode(b);
                // Base64 is made URL and file-name safe: '+' becomes '-', '/' becomes '_', and
                // padding is removed. Sixteen bytes give 22 characters.
                value = value.Replace('+', '-').Replace('/', '_').Replace("=", "");
            }
            return value;
        }
        
        public static List<List<T>> Divide<T>(List<T> list, int size)
        {
            List<List<T>> divided = new List<List<T>>();
            List<T> temp = null;
            for(int i=0; i<list.Count; i++)
            {
                // A new chunk starts every size items, so only the last chunk can be shorter.
                // Seven items with size 3 give chunks of 3, 3 and 1. A size of zero throws.
                if( i % size == 0)
                {
                    temp = new List<T>();
                    divided.Add(temp);
                }
                
                temp.Add(list[i]);
            }
            
            return divided;
        }
        
        public static IDictionary<TKey, TVal> MergeEntries<TKey, TVal>(IDictionary<TKey, TVal> map1,
                                                                     IDictionary<TKey, TVal> map2)
        {
            
            IDictionary<TKey, TVal> result = new Dictionary<TKey, TVal>();
            
            foreach(TKey key in map1.Keys)
            {
                result[key] = map1[key];
            }
            
            // map2 is copied second, so its value wins for any key that both maps share.
            foreach(TKey key in map2.Keys)
            {
                result[key] = map2[key];
            }
            
            return result;
        }

        public static IList<T> AddRange<T>(IList<T> lst, ICollection<T> col)
        {
            // A null list or collection is a no-op. The same list instance is returned after being
            // changed in place, not a copy.
            if (lst != null && col != null)
            {
                foreach (T el in col)
                {
                    lst.Add(el);
                }
            }
            return lst;
        }
        
        public static byte[] HexStringToPaddedBytes(string input, int minLength)
        {
            byte[] bytes = EncryptUtils.ConvertHexStringToData(input);

            // ensure proper length
            if (bytes.Length >= minLength)
            {
                return bytes;
            }
            else
            {
                byte[] paddedBytes = new byte[minLength];
                for (int i = 0; i < bytes.Length; i++)
                {
                    paddedBytes[i] = bytes[i];
                }
                for (int j = bytes.Length; j < minLength; j++)
                {
                    paddedBytes[j] = 0;
                }
                return paddedBytes;
            }
        }

        public static byte[][] StringArrayToBytes(String[] input, int minLength)
        {
            byte[][] result = CollectionUtils.CreateBytesArray(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                result[i] = CommonFunctions.HexStringToPaddedBytes(input[i], minLength);
            }
            return result;
        }

        public static byte[][] StringArrayToBytes(String[] input)
        {
            // A minLength of 0 means no padding is ever applied.
            return CommonFunctions.StringArrayToBytes(input, 0);
        }

        public static bool ByteArraysEqual(byte[] array1, byte[] array2)
        {
            // Either array being null throws. The loop returns at the first mismatch.
            if (array1.Length != array2.Length)
            {
                return false;
            }

            for (int i = 0; i < array1.Length; i++)
            {
                if (array1[i] != array2[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static string NormalizeWebPath(string url, ExternalConfiguration externalConfiguration)
        {
            ITenantSettings settings = externalConfiguration.Settings;
            string[] formerWebPaths = settings.WebPathToContentRootHistory;
            // A history list without a current path is a configuration error. With neither set,
            // the url is left as it is.
            if (!settings.IsSettingProvided("WebPathToContentRoot"))
            {
                if (formerWebPaths.Length > 0)
                {
                    throw new InvalidOperationException("WebPathToContentRootHistory given without WebPathToContentRoot");
                }
                else
                {
                    return url;
                }
            }
            return NormalizeWebPath(url, settings.WebPathToContentRoot, formerWebPaths);
        }

        public static string NormalizeWebPath(string url, string currentBaseWebPath, string[] formerBaseWebPaths)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            else if (formerBaseWebPaths == null || formerBaseWebPaths.Length == 0)
            {
                return url;
            }

            string[] allPaths = new string[formerBaseWebPaths.Length + 1];
            Array.Copy(formerBaseWebPaths, allPaths, formerBaseWebPaths.Length);
            allPaths[formerBaseWebPaths.Length] = currentBaseWebPath;
            // Sorting and then reversing makes longer paths that share a prefix come first, so the
            // most specific base matches before any shorter prefix of it.
            CollectionUtils.Sort<string>(allPaths);
            //We need to check path in reverse sorted order in case a path prefixes another path... so
            //   "/root/virtual/path" would be found before "/root/virtual"
            CollectionUtils.Reverse<string>(allPaths);

            foreach (string path in allPaths)
            {
                if (IsSubdirectory(path, url))
                {
                    // The matched prefix is swapped for the current base and the rest is kept. For
                    // example, former "/old", current "/new" and url "/old/c/x.htm" give
                    // "/new/c/x.htm".
                    return currentBaseWebPath + url.Substring(path.Length);
                }
            }

            return url;
        }

        public static bool IsCultureRTL(string cultureCode)
        {
            string rtlCodes = Configuration.ConfigurationManager.GetSystemSettings().RTLCultureCodes.ToLowerInvariant();
            // The setting is a comma-separated list. Each entry is trimmed before comparing, and
            // comparison ignores case.
            string[] cultures = rtlCodes.Split(',');
            cultureCode = cultureCode.ToLowerInvariant();
            // This ensures users who use "_" instead of "-" as the Culture Code 
            // separator will still recieve alignment-attributes set properly
            cultureCode = cultureCode.Replace("_", "-");
            foreach (string culture in cultures)
            {
                if (culture.Trim().Equals(cultureCode))
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetHtmlStartTag()
        {
            string cultureCode = CultureHelper.GetCurrentThreadCultureCode();
            if (string.IsNullOrEmpty(cultureCode) || cultureCode == "default")
            {
                cultureCode = "en-US";
            }
            string html = "<html lang=\"" + cultureCode + "\"";
            // This check uses the raw thread culture, not the "en-US" fallback used for the lang
            // attribute.
            if (CommonFunctions.IsCultureRTL(CultureHelper.GetCurrentThreadCultureCode()))
            {
                html += " dir=\"rtl\"";
            }
            html += ">";
            return html;
        }

        private static bool IsSubdirectory(string potentialParent, string potentialChild)
        {
            // The match needs a whole path segment: "/rootx" is not under "/root", while "/root"
            // itself and "/root/..." are.
            return potentialChild.StartsWith(potentialParent)
                   && (potentialChild.Equals(potentialParent) || potentialChild.Substring(potentialParent.Length, 1).Equals("/"));
        }


        /// <summary>
        /// Matches q-values from 0 to 1 with at most three decimals. Anything else leaves the
        /// default weight of 1.0.
        /// </summary>
        private static readonly Regex qvalExp = new Regex(@"\s*q\s*=\s*(0(?:\.\d{0,3})?|1(?:\.0{0,3})?)");
        
        public static string[] GetOrderedLanguagePreferences(string[] languagePreferences)
        {
            if (languagePreferences.Length == 0)
	        {
		        return new string[0];
	        }
	        
	        //This should group all languages by their q-value so that they sort correctly
            //Keep in mind this is sorting it backwards because it has to negate the q-value (-1.0 * q-value = q-value*-1)
	        var groupedByWeight = new Dictionary<double, List<string>>();
	        var qVals = new List<double>();
	        int counter = 0;
	        foreach (string preference in languagePreferences)
	        {
		        double theQVal = 1.0;
		        string[] langObj = preference.Split(';');
		        // Only "lang;q=…" with exactly one ';' is weighted. Entries with more parameters
		        // keep weight 1.0.
		        if (langObj.Length == 2)
		        {
			        Match qMatch = qvalExp.Match(langObj[1]);
                    // InvariantCulture is needed since the q-value format does not depend on the culture.
			        if (qMatch.Success) theQVal = Double.Parse(qMatch.Groups[1].Value, CultureInfo.InvariantCulture);
		        }
		        // A q-value of 0 means the language is not acceptable
		        if (theQVal != 0.0)
		        {
			        // Once negated, an ascending sort puts the highest q first. Within one
			        // q-value, the input order is kept.
			        theQVal = theQVal * -1; // Negate so that the order of the keys of the dictionary are sorted back-to-front
	                if (!groupedByWeight.ContainsKey(theQVal))
			        {
				        groupedByWeight.Add(theQVal, new List<string>());
				        qVals.Add(theQVal);
			        }
			        groupedByWeight[theQVal].Add(langObj[0].Trim());
	                counter++;
		        }
	        }
	        // counter excludes q=0 entries, so the array is sized exactly to the accepted
	        // languages.
	        var retLangs = new string[counter];
	        int offset = 0;
            qVals.Sort();
	        foreach (double qVal in qVals)
	        {
		        foreach (string lang in groupedByWeight[qVal])
		        {
			        retLangs[offset++] = lang;
		        }
	        }
	        return retLangs;
        }

        public static string[] GetOrderedLanguagePreferences()
        {
	        // Comma-separated, Accept-Language style, for example "fr;q=0.5,en" gives ["en",
	        // "fr"]. The fallback is "en".
	        string preferenceString = Integration.Implementation.GetConfigurationSetting(Constants.CONFIG_LANGUAGE_PREFERENCES, "en");
	        var parts = preferenceString.Split(',');
	        return GetOrderedLanguagePreferences(parts);
        }

        public static string CamelCaseToUnderscores(string identifier)
        {
            if(identifier == string.Empty)
            {
                return identifier;
            }

            StringBuilder rewritten = new StringBuilder();
            // An initial capital gets no underscore, so "FooBar" becomes "foo_bar". Runs of
            // capitals split per letter: "ABC" becomes "a_b_c".
            bool initialCapital = true; //Ensure no leading underscore on initial capital letter
            
            foreach(char c in identifier)
            {
                if(char.IsUpper(c))
                {
                    if(!initialCapital)
                    {
                        rewritten.Append('_');
                    }
                    rewritten.Append(char.ToLowerInvariant(c));
                }
                else
                {
                    rewritten.Append(c);
                }

                initialCapital = false;
            }

            return rewritten.ToString();
        }

        public static string UnderscoresToCamelCase(string identifier)
        {
            if(identifier == string.Empty)
            {
                return identifier;
            }

            StringBuilder rewritten = new StringBuilder();
            
            // The first letter and each letter after '_' are upper-cased, and the rest
            // lower-cased. "foo_bar" gives "FooBar", and repeated underscores collapse.
            bool uppercaseNext = true;
            foreach(char c in identifier)
            {
                if(c == '_')
                {
                    uppercaseNext = true;
                }
                else
                {
                    rewritten.Append(uppercaseNext ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c));
                    uppercaseNext = false;
                }
            }

            return rewritten.ToString();
        }

        public static ArrayList ToArrayList(IEnumerable collection)
        {
            ArrayList listForSoapRequest = new ArrayList();
            foreach (Object obj in collection)
            {
                listForSoapRequest.Add(obj);
            }

            return listForSoapRequest;
        }

        public static IList<T> ToList<T>(params T[] contents)
        {
            IList<T> list = new List<T>();

            foreach(T item in contents)
            {
                list.Add(item);
            }

            return list;
        }
        
        /// <summary>
        /// Checks path for traversals to directory above target
        /// when unzipping to files: https://snyk.io/research/zip-slip-vulnerability#csharp
        /// </summary>
        /// <param name="path"></param>
        public static void ValidateZipEntryPath(string path)
        {
            // Rejects "../", "..\" and "..:" anywhere in the entry name. Any name holding such a
            // sequence throws, even when it would stay inside the destination.
            var rBadTraversals = new Regex(@".*(\.\.\\|\.\./|\.\.:).*");
            if (rBadTraversals.IsMatch(path))
            {
                throw new InvalidOperationException($@"Extracting Zip entry would have resulted in a file outside the specified destination directory. Offending file: {path}");
            }
        }
        
        public static IList<T> ToList<T>(IEnumerable contents)
        {
            IList<T> list = new List<T>();

            foreach(T item in contents)
            {
                list.Add(item);
            }

            return list;
        }

        //  Converts an IDictionary (old format) to the api.v2 model
        public static List<ItemValuePairSchema> DictionaryToItemValuePairList(IDictionary dictionary)
        {
            var returnVal = new List<ItemValuePairSchema>();

            if (dictionary == null)
            {
                return returnVal;
            }

            foreach (var key in dictionary.Keys)
            {
                var kvp = new ItemValuePairSchema
                    {
                        Item = (string) key,
                        Value = dictionary[key].ToString()
                    };
                returnVal.Add(kvp);
            }

            return returnVal;
        }

        //  Converts an api.v2 model list to an IDictionary (old format)
        public static IDictionary ItemValuePairListToDictionary(IList<ItemValuePairSchema> list)
        {
            IDictionary returnVal = new Hashtable();

            if (list == null)
            {
                return returnVal;
            }

            foreach (var kvp in list)
            {
                // Hashtable.Add throws on a duplicate or null Item, so the list must hold unique,
                // non-null names.
                returnVal.Add(kvp.Item, kvp.Value);
            }

            return returnVal;
        }
    }
}
