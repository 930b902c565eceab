/*
 * Implements the xAPI service for two resources: statement pipes, which are stored records of a
 * source endpoint (or an engine-local source) and a target endpoint, and xAPI credentials, which
 * are stored as activity providers with a permission set. Pipe requests are validated, their
 * source is normalized by ExtractUrlFromRequest, converted by BuildEngineEndpoint and written
 * through a SQL pipe repository keyed by the configuration's tenant id; reads go back out through
 * BuildJob. Credential writes all funnel into SaveActivityProvider, which relies on
 * BuildActivityProvider to turn the schema into a provider plus optional permissions, and
 * credential reads use BuildXapiCredentialsSchema. No state is kept between calls, since each
 * method opens a fresh repository or TinCan storage from the configuration it is given.
 */
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Modules;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TorsaNor.Engine.api.implementation
{
    public class XapiServiceImplementation : XapiApiService, XapiService
    {
        #region Properties

        /// <summary>
        /// Generates a bare XapiEndpointSchema with all nulls
        /// </summary>
        /// <returns></returns>
        private XapiEndpointSchema EmptyEndpointSchema()
        {
            // A new instance is returned on every call because callers such as
            // ExtractUrlFromRequest go on to set Url on the result.
            return new XapiEndpointSchema
            {
                Url = null,
                UserName = null,
                Password = null
            };
        }

        #endregion

        #region XapiApiService implementation

        #region Statement Pipes

        /// <summary>
        /// This overload never lets the reserved reporting-rewrite item through in a local source.
        /// </summary>
        public StringResultSchema CreateStatementPipe(ExternalConfiguration configuration, XapiStatementPipePostSchema xapiPipe)
        {
            return CreateStatementPipe(configuration, xapiPipe, false);
        }

        /// <summary>
        /// Creates a pipe under a fresh id. Only a null Target is rejected here, so a Target with
        /// all-blank fields is accepted, unlike in CreateOrUpdate.
        /// </summary>
        public StringResultSchema CreateStatementPipe(ExternalConfiguration configuration, XapiStatementPipePostSchema xapiPipe, bool allowReportingRewrite)
        {
            //validate required fields

            if (xapiPipe == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }

            if (xapiPipe.Target == null)
            {
                throw new InvalidArgumentException("The property \"Target\" was not specified.");
            }

            // Source and LocalSource are mutually exclusive. Supplying neither is allowed and ends
            // up as an endpoint with all null fields.
            if (xapiPipe.LocalSource != null && xapiPipe.Source != null)
            {
                throw new InvalidArgumentException("Multiple sources found, exactly one source must be used");
            }

            // partialUpdate is false here, so a missing or blank Source becomes an all-null
            // endpoint instead of staying null, and a LocalSource replaces Source with a Url built
            // from its parameters.
            xapiPipe.Source = ExtractUrlFromRequest(xapiPipe.Source, xapiPipe.LocalSource, false, allowReportingRewrite);

            // The id is a new GUID in lowercase, and it is returned to the caller as the pipe's
            // handle.
            string statementPipeId = Guid.NewGuid().ToString().ToLowerInvariant();

            GetRepository(configuration)
                .Create(
                     configuration.EngineTenant.Id
                    , statementPipeId
                    , BuildEngineEndpoint(xapiPipe.Source)
                    , BuildEngineEndpoint(xapiPipe.Target)
                );

            return new StringResultSchema
            {
                Result = statementPipeId
            };
        }

        /// <summary>
        /// Loads every pipe for the tenant and maps each kept one through BuildJob.
        /// </summary>
        public XapiStatementPipeListSchema GetStatementPipes(ExternalConfiguration configuration)
        {
            var repo = GetRepository(configuration);

            var statementPipes = repo.Load(configuration.EngineTenant.Id);
            var xapiPipesList = new XapiStatementPipeListSchema();
            xapiPipesList.XapiStatementPipes = new List<XapiStatementPipeSchema>();

            foreach (var sp in statementPipes)
            {
                // Pipes whose source is engine reporting are left out of this listing, though
                // GetStatementPipe still returns them by id.
                if (!sp.SourceIsEngineReporting)
                    xapiPipesList.XapiStatementPipes.Add(BuildJob(sp));
            }

            return xapiPipesList;
        }

        public void SetStatementPipe(ExternalConfiguration configuration, string statementPipeId, XapiStatementPipePutSchema xapiPipe)
        {
            // This is always a partial update, so an existing pipe may omit Target; creating a new
            // id through here still requires a Target.
            CreateOrUpdate(configuration, statementPipeId, xapiPipe, true);
        }

        public XapiStatementPipeSchema GetStatementPipe(ExternalConfiguration configuration, string statementPipeId)
        {
            var repo = GetRepository(configuration);
            // A null result means the tenant has no pipe with this id.
            var statementPipe = repo.Load(configuration.EngineTenant.Id, statementPipeId);

            if (statementPipe == null)
            {
                throw new NotFoundException(string.Format("xAPI forwarding job with ID '{0}' not found", statementPipeId));
            }

            return BuildJob(statementPipe);
        }

        public void DeleteStatementPipe(ExternalConfiguration configuration, string statementPipeId)
        {
            //check existance            
            GetStatementPipe(configuration, statementPipeId);

            GetRepository(configuration).Delete(configuration.EngineTenant.Id, statementPipeId);
        }
        #endregion Statement Pipes

        #region xAPI Credentials 

        /// <summary>
        /// Validates the post body, then saves a brand-new provider under a fresh GUID and returns
        /// that id.
        /// </summary>
        public StringResultSchema CreateXapiCredential(ExternalConfiguration configuration, XapiCredentialPostSchema xapiCredential)
        {
            #region Validate Input
            if (xapiCredential == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }
            if (String.IsNullOrEmpty(xapiCredential.Name))
            {
                throw new InvalidArgumentException("The required schema property 'Name' is null or empty.");
            }
            if (xapiCredential.Auth == null)
            {
                throw new InvalidArgumentException("The required schema property 'Auth' was not specified.");
            }
            if (xapiCredential.PermissionsLevel == null)
            {
                throw new InvalidArgumentException("The required schema property 'PermissionLevel' was not specified.");
            }
            // IsEnabled is required on create and is unwrapped to a plain bool before the entity
            // is built.
            bool isEnabled = NullableHelper.GetValue(xapiCredential.IsEnabled, "IsEnabled", NonNullReason.IsRequired);
            #endregion

            // An empty or missing Secret is replaced with a crypto-random string whose length is
            // read from the system settings' GeneratedKeyLength.
            XapiCredentialSchema entity = new XapiCredentialSchema()
            {
                //Schema Object
                Id = Guid.NewGuid().ToString(),
                Auth = xapiCredential.Auth,
                Info = xapiCredential.Info,
                IsEnabled = isEnabled,
                Name = xapiCredential.Name,
                PermissionsLevel = xapiCredential.PermissionsLevel,
                Secret = string.IsNullOrEmpty(xapiCredential.Secret) ? CommonFunctions.GetCryptoRandomString(((GeneratedConfigurationSettings.ISystemSettings)configuration.Settings).GeneratedKeyLength) : xapiCredential.Secret
            };
            // Because the id was just generated, SaveActivityProvider finds no existing provider
            // and runs its create-time checks.
            SaveActivityProvider(configuration, entity, true);

            return new StringResultSchema
            {
                Result = entity.Id
            };
        }

        public XapiCredentialsListSchema GetXapiCredentials(ExternalConfiguration configuration, string more)
        {
            ITCAPIStorage storage = GetTCAPIStorage(configuration);
            ActivityProvider[] allActivityProviders = storage.GetAllActivityProviders();
            XapiCredentialsListSchema entity = new XapiCredentialsListSchema();

            List<XapiCredentialSchema> xapiCredentialsSchemaList = new List<XapiCredentialSchema>();
            // Permissions are fetched with one storage call per provider, each asking for a single
            // id.
            foreach (ActivityProvider aProvider in allActivityProviders)
            {
                //  Permissions
                IDictionary<string, TinCanPermissions> allPermissions = storage.GetActivityProviderPermissions(new string[] { aProvider.Id });
                // The lookup was made for exactly this id, so the result is indexed by the same
                // id.
                TinCanPermissions apPermissions = allPermissions[aProvider.Id];

                xapiCredentialsSchemaList.Add(BuildXapiCredentialsSchema(aProvider, apPermissions));
            }

            entity.XapiCredentials = xapiCredentialsSchemaList;
            return entity;
        }

        public XapiCredentialSchema GetXapiCredential(ExternalConfiguration configuration, string xapiCredentialsId)
        {
            ITCAPIStorage storage = GetTCAPIStorage(configuration);

            ActivityProvider aProvider = null;
            // A null provider means no credential exists with this id.
            aProvider = storage.GetActivityProvider(xapiCredentialsId);

            if (aProvider == null)
            {
                throw new NotFoundException(string.Format("xAPI credentials with ID '{0}' not found", xapiCredentialsId));
            }

            // Permissions are read only after the provider is confirmed to exist, and they are
            // mapped together with it.
            IDictionary<string, TinCanPermissions> allPermissions = storage.GetActivityProviderPermissions(new string[] { xapiCredentialsId });
            TinCanPermissions apPermissions = allPermissions[xapiCredentialsId];

            XapiCredentialSchema entity = BuildXapiCredentialsSchema(aProvider, apPermissions);

            return entity;
        }

        public void SetXapiCredential(ExternalConfiguration configuration, string xapiCredentialsId, XapiCredentialPutSchema xapiCredential)
        {
            // The put schema is converted with ToPost, and the created-or-updated flag that comes
            // back is dropped.
            CreateOrUpdateCredential(configuration, xapiCredentialsId, xapiCredential.ToPost());
        }

        /// <summary>
        /// Returns true when no provider existed for the id and one was created, and false when an
        /// existing provider was updated.
        /// </summary>
        public bool CreateOrUpdateCredential(ExternalConfiguration configuration, string xapiCredentialsId, XapiCredentialSchema xapiCredential)
        {
            if (xapiCredential == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }
            // The body id may be omitted, but if it is given it must match the route id with an
            // ordinal, case-sensitive Equals, so a body "ABC" against a route "abc" is rejected.
            if (!String.IsNullOrEmpty(xapiCredential.Id) && !xapiCredential.Id.Equals(xapiCredentialsId))
            {
                throw new InvalidArgumentException(string.Format("xAPI credentials ID supplied in request body '{0}' does not match REST API ID '{1}'", xapiCredential.Id, xapiCredentialsId));
            }
            // The route id always wins, so SaveActivityProvider looks up and saves under it.
            xapiCredential.Id = xapiCredentialsId;
            return SaveActivityProvider(configuration, xapiCredential, false);
        }

        public void DeleteXapiCredential(ExternalConfiguration configuration, string xapiCredentialsId)
        {
            ITCAPIStorage storage = GetTCAPIStorage(configuration);
            // Existence is checked first so that an unknown id gets NotFoundException.
            if (storage.GetActivityProvider(xapiCredentialsId) == null)
            {
                throw new NotFoundException(string.Format("xAPI credentials with ID '{0}' not found", xapiCredentialsId));
            }

            // The provider record is removed first, then its permissions record.
            storage.DeleteActivityProviders(new String[] { xapiCredentialsId });
            storage.DeleteActivityProviderPermissions(new String[] { xapiCredentialsId });
        }

        #endregion xAPI Credentials
        #endregion XapiApiService implementation

        /// <summary>
        /// Loads any existing pipe to choose between create and update, checks Target, normalizes
        /// the source and writes the pipe. The partialUpdate flag reaches the repository only for
        /// an existing pipe; a create is always written as a full record.
        /// </summary>
        public bool CreateOrUpdate(ExternalConfiguration configuration, string XapiPipeId, XapiStatementPipePutSchema entity, bool partialUpdate)
        {

            bool isCreate = false;

            if (entity == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }

            if (entity.LocalSource != null && entity.Source != null)
            {
                throw new InvalidArgumentException("Multiple sources found, exactly one source must be used");
            }

            StatementPipe existingStatementPipe
                = GetRepository(configuration)
                        .Load(configuration.EngineTenant.Id, XapiPipeId);

            if (existingStatementPipe == null)
            {
                isCreate = true;
            }

            // Because && binds tighter than ||, this is true when Target is null or when its Url,
            // UserName and Password are all blank. It tests Target, not Source.
            bool sourceIsEmpty = entity.Target == null
                                    || string.IsNullOrWhiteSpace(entity.Target.Url)
                                    && string.IsNullOrWhiteSpace(entity.Target.UserName)
                                    && string.IsNullOrWhiteSpace(entity.Target.Password);

            if (sourceIsEmpty)
            {
                // A blank Target is tolerated only when updating an existing pipe with
                // partialUpdate true. For example, a partial call without Target on a known id
                // passes, while the same call on an unknown id throws.
                if (isCreate || !partialUpdate)
                {
                    throw new InvalidArgumentException("The property \"Target\" was not specified.");
                }
            }

            // The caller's own partialUpdate flag is passed here, not the create-adjusted one, so
            // under a partial call a blank Source is kept as given instead of being reset.
            entity.Source = ExtractUrlFromRequest(entity.Source, entity.LocalSource, partialUpdate, false);

            // The last argument becomes false on create, so a new pipe is never stored as a
            // partial update.
            return GetRepository(configuration)
                    .CreateOrUpdate(
                         configuration.EngineTenant.Id
                        , XapiPipeId
                        , BuildEngineEndpoint(entity.Source)
                        , BuildEngineEndpoint(entity.Target)
                        , isCreate ? false : partialUpdate
                    );
        }

        /// <summary>
        /// Returns the Source to store. A blank source becomes an all-null endpoint unless
        /// partialUpdate is set, separate credentials with a Url that is not http or https are
        /// rejected, and a LocalSource overrides everything with a Url built from its parameters.
        /// </summary>
        private XapiEndpointSchema ExtractUrlFromRequest(
            XapiEndpointSchema Source,
            XapiSelfSourcedPipeSchema LocalSource,
            bool partialUpdate,
            bool allowReportingRewrite)
        {
            // This branch runs when Source is null, or when all three of its fields are blank and
            // there is no LocalSource. A null Source with a LocalSource also lands here, and the
            // LocalSource block below then replaces the result.
            if (Source == null
                || string.IsNullOrWhiteSpace(Source.Url)
                    && string.IsNullOrWhiteSpace(Source.UserName)
                    && string.IsNullOrWhiteSpace(Source.Password)
                    && LocalSource == null)
            {
                //partial updates are only valid on existing pipes, so overwriting source information is safe
                if (!partialUpdate)
                    Source = EmptyEndpointSchema();
            }
            else if (
                Source != null
                && !string.IsNullOrEmpty(Source.UserName)
                && !string.IsNullOrEmpty(Source.Password)
                && Source.Url != null
                /* credentials in the url will work only when attached to the http/https scheme */
                && !Source.Url.ToLowerInvariant().StartsWith("http://")
                && !Source.Url.ToLowerInvariant().StartsWith("https://")

                /* this test is making sure that if UserName and Password are there we aren't fighting with
                 * credentials embedded in the Url string                 */

                /* no need to test for partialUpdate, because we're not manipulating data,
                 * just failing the whole request if there is an error   */
                )
            {
                throw new ValidationException("Url must be absolute, or use the localSource schema to specify a local source");
            }

            // Any Source value is discarded here. With no Params, or an empty list, the Url stays
            // null.
            if (LocalSource != null)
            {
                Source = EmptyEndpointSchema();

                if (LocalSource.Params != null && LocalSource.Params.Count > 0)
                {
                    // The parameters are checked before reassembly, so a single bad pair fails the
                    // whole request before anything is stored.
                    ValidateProvidedQueryParams(LocalSource.Params, allowReportingRewrite);

                    // The pairs are turned into a dictionary and reassembled into the Url string.
                    // BuildSelfSourcedEndpoint reverses this on read through ExtractParameters.
                    Source.Url = StatementForwardAsyncProcessor.ReassembleParameters(
                        CommonFunctions.ItemValuePairListToDictionary(LocalSource.Params),
                        true
                    );
                }
            }

            return Source;
        }

        /// <summary>
        /// Throws on the first bad pair, checking in this order: a null pair, an empty Item, an
        /// empty Value, delimiter characters in Item, then the reserved name.
        /// </summary>
        private void ValidateProvidedQueryParams(IList<ItemValuePairSchema> list, bool allowReportingRewrite)
        {
            foreach (var kvp in list)
            {
                if (kvp == null)
                {
                    throw new InvalidArgumentException("Key-value pair cannot be null");
                }
                if (string.IsNullOrEmpty(kvp.Item))
                {
                    throw new InvalidArgumentException("Item cannot be null or empty");
                }
                if (string.IsNullOrEmpty(kvp.Value))
                {
                    throw new InvalidArgumentException("Value cannot be null or empty");
                }

                // & and ? delimit a query string, so an item containing them would split
                // differently once reassembled into the Url. Only Item is tested for these
                // characters.
                if (kvp.Item.Contains("&") || kvp.Item.Contains("?"))
                {
                    throw new ValidationException("Items cannot contain the following characters: &, ?");
                }

                // The comparison ignores case, so "CyririoReportingRewrite" is reserved too. Only
                // CreateStatementPipe with allowReportingRewrite set can pass it, because
                // CreateOrUpdate always sends false.
                if (!allowReportingRewrite && kvp.Item.Equals("cyririoReportingRewrite", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ValidationException("cyririoReportingRewrite is reserved for internal Engine use");
                }
            }
        }

        /// <summary>
        /// Maps a stored pipe to its API shape. LastSuccess is dereferenced directly, so a stored
        /// pipe must carry one.
        /// </summary>
        private XapiStatementPipeSchema BuildJob(StatementPipe pair)
        {
            var schema = new XapiStatementPipeSchema();
            schema.Id = pair.PipeId;
            schema.Attempts = pair.PreviousAttempts;

            // The date is wrapped in NullableDateTime and rendered as an ISO 8601 string;
            // VisibleAfter below is treated the same way.
            schema.LastForwardedStatementDate = NullableDateTime.GetISO8601String(new NullableDateTime(pair.LastSuccess.LastForwardedStatementDate));
            schema.MoreUrl = pair.LastSuccess.MoreLink;

            // Exactly one of Source and LocalSource is filled, which mirrors the rule enforced on
            // input.
            if (pair.SourceIsEngine)
            {
                schema.LocalSource = BuildSelfSourcedEndpoint(pair.Source);
                schema.Source = null;
            }
            else
            {
                schema.Source = BuildEndpoint(pair.Source);
                schema.LocalSource = null;
            }

            schema.Target = BuildEndpoint(pair.Destination);
            schema.VisibleAfter = NullableDateTime.GetISO8601String(new NullableDateTime(pair.VisibleAfter));
            return schema;
        }

        /// <summary>
        /// Constructs an Engine Statement Pipeline Endpoint From an API endpoint schema
        /// </summary>
        /// <param name="apiEndPoint"></param>
        /// <returns></returns>
        private StatementPipeEndpoint BuildEngineEndpoint(XapiEndpointSchema apiEndPoint)
        {
            // A null schema passes through as null, so an omitted endpoint reaches the repository
            // as null.
            if (apiEndPoint == null)
            {
                return null;
            }

            // The nested Credentials initializer assigns onto the Credentials object that
            // StatementPipeEndpoint already holds rather than creating one, so that object must
            // exist after construction.
            return new StatementPipeEndpoint()
            {
                Url = apiEndPoint.Url,
                Credentials = 
                {
                    UserName = apiEndPoint.UserName,
                    Password = apiEndPoint.Password
                }
            };
        }

        /// <summary>
        /// Build an API self sourced pipeline out of an engine endpoint
        /// </summary>
        /// <param name="engineEndpoint"></param>
        /// <returns></returns>
        private XapiSelfSourcedPipeSchema BuildSelfSourcedEndpoint(StatementPipeEndpoint engineEndpoint)
        {
            // Returns an empty self-sourced schema with Params unset when the stored Url is blank;
            // otherwise its query parameters become the item-value list.
            XapiSelfSourcedPipeSchema Source = new XapiSelfSourcedPipeSchema();

            if (string.IsNullOrWhiteSpace(engineEndpoint.Url))
            {
                return Source;
            }

            //name-value pairs are passed around as dictionaries internally within the engine
            //but as strings externally.  We parse the Url string passed, and break it down
            //into these two lists.

            Source.Params = CommonFunctions.DictionaryToItemValuePairList(StatementForwardAsyncProcessor.ExtractParameters(engineEndpoint.Url));
            return Source;
        }

        /// <summary>
        /// Build an API self sourced type default implementation out of an engine endpoint
        /// </summary>
        /// <param name="engineEndpoint"></param>
        /// <returns></returns>
        private XapiEndpointSchema BuildEndpoint(StatementPipeEndpoint engineEndpoint)
        {
            // Credentials is dereferenced directly, so every stored endpoint handed here is
            // expected to carry a Credentials object.
            return new XapiEndpointSchema
            {
                Url = engineEndpoint.Url,
                UserName = engineEndpoint.Credentials.UserName,
                Password = engineEndpoint.Credentials.Password
            };
        }

        /// <summary>
        /// A new repository is built on every call, always with 0 as the second argument.
        /// </summary>
        private SqlXApiPipeRepository GetRepository(ExternalConfiguration configuration)
        {
            return new SqlXApiPipeRepository(configuration, 0);
        }

        #region TinCan API Private Methods
        /// <summary>
        /// A new TinCan API implementation is created on each call from the configuration, and only
        /// its storage facilities are used.
        /// </summary>
        private ITCAPIStorage GetTCAPIStorage(ExternalConfiguration config)
        {
            ITCAPI api = TCAPI.CreateImplementation(config);
            return api.GetStorageFacilities();
        }

        /// <summary>
        /// Maps a provider and its permissions into the credential schema. Info is turned back into
        /// a string, and Name takes the text of the best language match.
        /// </summary>
        private XapiCredentialSchema BuildXapiCredentialsSchema(ActivityProvider ap, TinCanPermissions perms)
        {
            XapiCredentialSchema xapiCredentialsSchema = new XapiCredentialSchema()
            {
                Id = ap.Id,
                Secret = ap.Secret,
                Info = ap.Info == null ? null : ap.Info.ToString(),
                Name = ap.Name.GetBestLanguageMatch().Text,
                IsEnabled = ap.Enabled,
                PermissionsLevel = AssertainTinCanPermissionsType(perms)
            };
            XapiCredentialAuthTypeSchema authSchema = new XapiCredentialAuthTypeSchema
            {
            };
            // The auth type is set by name, so the provider's AuthType name must match a value of
            // XapiCredentialAuthType.
            EnumUtilities.SetEnum(authSchema, "XapiCredentialAuthType", ap.AuthType.ToString());
            xapiCredentialsSchema.Auth = authSchema;

            return xapiCredentialsSchema;
        }

        /// <summary>
        /// Checks the presets in this order: read-only, root, then write-only. The first exact
        /// equality wins.
        /// </summary>
        private XapiCredentialPermissionsLevelSchema AssertainTinCanPermissionsType(TinCanPermissions perms)
        {
            XapiCredentialPermissionsLevelSchema schema = new XapiCredentialPermissionsLevelSchema();
            // Falls back to USER when the permissions equal none of the three named
            // presets, so custom sets are reported as roll-up.
            ActivityProviderPermissionsLevel enumVal = ActivityProviderPermissionsLevel.USER;
            if (perms.Equals(TinCanPermissions.GetReadOnlyPermissions()))
            {
                enumVal = ActivityProviderPermissionsLevel.READONLY;
            } 
            else if (perms.Equals(TinCanPermissions.GetRootPermissions()))
            {
                enumVal = ActivityProviderPermissionsLevel.ROOT;
            } 
            else if(perms.Equals(TinCanPermissions.GetWriteOnlyPermissions()))
            {
                enumVal = ActivityProviderPermissionsLevel.WRITEONLY;
            }
            // The level is written into the schema by name, using the ToString of the chosen enum
            // value.
            EnumUtilities.SetEnum(schema, "XapiCredentialPermissionsLevel", enumVal.ToString());

            return schema;
        }

        /// <summary>
        /// Create versus update is decided by whether storage already holds a provider with
        /// entity.Id. Only on create are Secret, Name, Auth, PermissionsLevel and IsEnabled all
        /// required.
        /// </summary>
        private bool SaveActivityProvider(ExternalConfiguration configuration, XapiCredentialSchema entity, bool isPost)
        {
            bool create = false;
            ITCAPIStorage tcStorage = GetTCAPIStorage(configuration);
            if (tcStorage.GetActivityProvider(entity.Id) == null)
            {
                create = true;
                if (String.IsNullOrEmpty(entity.Secret))
                {
                    throw new InvalidArgumentException("The schema property 'Secret' is required when creating a new credential.");
                }
                if (String.IsNullOrEmpty(entity.Name))
                {
                    throw new InvalidArgumentException("The schema property 'Name' is required when creating a new credential.");
                }
                if (entity.Auth == null)
                {
                    throw new InvalidArgumentException("The schema property 'Auth' is required when creating a new credential.");
                }
                if (entity.PermissionsLevel == null)
                {
                    throw new InvalidArgumentException("The schema property 'PermissionLevel' is required when creating a new credential.");
                }
                if (!entity.IsEnabled.HasValue)
                {
                    throw new InvalidArgumentException("The schema property 'IsEnabled' is required when creating a new credential.");
                }
            }

            // BuildActivityProvider copies only the fields that are present onto a new provider,
            // and that object is what gets saved, on update as well as on create.
            ActivityProviderData apData = BuildActivityProvider(entity);
            ActivityProvider ap = apData.Provider;

            tcStorage.SaveActivityProviders(new[] { ap });

            // Permissions are written only when a level was supplied, so an update without
            // PermissionsLevel makes no permissions write.
            if (apData.Permissions != null)
            {
                IDictionary<string, TinCanPermissions> newPerms = new Dictionary<string, TinCanPermissions>();
                newPerms.Add(ap.Id, apData.Permissions);
                tcStorage.SaveActivityProviderPermissions(newPerms);
            }

            // True means the provider was newly created.
            return create;
        }

        /// <summary>
        /// Copies only the present schema fields onto a new provider. The permissions stay null
        /// unless a PermissionsLevel is given.
        /// </summary>
        private ActivityProviderData BuildActivityProvider(XapiCredentialSchema xApiCreds)
        {

            ActivityProvider ap = new ActivityProvider();

            ap.Id = xApiCreds.Id;

            if (xApiCreds.Info != null)
            {
                try
                {
                    // new Uri(string) accepts only absolute URIs, so a relative or malformed Info
                    // throws, and it is rethrown as InvalidArgumentException with the original
                    // exception as inner.
                    ap.Info = new Uri(xApiCreds.Info);
                }
                catch (Exception e)
                {
                    string msg = String.Format("The XapiCredential schema property \"Info\" can not be converted to URI. It is not in the proper format. Info='{0}'.", xApiCreds.Info);
                    throw new InvalidArgumentException(msg, e);
                }
            }

            if (!string.IsNullOrWhiteSpace(xApiCreds.Name))
            {
                // The name is stored under the language tag "und".
                ap.Name = new LangDictionary("und", xApiCreds.Name);
            }

            if (xApiCreds.IsEnabled != null)
            {
                ap.Enabled = xApiCreds.IsEnabled;
            }
            // A blank or whitespace Secret is not copied onto the provider.
            if (!string.IsNullOrWhiteSpace(xApiCreds.Secret))
            {
                ap.Secret = xApiCreds.Secret;
            }

            TinCanPermissions perms = null;
            if(xApiCreds.PermissionsLevel != null)
            {
                // The level is parsed by name from the schema string. WRITEONLY, READONLY and ROOT
                // map to their presets, and any other level keeps the default permissions.
                ActivityProviderPermissionsLevel permsLevel = (ActivityProviderPermissionsLevel)EnumUtilities.Parse(typeof(ActivityProviderPermissionsLevel), xApiCreds.PermissionsLevel.XapiCredentialPermissionsLevel, false);
                // Levels not handled below, such as USER, get the default permissions.
                perms = TinCanPermissions.GetDefaultPermissions();
                switch(permsLevel)
                {
                    case ActivityProviderPermissionsLevel.WRITEONLY:
                        perms = TinCanPermissions.GetWriteOnlyPermissions();
                    break;
                    case ActivityProviderPermissionsLevel.READONLY:
                        perms = TinCanPermissions.GetReadOnlyPermissions();
                    break;
                    case ActivityProviderPermissionsLevel.ROOT:
                        perms = TinCanPermissions.GetRootPermissions();
                        break;
                    default: break;
                }
            }

            if(xApiCreds.Auth != null)
            {
                // AuthType is set by name from the schema's XapiCredentialAuthType value.
                EnumUtilities.SetEnum(ap, "AuthType", xApiCreds.Auth.XapiCredentialAuthType, false);
            }

            return new ActivityProviderData(ap, perms);
        }
        #endregion TinCan API Private Methods
    }
}
