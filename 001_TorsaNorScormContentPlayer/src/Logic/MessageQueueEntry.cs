/*
 * Base for queue entries that carry their configuration as a persisted string and serialize
 * themselves to JSON. The configuration object is rebuilt from that string on every read. Its
 * metadata exposes the invariant tenant name, which ToString also uses.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic {
    public abstract class MessageQueueEntry : IMessageQueueEntry {
        public const string ExternalRegistrationIdAttribute = "ExtRegId";
        public const string ExternalPackageIdAttribute = "ExtPkgId";
        public const string TenantNameAttribute = "TenantName";
        public const string ImportJobIdAttribute = "ImportJob";

        public string SerializedExternalConfig { get; set; }
        private string _id = null;

        /// <summary>
        /// The id can be set once: a further set throws once it holds a non-empty value, while a
        /// null or empty id can still be replaced.
        /// </summary>
        public string EntryId
        {
            get { return _id; }
            set {
                if (!String.IsNullOrEmpty(_id)) {
                    throw new InvalidOperationException("MessageQueueEntry.Id already has a value.");
                }
                _id = value;
            }
        }

        [JsonIgnore] public ExternalConfiguration ExternalConfig
        {
            // Each read creates and parses a fresh object, so changes made to the returned
            // configuration are not kept unless it is assigned back.
            get {
                var cfg = Integration.Implementation.GetExternalConfigurationObject();
                cfg.ParseFromString(SerializedExternalConfig, false, false);
                return cfg;
            }
            set { SerializedExternalConfig = value.PersistToString(false); }
        }

        [JsonIgnore]
        public string Contents
        {
            get
            {
                Json.JsonConverter json = JsonConverterHelper.DefaultInstance;
                return json.SerializeToJSON(this);
            }
        }
        
        /// <summary>
        /// Derived entries can override this to add keys named by the attribute constants above.
        /// </summary>
        [JsonIgnore] public virtual IDictionary<string, string> MetaData
        {
            get {
                IDictionary<string, string> result = new Dictionary<string, string>();
                result.Add(TenantNameAttribute, ExternalConfig.InvariantEngineTenantName);
                return result;
            }
        }

        public override string ToString() {
            return new ToStringWrapper(MetaData).ToString();
        }
    }
}
