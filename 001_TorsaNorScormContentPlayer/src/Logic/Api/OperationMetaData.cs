/*
 * Holds what is known about one API call: its name, path and HTTP method, the auth types with
 * their scopes, and a parameter map that AddParameter fills. The typed properties read well-known
 * parameters through GetParameter, which gives null for a missing key.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Api {

    public class OperationMetaData {
        public OperationMetaData(string operation, string path, string httpMethod) {
            this.AuthMethods = new Dictionary<AuthType, OperationAuthMetadata>();
            //not case sensitive comparisons on operation parameter names
            this.Parameters = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
            this.Operation = operation;
            this.Path = path;
            this.HttpMethod = httpMethod;
        }

        public void AddParameter(string name, Object value) {
            // Dictionary.Add throws on a duplicate name, and because keys ignore case, "courseId"
            // and "CourseID" count as the same name.
            this.Parameters.Add(name, value);
        }
		public string Operation { get; private set; }
        public string Path { get; private set; }
        public string HttpMethod { get; private set; }
        public ExternalConfiguration ExternalConfig { get { return GetParameter<ExternalConfiguration>("engineTenantName"); } }
        /// <summary>
        /// serializedRegId wins whenever it is non-null, and registrationId is read only as the
        /// fallback.
        /// </summary>
        public string RegistrationId { get { return GetParameter<String>("serializedRegId") ?? GetParameter<String>("registrationId"); } }
        public string CourseId { get { return GetParameter<String>("courseId"); } }

        private T GetParameter<T>(String key) where T : class {
            if (Parameters.ContainsKey(key)) {
                // A stored value of another type throws InvalidCastException here instead of
                // giving null.
                return (T)Parameters[key];
            } else {
                return default(T);
            }
        }

        public IDictionary<String, Object> Parameters { get; private set; }

        /// <summary>
        /// Describes the different authentication methods and scopes for an API method
        /// </summary>
        public Dictionary<AuthType, OperationAuthMetadata> AuthMethods { get; private set; }

    }
}
