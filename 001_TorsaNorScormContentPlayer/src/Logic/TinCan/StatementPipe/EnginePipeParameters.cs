/*
 * Copies a non-generic dictionary of xAPI query-string values into a string map and records which
 * keys callers read, so that AssertAllParametersUsed can reject a request carrying keys that
 * nobody asked for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    public class EnginePipeParameters: ITCAPIParameters
    {
        private Dictionary<string, string> parameters = new Dictionary<string, string>();

        private IList<string> usedParameters = new List<string>();

        public EnginePipeParameters(IDictionary src)
        {
            foreach (object key in src.Keys)
            {
                // Every key and value must be a string or the cast throws; null values are kept.
                parameters.Add((string)key, (string)src[key]);
            }
        }

        /// <summary>
        /// Call after all reads; throws ArgumentException listing every key that GetParamValue
        /// never returned.
        /// </summary>
        public void AssertAllParametersUsed()
        {
            var unusedParamKeys = new List<string>();

            foreach(string key in parameters.Keys)
            {
                if(! usedParameters.Contains(key))
                {
                    unusedParamKeys.Add(key);
                }
            }

            if(unusedParamKeys.Count > 0)
            {
                throw new ArgumentException(String.Format("Unused parameters in xAPI query string: {0}", new ToStringWrapper(unusedParamKeys)));
            }
        }

        public ICollection<string> GetParamKeys()
        {
            return parameters.Keys;
        }

        public string GetParamValue(string paramName)
        {
            if(parameters.ContainsKey(paramName))
            {
                // Only lookups that find the key count as use; reading a key again adds it again,
                // which does not change the Contains check.
                usedParameters.Add(paramName);
                return parameters[paramName];
            }

            return null;
        }
    }
}
