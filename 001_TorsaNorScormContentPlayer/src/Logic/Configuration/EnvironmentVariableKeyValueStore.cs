using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    /// <summary>
    /// IKeyValueStore wrapper that replaces keys like ${env:foo} with the value of the environment variable 'foo'.
    /// 
    /// Useful in deployment scenarios in which a sensitive value needs to come from a variable environment setting,
    /// and would be hard to make consistent over a TFS, config file and database configuration.
    /// </summary>
    public class EnvironmentVariableKeyValueStore : IKeyValueStore {
        // variables of the form ${env:foo} are replaced with the value of the environment vriable foo
        private static Regex environmentVariableExpression = new Regex(@"\$\{env:([^}]*)\}");

        private IKeyValueStore innerStore;

        /// <summary>
        /// New up this wrapper.
        /// </summary>
        /// <param name="store">Non-null IKeyValueStore to wrap</param>
        public EnvironmentVariableKeyValueStore(IKeyValueStore store) {
            innerStore = store;
        }

        public SettingValueInfo this[string key] {
            get {
                SettingValueInfo rawVal = innerStore[key];
                return ApplyReplacement(rawVal);
            }
        }

        private SettingValueInfo ApplyReplacement(SettingValueInfo valInfo) {
            if (valInfo != null) {
                string replacedVal = valInfo.Value;
                string rawValue = valInfo.RawValue;
                //do a replacement for each occurence of an env variable match    
                MatchCollection matches = environmentVariableExpression.Matches(replacedVal);
                // Each distinct ${env:name} is replaced everywhere it appears; replacements are
                // not scanned again.
                foreach (Match m in matches) {
                    //replace each match with the corresponding environment variable
                    replacedVal = replacedVal.Replace(m.Value, GetEnvironmentVariableForSetting(m.Groups[1].Value));
                }

                // Only Value is expanded; RawValue keeps the unexpanded ${env:...} text.
                return new SettingValueInfo(replacedVal, valInfo.ValueSource, rawValue);
            } else {
                return null;
            }
        }

        public IList<SettingValueInfo> GetAll(string key) {
            List<SettingValueInfo> newValues = new List<SettingValueInfo>();
            foreach (SettingValueInfo val in this.innerStore.GetAll(key)) {
                newValues.Add(ApplyReplacement(val));
            }
            return newValues;
        }

        private String GetEnvironmentVariableForSetting(string varName) {
            string envValue = Environment.GetEnvironmentVariable(varName);
            if (envValue == null) {
                // A missing variable fails the whole setting read instead of leaving the
                // placeholder text.
                throw new ArgumentException("Environment variable " + varName + " could not be found.", varName);
            }

            return envValue;
        }

        public bool MayHaveEntries { 
            get {
                return innerStore.MayHaveEntries;
            }
        }
    }
}
