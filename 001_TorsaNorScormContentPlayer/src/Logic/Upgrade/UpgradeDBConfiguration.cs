/*
 * Carries the database settings for an upgrade: persistence engine, schema prefix, and the system
 * and tenant connection strings. The four-argument constructor rejects null or empty connection
 * strings and engine. The three-argument constructor passes one connection string for both system
 * and tenant, for a single-database setup.
 */
using System;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class UpgradeDBConfiguration
    {
        private string _schemaPrefix = "";

        public string TenantConnectionString;
        public string SystemConnectionString;

        #region Constructors

        /// <summary>
        /// The private constructor sets empty-string defaults, and the public constructors chain
        /// through it before they validate and assign.
        /// </summary>
        private UpgradeDBConfiguration()
        {
            PersistenceEngine = "";
            TenantConnectionString = "";
            SystemConnectionString = "";
        }

        public UpgradeDBConfiguration(string tenantConnectionString, string systemConnectionString,
                                      string persistenceEngine, string schemaPrefix) : this()
        {
            if (string.IsNullOrEmpty(tenantConnectionString))
            {
                throw new ArgumentException("tenantConnectionString must be non-null, non-empty",
                                            "tenantConnectionString");
            }

            if (string.IsNullOrEmpty(systemConnectionString))
            {
                throw new ArgumentException("systemConnectionString must be non-null, non-empty",
                                            "systemConnectionString");
            }

            if (string.IsNullOrEmpty(persistenceEngine))
            {
                throw new ArgumentException("persistenceEngine must be non-null, non-empty", "persistenceEngine");
            }

            TenantConnectionString = tenantConnectionString;
            SystemConnectionString = systemConnectionString;
            PersistenceEngine = persistenceEngine;
            // The schema prefix is not validated; null or empty is allowed and normalized by the
            // setter.
            SchemaPrefix = schemaPrefix;
        }

        public UpgradeDBConfiguration(string connectionString, string persistenceEngine, string schemaPrefix)
            : this(connectionString, connectionString, persistenceEngine, schemaPrefix)
        {
        }

        #endregion

        public string PersistenceEngine { get; private set; }

        /// <summary>
        /// The database schema prefix that should be attached to all database objects
        /// </summary>
        public string SchemaPrefix
        {
            get { return _schemaPrefix; }
            set
            {
                // Normalizes the prefix to end in exactly one dot: "dbo" and "dbo.." both become
                // "dbo.", while null and "" become "" so no prefix is added.
                value = value ?? "";
                if (value != string.Empty)
                {
                    value = value.TrimEnd(new char[] { '.' }) + ".";
                }
                _schemaPrefix = value;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("PersistenceEngine : " + PersistenceEngine);
            sb.Append(", SchemaPrefix : " + SchemaPrefix);
            sb.Append(", SystemConnectionString : " + SystemConnectionString);
            // The tenant connection string is labeled plain ConnectionString in this output.
            sb.Append(", ConnectionString : " + TenantConnectionString);

            return sb.ToString();
        }
    }
}
