using System;
using System.Collections.Generic;
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// What LogRequest writes about one request: the interesting parameters (under the names to log
    /// them by), the context parameters (kept in the logging context for the rest of the request)
    /// and the names of the other, boring, parameters.
    /// </summary>
    public class RequestLoggingPayload
    {
        public RequestLoggingPayload(HttpRequest request)
        {
            Request = request;
            LogIntro = "Request";
            InterestingParameters = new Dictionary<string, string>();
            ContextParameters = new Dictionary<string, string>();
        }

        public HttpRequest Request { get; private set; }

        public string LogIntro { get; set; }

        public IDictionary<string, string> InterestingParameters { get; private set; }

        public IDictionary<string, string> ContextParameters { get; private set; }

        private readonly ISet<string> _usedParameterNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void AddInterestingParameter(string parameterName)
        {
            AddInterestingParameter(parameterName, parameterName);
        }

        /// <summary>
        /// Logs the request parameter parameterName (when present) under logName.
        /// </summary>
        public void AddInterestingParameter(string parameterName, string logName)
        {
            _usedParameterNames.Add(parameterName);
            string value = Request[parameterName];
            if (value != null)
            {
                InterestingParameters[logName] = value;
            }
        }

        public void AddContextParameter(string parameterName, string logName)
        {
            _usedParameterNames.Add(parameterName);
            string value = Request[parameterName];
            if (value != null)
            {
                ContextParameters[logName] = value;
            }
        }

        /// <summary>
        /// The query string and form parameters that aren't logged by value, comma separated.
        /// </summary>
        public string ListBoringParameterNames()
        {
            var names = new List<string>();
            foreach (var collection in new[] { Request.QueryString, Request.Form })
            {
                foreach (string name in collection.AllKeys)
                {
                    if (name != null && !_usedParameterNames.Contains(name) && !names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            return string.Join(",", names.ToArray());
        }
    }
}
