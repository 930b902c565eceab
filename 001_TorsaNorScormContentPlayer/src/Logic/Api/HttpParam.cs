using System;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Api
{
    /// <summary>
    /// The HttpParam object has some static methods used for manipulating
    /// HTTP Request parameters, primarily by facilitating conversion of
    /// enum-viewed HTTP parameters into string format
    /// </summary>
    public class HttpParam
    {
        /// <summary>
        /// Singleton parameters object used as a quick way to get the values
        /// for lookups
        /// </summary>
        private static HttpParam paramObj;
        /// <summary>
        /// Maps the camel-case form of each enum name back to its member.
        /// </summary>
        private IDictionary<string, HttpParameters> paramMap = new Dictionary<string, HttpParameters>();

        private HttpParam()
        {
            foreach (HttpParameters param in System.Enum.GetValues(typeof(HttpParameters)))
            {
                paramMap[GetValue(param)] = param;
            }
        }
        
        /// <summary>
        /// Do we expect a parameter with this key to be provided when we send a user into a SCORM course?
        /// </summary>
        /// <param name="parameterKey"></param>
        public static bool IsExpectedLaunchParameter(string parameterKey)
        {
            // Lazy initialization without a lock; a race may build the map twice, and both builds
            // hold the same entries.
            if (paramObj == null)
            {
                paramObj = new HttpParam();
            }
            // Lookup is case-sensitive, so keys must match the camel-case form exactly.
            return paramObj.paramMap.ContainsKey(parameterKey);
        }

        /// <summary>
        /// Pulls the full (string) value out of the Enum, using some trickery
        /// </summary>
        /// <param name="param">HttpParameters URL parameter</param>
        /// <returns>String version of the enum</returns>
        public static string GetValue(HttpParameters param)
        {
            // Converts enum names to camel case, for example "LEARNER_ID" to "learnerId"; the
            // first part stays lowercase.
            string[] parts = param.ToString().ToLower().Split('_');
            for (int i = 1; i < parts.Length; i++) {
                parts[i] = FirstLetterToUpper(parts[i]);
            }
            return String.Join("", parts);
        }
        
        

        /// <summary>
        /// Handy String Capitalization Utility Function
        /// </summary>
        /// <param name="str">String to convert first letter of</param>
        /// <returns>String with an upper-case first letter</returns>
        private static string FirstLetterToUpper(string str)
        {
            if (str == null)
                return null;

            // Single-character parts go through ToUpper on the whole string; empty parts from
            // doubled underscores stay empty.
            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }
    }
}
