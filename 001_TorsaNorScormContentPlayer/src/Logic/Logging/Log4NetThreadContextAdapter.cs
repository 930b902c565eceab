/*
 * Exposes log4net's per-thread context properties as a string-keyed indexer through one shared
 * Instance, since the constructor is private. Reading converts the stored object with ToString and
 * returns null when the key is absent. Both reading and writing reject a null key with
 * ArgumentNullException, and Clear empties all properties for the calling thread.
 */
using System;
using log4net;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using log4net.Config;

namespace TorsaNor.ScormContentPlayer.Logic.Logging
{
    internal class Log4NetThreadContextAdapter : ILoggingThreadContext
    {

        public string this[string name] {
            get { return GetProperty(name); }
            set { SetProperty(name, value); }
        }

        public void Clear() {
            log4net.ThreadContext.Properties.Clear();
        }

        public static readonly Log4NetThreadContextAdapter Instance = new Log4NetThreadContextAdapter();

        private Log4NetThreadContextAdapter() {
           
        }

        private string GetProperty(string name) {
            if(name == null){
                throw new System.ArgumentNullException("MDC key names cannot be null.");
            }
            var retVal = log4net.ThreadContext.Properties[name];
            return retVal == null ? null : retVal.ToString();
            
        }

        private void SetProperty(string name, string value) {
            if(name == null){
                throw new System.ArgumentNullException("MDC key names cannot be null.");
            }
             log4net.ThreadContext.Properties[name] = value;
        }
    }
}
