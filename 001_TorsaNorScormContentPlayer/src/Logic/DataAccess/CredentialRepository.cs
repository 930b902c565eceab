/*
 * Stores and reads credential rows through SimpleQueryHelper. With no configuration it uses the
 * system table; with one it uses the tenant table, scoped to the configuration's tenant. The
 * configuration given at construction decides the table name, the data helper factory and whether
 * a tenant id is written, and each operation builds a new query helper from these. Permissions are
 * kept as JSON text in their own column and deserialized back into PermissionsSchema on read. The
 * static GetCredential looks in the tenant store first and falls back to the system store.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Repository for storing Credential data.
    /// </summary>
    public class CredentialRepository
    {
        /// <summary>
        /// These column names also serve as parameter names in SimpleQueryHelper's insert, update,
        /// where and select lists.
        /// </summary>
        private const string idColumn = "credential_id";
        private const string nameColumn = "credential_name";
        private const string secretColumn = "credential_secret";
        private const string permissionsColumn = "credential_permissions";

        private ExternalConfiguration config;
        private DataHelperFactory dataHelperFactory;

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(CredentialRepository));

        private string CredentialTableName
        {
            get
            {
                // A null config gives "SystemCredentials"; any non-null config gives
                // "TenantCredentials".
                return (config == null ? "System" : "Tenant") + "Credentials";
            }
        }

        /// <summary>
        /// With a config, a miss in the tenant table is retried against the system table. With a
        /// null config, only the system table is searched, once. Returns null when both searches
        /// miss.
        /// </summary>
        public static Credential GetCredential(string id, ExternalConfiguration config)
        {
            var credential = new CredentialRepository(config).GetCredential(id);
            if (credential == null && config != null)
            {
                Logger.Debug("Credential not found in tenant repository, falling back to system repository auth: " + id);
                credential = new CredentialRepository(null).GetCredential(id);
            }
            return credential;
        }

        JsonConverter jsonConverter = JsonConverterHelper.DefaultInstance;

        /// <summary>
        /// Creates a repository given the specified database connection
        /// </summary>
        public CredentialRepository(ExternalConfiguration config, DataHelperFactory dhf)
        {
            this.config = config;
            this.dataHelperFactory = dhf;
        }

        /// <summary>
        /// A null config takes the system data helper factory; otherwise the configuration's own
        /// factory is used.
        /// </summary>
        public CredentialRepository(ExternalConfiguration config) : this(config, 
            (config == null) ? SystemDataAccess.CreateSystemDataHelperFactory() : config.DataHelperFactory )
        {}

        /// <summary>
        /// Store the specified Credential in the database.
        /// 
        /// Note:  The Credential we get as a parameter will already have a hash set (could be empty string).
        /// Engine is responsible for going from plaintext secret to hash; this function simply stores
        /// the result of that conversion.
        /// </summary>
        /// <param name="credential"></param>
        public void StoreCredential(Credential credential)
        {
            IList<SPParam> insertList = new List<SPParam>();
            insertList.Add(new EngineSPParam(idColumn, credential.Id));

            // This check runs after the id parameter is built but before anything is written, so a
            // null or empty hash stores nothing and throws.
            if (string.IsNullOrEmpty(credential.HashedSecret)) {
                throw new InvalidArgumentException("Credential property 'HashedSecret' can not be null or empty.");
            }

            // Only tenant-scoped repositories add the tenant id column to the row.
            if (config != null)
            {
                insertList.Add(new EngineSPParam("@engine_tenant_id", config.EngineTenant.Id));
            }
            insertList.Add(new EngineSPParam(secretColumn, credential.HashedSecret));
            insertList.Add(new EngineSPParam(nameColumn, credential.Name));
            insertList.Add(new EngineSPParam(permissionsColumn, jsonConverter.SerializeToJSON(credential.Permissions)));
            this.GetSimpleQueryHelper().Insert(insertList);
        }

        /// <summary>
        /// Updates the Credential with the specified properties
        /// </summary>
        public void UpdateCredential(Credential credential)
        {
            IList<SPParam> whereList = new List<SPParam>();
            whereList.Add(new EngineSPParam(idColumn, credential.Id));

            IList<SPParam> setList = new List<SPParam>();
            // Only properties that are not null are written, so a null Name leaves the stored name
            // unchanged. An empty HashedSecret is not null and is written here, whereas
            // StoreCredential rejects it.
            if (config != null)
            {
                setList.Add(new EngineSPParam("@engine_tenant_id", config.EngineTenant.Id));
            }
            if (credential.HashedSecret != null)
            {
                setList.Add(new EngineSPParam(secretColumn, credential.HashedSecret));
            }
            if (credential.Name != null)
            {
                setList.Add(new EngineSPParam(nameColumn, credential.Name));
            }
            if (credential.Permissions != null)
            {
                setList.Add(new EngineSPParam(permissionsColumn, jsonConverter.SerializeToJSON(credential.Permissions)));
            }
            this.GetSimpleQueryHelper().Update(whereList, setList);
        }

        /// <summary>
        /// Deletes the Credential with the given id
        /// </summary>
        public void DeleteCredential(string id)
        {
            // Zero deleted rows means no credential with this id was reachable through the helper,
            // and this is reported as NotFoundException.
            int rowsAffected = this.GetSimpleQueryHelper().Delete(new EngineSPParam(idColumn, id));
            if (rowsAffected == 0)
            {
                throw new NotFoundException("Specified credential not found");
            }
        }

        /// <summary>
        /// Gets the Credential with the given id.  Returns null if no Credential exists with the given id.
        /// </summary>
        public Credential GetCredential(string id)
        {
            // The id is matched but not selected, so it is passed on to GetCredentialFromRow
            // rather than read from the row.
            DbRow[] rows = GetSimpleQueryHelper().Query(
                new EngineSPParam(idColumn, id),
                new string[] {secretColumn, nameColumn, permissionsColumn});
            if (rows.Length == 0)
            {
                return null;
            }
            else if (rows.Length > 1)
            {
                throw new InvalidOperationException("Unexpected number of credential rows for id: " + id);
            }

            return GetCredentialFromRow(id, rows[0]);
        }

        /// <summary>
        /// Gets all the credentials in the repository
        /// </summary>
        public IList<Credential> GetCredentials()
        {
            // An empty where list selects every row the helper can reach, so the id column is
            // selected and read from each row.
            DbRow[] rows = GetSimpleQueryHelper().Query(
                new List<SPParam>(),
                new string[] {idColumn, secretColumn, nameColumn, permissionsColumn});
            List<Credential> credentials = new List<Credential>(rows.Length);
            
            foreach (DbRow row in rows)
            {
                credentials.Add(GetCredentialFromRow(row.GetString(idColumn), row));
            }

            return credentials;
        }

        private Credential GetCredentialFromRow(string id, DbRow row)
        {
            Credential credential = new Credential();
            credential.Id = id;
            credential.HashedSecret = row.GetString(secretColumn);
            credential.Name = row.GetString(nameColumn);
            // The permissions column may be null. A null or empty value leaves Permissions as a
            // new Credential has it.
            var serializedPermissions = row.GetNullableString(permissionsColumn);
            if (!String.IsNullOrEmpty(serializedPermissions))
            {
                credential.Permissions =
                    (Engine.api.v2.Models.PermissionsSchema) jsonConverter.DeserializeJSON(serializedPermissions,
                        typeof (Engine.api.v2.Models.PermissionsSchema));
            }

            return credential;
        }

        private SimpleQueryHelper GetSimpleQueryHelper()
        {
            // A config whose tenant does not exist also gets the system helper, but still with the
            // "TenantCredentials" name from CredentialTableName.
            if (this.config == null || !this.config.EngineTenantExists)
            {
                return SimpleQueryHelper.GetSystemQueryHelper(dataHelperFactory, CredentialTableName);
            }
            else
            {
                return SimpleQueryHelper.GetTenantQueryHelper(dataHelperFactory, CredentialTableName, this.config.EngineTenant.Id);
            }
        }
    }
}
