/*
 * Stores TinCan activities and the data about their providers. Activities are kept as JSON strings
 * in an object store, under keys built by ObjectKeyMapper. One converter, configured in the
 * constructor, writes and reads that JSON. Provider rows, provider-to-activity mapping rows and
 * permission rows go to database tables through SimpleDataHelper. Writes flow from StoreActivities
 * or AddActivity into SaveActivityMap, which merges each activity with the stored copy, asks the
 * integration layer to allow the write, stores everything in one call, then upserts the providers
 * found on the activity definitions. UpsertRows decides insert or update for each row by looking
 * it up on its index columns first.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json.TypeConverters;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public class ActivityStorage : TinCanComponent
    {
        
        /// <summary>
        /// Label passed to ObjectStore.setMulti with every batch of activity writes.
        /// </summary>
        private const string UpdateBy = "ActivityStorage";

        /// <summary>
        /// Used only to log a stored activity whose id does not match the requested id, and to log
        /// permission rows that fail to parse.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ActivityStorage));

        /// <summary>
        /// Every activity is serialized and deserialized with this one converter, so stored JSON is
        /// always read back with the settings it was written with; provider names use the static
        /// JsonConverter methods instead.
        /// </summary>
        private JsonConverter internalDefinitionJsonConverter;


        public ActivityStorage(TinCanFacilities tcFacilities) : base(tcFacilities)
        {
            JsonConverterConfiguration jsonConfig = new JsonConverterConfiguration();
            
            // Strict parsing is on and case sensitivity is off for this converter; both settings
            // apply to every activity read and write in this class.
            jsonConfig.Options.Strict = true;
            jsonConfig.Options.CaseSensitiveOnJava = false;

            jsonConfig.ExclusionPrefixes = new List<string>();
            // Registers "__" as an exclusion prefix for this converter; the definition member
            // __Providers read in SaveActivityProviders carries that prefix.
            jsonConfig.ExclusionPrefixes.Add("__");

            // Register known type converters
            jsonConfig.TypeConverters.Add(new LangDictionaryConverter());

            // Subclass resolution for ActivityDefinition looks at the "interactionType" field,
            // choosing between InteractionDefinition and the private
            // ActivityDefinition_JsonTarget, so a stored definition comes back as the matching
            // concrete type.
            FieldExistsLookupStrategy lookup = new FieldExistsLookupStrategy(typeof(InteractionDefinition), typeof(ActivityStorage.ActivityDefinition_JsonTarget));
                jsonConfig.SubclassResolution[typeof(ActivityDefinition)] = new SubclassResolutionInfo("interactionType", lookup);

            internalDefinitionJsonConverter = new JsonConverter(jsonConfig);
        }

        /// <summary>
        /// Returns null when nothing is stored under the activity's key; otherwise deserializes the
        /// stored JSON and throws if the loaded id differs from activityId.
        /// </summary>
        public TinCanActivity GetActivity(string activityId)
        {
            string actKey = ObjectKeyMapper.ActivityObjectKey(activityId);
            // The stored value is expected to be the JSON string written by AddActivityObject; it
            // is cast straight to string below.
            object actObject = ObjectStore.get(actKey);

            if (actObject == null)
            {
                return null;
            }
            
            TinCanActivity retAct = (TinCanActivity) internalDefinitionJsonConverter.DeserializeJSON((string) actObject, typeof(TinCanActivity));
            
            // Passing true makes an id mismatch throw here, while GetActivities passes false and
            // only drops the entry.
            ValidateActivityMatch(activityId, retAct, true);
            
            return retAct;
        }

        /// <summary>
        /// Validates ctx before the empty check, so the context is checked even when there is
        /// nothing to store.
        /// </summary>
        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities, bool isCanonical)
        {
            // Validation of arguments
            ValidateTCAPIContextArgument(ctx);
            
            // If there are no activities, nothing to do
            if(activities == null || activities.Length == 0)
            {
                return;
            }

            // Combine all of the activities into one mapping of ID -> Activity
            Dictionary<string, TinCanActivity> actMap = new Dictionary<string, TinCanActivity>();

            foreach(TinCanActivity act in activities)
            {
                // Each activity merges itself into actMap by id, so how repeated ids in the input
                // combine is decided by MergeIntoDictionary and not here.
                act.MergeIntoDictionary(actMap);
            }

            // Save that map
            SaveActivityMap(ctx, actMap, isCanonical);            
        }


        /// <summary>
        /// Each argument may be a TinCanActivity, whose Id is used, or an id string; any other type
        /// fails the string cast. The first id must be non-null because Equals is called on it. The
        /// comparison is ordinal and case-sensitive. For example, requesting "a" and loading "b"
        /// builds the message "Loaded activity ID (a) but got (b)". That message is thrown when
        /// throwException is true, and is logged with false returned otherwise.
        /// </summary>
        private bool ValidateActivityMatch(Object act1Obj, Object act2Obj, bool throwException)
        {
            string id1;
            
            if(act1Obj is TinCanActivity)
            {
                id1 = ((TinCanActivity) act1Obj).Id;
            }
            else
            {
                id1 = (string) act1Obj;
            }


            string id2;
            if(act2Obj is TinCanActivity)
            {
                id2 = ((TinCanActivity) act2Obj).Id;
            }
            else
            {
                id2 = (string) act2Obj;
            }

            
            if(!id1.Equals(id2))
            {
                Exception ex = new Exception(String.Format("Loaded activity ID ({0}) but got ({1})", id1, id2));
                if (throwException)
                {
                    throw ex;
                }
                else
                {
                    Logger.Info(ex.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null activity returns at once, before the context is validated; anything else goes
        /// through StoreActivities as a one-element array.
        /// </summary>
        public void AddActivity(TCAPIContext ctx, TinCanActivity newActivity, bool isCanonical) {
            if (newActivity == null) {
                return;
            }

            StoreActivities(ctx, new TinCanActivity[] { newActivity }, isCanonical);
        }
        
        /// <summary>
        /// Loads the stored copies of all ids in activityMap in one read, then builds a batch of
        /// JSON values keyed by object key. New ids are always added. Existing ids are merged only
        /// when the merge rules below allow it and Update reports a change. The write permission
        /// check runs before any store write, so a ForbiddenException leaves the store and the
        /// provider tables untouched. After the write, providers are saved for every activity in
        /// the input map, including ones whose definition was not written.
        /// </summary>
        public void SaveActivityMap(
            TCAPIContext ctx, 
            IDictionary<string, TinCanActivity> activityMap, 
            bool isCanonical)
        {
            // Argument validation
            ValidateTCAPIContextArgument(ctx);
            
            // Get what we already have in store
            IDictionary<string, TinCanActivity> existingActivityMap = GetActivities(new Set<string>(activityMap.Keys), internalDefinitionJsonConverter);
           
            // activityObjectsToSave maps object key to serialized JSON and is what setMulti
            // writes; activityList holds the activities passed to the TinCanActivitiesStored
            // notification.
            Dictionary<string, Object> activityObjectsToSave = new Dictionary<string, Object>();
            List<TinCanActivity> activityList = new List<TinCanActivity>();
            
            // Now, for each of the given activities, see if there is a corresponding activity already
            // in the store.  If there isn't, add it to the list of activity objects to save.  
            // If there is, update the given one and then add it to the list of activity objects to save
            foreach(string actId in activityMap.Keys)
            {
                string actKey = ObjectKeyMapper.ActivityObjectKey(actId);
                TinCanActivity actFromLRS = activityMap[actId];
                
                if(!existingActivityMap.ContainsKey(actId))
                {
                    // No matching activity, just add it
                    if(isCanonical && actFromLRS.Definition != null) {
                        // A new activity from a canonical source has its definition flagged so
                        // that later non-canonical input cannot overwrite it.
                        actFromLRS.Definition._meta_FromCanonical = true;
                    }
                    AddActivityObject(activityObjectsToSave, actFromLRS, actKey);
                    activityList.Add(actFromLRS);
                }
                else
                {
                    // There was an existing activity - update[merge] it
                    TinCanActivity existingAct = existingActivityMap[actId];

                    // The merge is skipped entirely when the input is not canonical and the stored
                    // definition is flagged canonical. For example, a stored canonical definition
                    // followed by a non-canonical update of the same id writes nothing for that
                    // id.
                    if (isCanonical || existingAct.Definition == null || !existingAct.Definition._meta_FromCanonical) {
                        if (isCanonical && existingAct.Definition != null) {
                            // Canonical input flags the stored definition before merging, so the
                            // flag is serialized with the merged activity.
                            existingAct.Definition._meta_FromCanonical = true;
                        }
                        // The integration layer can veto the update for this activity; a vetoed
                        // activity is neither written nor reported as stored.
                        bool activityUpdateIgnored = Integration.Implementation.TinCanIgnoreActivityDefinitionUpdates(new ActivityDefinitionUpdateInfo(ctx, existingAct, actFromLRS));
                        // Update merges the incoming activity into the stored one and returns
                        // whether it changed; when it returns false there is no write for this id.
                        if(!activityUpdateIgnored && existingAct.Update(actFromLRS))
                        {
                            AddActivityObject(activityObjectsToSave, existingAct, actKey);
                            activityList.Add(actFromLRS);
                        }
                    }
                }
            }

            // Runs even when the batch is empty; in that case it only validates the context.
            VerifyActivityWriteAllowed(ctx, activityObjectsToSave);

            // If we have any activities to save/update add them to the store
            if(activityObjectsToSave.Count > 0)
            {
                // All new and changed activities are written in one setMulti call. The stored
                // notification fires only when at least one was written.
                ObjectStore.setMulti(activityObjectsToSave, UpdateBy);                
                Integration.Implementation.TinCanActivitiesStored(ctx, activityList);
            }

            // Save the activity providers for any activities that had some
            SaveActivityProviders(activityMap);            
        }


        /// <summary>
        /// Guards that the key matches the one derived from the activity's own id. Dictionary.Add
        /// throws if the same key is added twice, so two ids mapping to one object key would fail
        /// here.
        /// </summary>
        private void AddActivityObject(Dictionary<string,Object> activityObjectsToSave, TinCanActivity activity, string key)
        {                
            // Just being extra careful
            if(!key.Equals(ObjectKeyMapper.ActivityObjectKey(activity.Id)))
            {
                throw new Exception("Tried to store activity: " + activity.Id + " with object key: " + key);
            }

            // The value stored is the JSON string, not the object, which is why readers cast back
            // to string.
            activityObjectsToSave.Add(key, internalDefinitionJsonConverter.SerializeToJSON(activity));
        }

        /// <summary>
        /// Deserializes each queued JSON value back into an activity, so the integration hook
        /// judges exactly what would be stored, including any merge already applied. It throws
        /// ForbiddenException when the hook refuses.
        /// </summary>
        private void VerifyActivityWriteAllowed(TCAPIContext context, IDictionary<String, Object> activityObjectsToSave) {
            ValidateTCAPIContextArgument(context);
            
            if (activityObjectsToSave != null && activityObjectsToSave.Count > 0) {
                
                // All the activities we cant to write to the LRS
                TinCanActivity[] activities = new TinCanActivity[activityObjectsToSave.Count];

                // Counter for the activities array
                int ix = 0;
                // Array order follows the dictionary's enumeration order of the queued keys.
                foreach(string key in activityObjectsToSave.Keys) {
                    string actJson = (string) activityObjectsToSave[key];
                    
                    activities[ix] = (TinCanActivity) internalDefinitionJsonConverter.DeserializeJSON(actJson, typeof(TinCanActivity));
                    ix++;
                }

                if(!Integration.Implementation.TinCanAllowActivityWrite(context, activities)) {
                    throw new ForbiddenException("Asserter cannot save or update the given activities");
                }
            }
        }

        
        // Public accessor - the non-public with extra arg exists because
        // when we reload the objects we want to actually use our specific JsonConverter
        // which operates differently than other Json Converters.  (Not ideal, but
        // currently necessary)
        public IDictionary<string, TinCanActivity> GetActivities(Set<string> activityIds)
        {
            // Callers outside the class always get the internal converter, so they read activities
            // the same way SaveActivityMap does.
            return GetActivities(activityIds, internalDefinitionJsonConverter);
        }

        /// <summary>
        /// Only ids found in the store appear in the result. A stored activity whose id differs
        /// from the requested id is logged and left out.
        /// </summary>
        private IDictionary<string, TinCanActivity> GetActivities(Set<string> activityIds, JsonConverter jsonConverter)
        {
            IDictionary<string, TinCanActivity> retMap = new Dictionary<string, TinCanActivity>();
            // ObjectKeyMapper returns id-to-key pairs; the keys are put in a Set so that ids
            // sharing a key are fetched once.
            IDictionary<string, string> actObjKeyMap = ObjectKeyMapper.ActivityObjectKeyMap(activityIds);
            Set<string> actObjKeys = new Set<string>(actObjKeyMap.Values);
            
            // A single getMulti call fetches every key; keys with nothing stored are absent from
            // objMap and their ids are skipped below.
            IDictionary<string, Object> objMap = ObjectStore.getMulti((string[]) actObjKeys.ToArray(typeof(string)));
            
            foreach(string id in activityIds)
            {
                // Indexes the key map directly, so every requested id must have an entry from
                // ActivityObjectKeyMap.
                string actKey = actObjKeyMap[id];
                if(objMap.ContainsKey(actKey))
                {
                    string actJson = (string) objMap[actKey];

                    TinCanActivity tCActivityFromJson =
                        (TinCanActivity) jsonConverter.DeserializeJSON(actJson, typeof(TinCanActivity));                     
                    if(ValidateActivityMatch(id, tCActivityFromJson, false))
                    {
                        // Keyed by the deserialized Id, which equals the requested id once the
                        // match check has passed.
                        retMap[tCActivityFromJson.Id] = tCActivityFromJson;
                    }
                }                
            }
            return retMap;
        }
        
        

        
        /** Sets the provider map(provider_id -> list of activity ids) in the store
         *  The input is expected to map {Provider_ID -> List_of_Activity_ID_For_Activities_Provided}
         **/ 
        public void AssociateActivities(IDictionary<string, IList<string>> providerMap)
        {
            // Builds one row for each provider and activity pair and upserts it on provider_id
            // plus activity_id_sha1. All rows share one batcher, which is completed at the end; a
            // provider with an empty list adds no rows.
            List<List<SPParam>> activityProviderMapRows = GetActivityProviderMapRows(providerMap);
            List<string> indexes = GetActivityProviderMapIndexes();
            ISimpleDataBatcher batcher = SimpleDataHelper.GetDataBatcher();
            UpsertRows("TinCanActivityProviderMap", activityProviderMapRows, indexes, batcher);

            SimpleDataHelper.CompleteBatchTransactions(batcher);
        }
        
        
        /// <summary>
        /// Issues one delete for each provider, each removing that provider's rows whose
        /// activity_id is in its list; these deletes do not go through a batcher.
        /// </summary>
        public void DisassociateActivities(IDictionary<string, IList<string>> providerMap)
        {
            foreach(string providerId in providerMap.Keys)
            {
                List<SPParam> spParams = new List<SPParam>();
                spParams.Add(new EngineSPParam("provider_id", providerId));
                // The IN clause needs an array, so the provider's id list is copied into one.
                string[] actIdArr = CollectionUtils.ToArray<string>(providerMap[providerId], typeof(string));
                spParams.Add(new OperatingSPParam("activity_id", actIdArr, OperatingParamType.IN));

                TinCanUtils.DeleteTable(SimpleDataHelper, "TinCanActivityProviderMap", spParams);
            }
        }

        private List<string> GetActivityProviderMapIndexes()
        {
            // Mapping rows are matched on the SHA-1 of the activity id rather than on activity_id
            // itself.
            return new List<string>() { "provider_id", "activity_id_sha1" };
        }

        private List<List<SPParam>> GetActivityProviderMapRows(IDictionary<string, IList<string>> providerMap)
        {
            List<List<SPParam>> retRows = new List<List<SPParam>>();
            foreach (string providerId in providerMap.Keys)
            {
                foreach (string activityId in providerMap[providerId])
                {
                    List<SPParam> spParams = new List<SPParam>();
                    spParams.Add(new EngineSPParam("provider_id", providerId));
                    spParams.Add(new EngineSPParam("activity_id", activityId));
                    // The hash is computed from the activity id so it always agrees with the
                    // activity_id column of the same row.
                    spParams.Add(new EngineSPParam("activity_id_sha1", EncryptUtils.GetSha1Hash(activityId)));
                    retRows.Add(spParams);
                }
            }
            return retRows;
        }

        
        /**
         * Saves the providers associated with any activities in the given map, and
         * creates association mappings for the providers and the activities
         */
        private void SaveActivityProviders(IDictionary<string, TinCanActivity> activities)
        {
            // providerActMap collects provider key to the activity ids that name it; provMap keeps
            // the provider object from the first activity seen for each key.
            IDictionary<string, IList<string>> providerActMap = new Dictionary<string, IList<string>>();
            IDictionary<string, ActivityProvider> provMap = new Dictionary<string, ActivityProvider>();

            foreach(string actId in activities.Keys)
            {
                // Activities with no definition or no providers add nothing to either map.
                if(activities[actId].Definition != null && activities[actId].Definition.__Providers.Count > 0)
                {
                    IDictionary<string, ActivityProvider> actProvMap = activities[actId].Definition.__Providers;

                    foreach(string provKey in actProvMap.Keys)
                    {
                        if(!providerActMap.ContainsKey(provKey))
                        {
                            // Only the first ActivityProvider seen for a key is kept; later
                            // activities naming the same key only add their id to its list.
                            providerActMap[provKey] = new List<string>();
                            provMap[provKey] = actProvMap[provKey];
                        }
                        // Prevents an activity id from being listed twice under one provider.
                        if(!providerActMap[provKey].Contains(actId))
                        {
                            providerActMap[provKey].Add(actId);
                        }
                    }
                }
            }
            // When no activity carries a provider, no batcher is opened and no tables are touched.
            if(provMap.Count == 0){
                return;
            }

            ISimpleDataHelper helper = SimpleDataHelper;
            List<List<SPParam>> provRows = new List<List<SPParam>>();
            foreach(KeyValuePair<string, ActivityProvider> kvp in provMap)
            {
                var provider = kvp.Value;
                // Sets the provider's Id to its map key, which changes the object held in the
                // definition, so that GetActivityProviderRow's empty-id check sees the key.
                provider.Id = kvp.Key;
                provRows.Add(GetActivityProviderRow(provider));
            }
            List<List<SPParam>> provActMapRows = GetActivityProviderMapRows(providerActMap);

            ISimpleDataBatcher batcher = helper.GetDataBatcher();
            List<string> provKeys = GetActivityProviderIndexes();
            List<string> provActMapKeys = GetActivityProviderMapIndexes();
            // Provider rows and mapping rows are queued on the same batcher and completed together
            // by the call after them.
            UpsertRows("TinCanActivityProvider", provRows, provKeys, batcher);
            UpsertRows("TinCanActivityProviderMap", provActMapRows, provActMapKeys, batcher);
            helper.CompleteBatchTransactions(batcher);
        }

        private List<string> GetActivityProviderIndexes()
        {
            // Provider rows are unique by provider_id alone.
            return new List<string>() { "provider_id" };
        }

        /// <summary>
        /// Builds the column list for one provider row. provider_id is required and throws when
        /// null or empty. Every other column is added only when its value is set, so an unset Name,
        /// Secret, Public_key, Info, Enabled or AuthType is left out of the row. Enabled is stored
        /// as 1 or 0, and AuthType as its integer value.
        /// </summary>
        private List<SPParam> GetActivityProviderRow(ActivityProvider provider) {
            
            if (String.IsNullOrEmpty(provider.Id)) {
                throw new InvalidArgumentException("Provider cannot have a null ID");
            }

            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new EngineSPParam("provider_id", provider.Id));

            if (provider.Name != null && provider.Name.Count > 0) {
                // The name dictionary is stored as a JSON string in an NVARCHAR column;
                // GetProviderFromRow reads it back with the matching DeserializeJSON call.
                spParams.Add(SPParam.CreateNameConflictSPParam("name", JsonConverter.SerializeToJSON(provider.Name), SPParamType.NVARCHAR));
            }

            if (provider.Secret != null) {
                spParams.Add(new EngineSPParam("secret", provider.Secret));
            }

            if (provider.Public_key != null) {
                spParams.Add(new EngineSPParam("public_key", provider.Public_key));
            }

            if (provider.Info != null) {
                // Info is written as Uri.ToString and read back with new Uri.
                spParams.Add(new EngineSPParam("info", provider.Info.ToString()));
            }

            if (provider.Enabled.HasValue) {
                int val = provider.Enabled.Value ? 1 : 0;
                spParams.Add(new EngineSPParam("is_enabled", val));
            }

            if (provider.AuthType.HasValue) {
                spParams.Add(new SPParam("auth_type", (int) provider.AuthType.Value, SPParamType.INT));
            }
            return spParams;
        }

        // Sets the list of activity providers in the store
        public void SaveActivityProviders(ActivityProvider[] providers)
        {
            List<List<SPParam>> spParamsForProviders = new List<List<SPParam>>();
            foreach (ActivityProvider provider in providers){
                spParamsForProviders.Add(GetActivityProviderRow(provider));
            }

            List<string> indexes = GetActivityProviderIndexes();
            ISimpleDataBatcher batcher = SimpleDataHelper.GetDataBatcher();
            UpsertRows("TinCanActivityProvider", spParamsForProviders, indexes, batcher);

            SimpleDataHelper.CompleteBatchTransactions(batcher);
        }

        // Gets the list of activity provider permissions.
        public IDictionary<string, TinCanPermissions> GetActivityProviderPermissions(string[] providerIds) {
            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new OperatingSPParam("owner_id", providerIds, OperatingParamType.IN));

            DbRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, "TinCanPermissions", spParams);

            IDictionary<string, TinCanPermissions> permissions = new Dictionary<string, TinCanPermissions>();

            foreach (DbRow row in rows) {
                // A row that fails to parse yields the default permissions for that owner rather
                // than an exception.
                permissions[row.GetString("owner_id")] = GetPermissionsFromRow(row);
            }
            
            return permissions;
        }

        // Sets the permissions for each provider passed in
        public void SaveActivityProviderPermissions(IDictionary<string, TinCanPermissions> permissionsMap)
        {
            // Each row holds the six permission columns plus owner_id, which is the upsert index.
            List<List<SPParam>> spParamsForPerm = new List<List<SPParam>>();
            foreach (string providerId in permissionsMap.Keys)
            {
                List<SPParam> spParams = GetPermissionRow(permissionsMap[providerId]);
                spParams.Add(new EngineSPParam("owner_id", providerId));
                spParamsForPerm.Add(spParams);
            }

            List<string> indexes = new List<string>();
            indexes.Add("owner_id");

            ISimpleDataBatcher batcher = SimpleDataHelper.GetDataBatcher();
            UpsertRows("TinCanPermissions", spParamsForPerm, indexes, batcher);

            SimpleDataHelper.CompleteBatchTransactions(batcher);
        }

        // Gets list of SPParams to save/update permissions
        private List<SPParam> GetPermissionRow(TinCanPermissions permissions) {
            // Each permission is stored as its enum name lowercased; GetPermissionsFromRow parses
            // with ignoreCase so it reads these back.
            return new List<SPParam>() {
                                           new EngineSPParam("statement_read", permissions.StatementRead.ToString().ToLowerInvariant()),
                                           new EngineSPParam("statement_write", permissions.StatementWrite.ToString().ToLowerInvariant()),
                                           new EngineSPParam("activity_write", permissions.ActivityWrite.ToString().ToLowerInvariant()),
                                           new EngineSPParam("actor_write", permissions.ActorWrite.ToString().ToLowerInvariant()),
                                           new EngineSPParam("document_read", permissions.DocumentRead.ToString().ToLowerInvariant()),
                                           new EngineSPParam("document_write", permissions.DocumentWrite.ToString().ToLowerInvariant())
            };
        }

        // Gets permissions from a DB Row
        private TinCanPermissions GetPermissionsFromRow(DbRow row) {
            // Enum.Parse throws on a missing or unknown value in any column, and the catch then
            // replaces the whole record with the defaults, not just the failing field.
            try {
                TinCanPermissions permissions = new TinCanPermissions() {
                    StatementRead = (StatementReadPermissions)Enum.Parse(typeof(StatementReadPermissions), row.GetString("statement_read"), true),
                    StatementWrite = (StatementWritePermissions)Enum.Parse(typeof(StatementWritePermissions), row.GetString("statement_write"), true),
                    ActivityWrite = (ActivityWritePermissions)Enum.Parse(typeof(ActivityWritePermissions), row.GetString("activity_write"), true),
                    ActorWrite = (ActorWritePermissions)Enum.Parse(typeof(ActorWritePermissions), row.GetString("actor_write"), true),
                    DocumentRead = (DocumentReadPermissions)Enum.Parse(typeof(DocumentReadPermissions), row.GetString("document_read"), true),
                    DocumentWrite = (DocumentWritePermissions)Enum.Parse(typeof(DocumentWritePermissions), row.GetString("document_write"), true)
                };
                return permissions;
            }
            catch (Exception ex) {
                Logger.Info("Exception fetching permissions; returning default permissions.", ex);
                return TinCanPermissions.GetDefaultPermissions();
            }
        }


        // Gets all the activity providers
        public ActivityProvider[] GetActivityProviders()
        {
            // An empty parameter list places no filter, so every provider row is returned.
            DbRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, "TinCanActivityProvider", new List<SPParam>());
            
            ActivityProvider[] actProviders = new ActivityProvider[rows.Length];
            for(int i=0; i<rows.Length; i++)
            {
                actProviders[i] = GetProviderFromRow(rows[i]);                
            }
            return actProviders;
        }

        /// <summary>
        /// The id is copied only when the row has a provider_id column, and an empty or null name
        /// is skipped. A non-null info must parse as a Uri, or the constructor throws. Enabled and
        /// AuthType are read on every row, even though GetActivityProviderRow may have left those
        /// columns out.
        /// </summary>
        private ActivityProvider GetProviderFromRow(DbRow row)
        {
            ActivityProvider actProvider = new ActivityProvider();
            if(row.ToIDictionary().ContainsKey("provider_id"))
            {
                actProvider.Id = row.GetString("provider_id");
            }

            string name = row.GetNullableString("name");
            if(!String.IsNullOrEmpty(name))
            {
                actProvider.Name = (LangDictionary) JsonConverter.DeserializeJSON(name, typeof(LangDictionary));
            }

            string info = row.GetNullableString("info");
            if (info != null){
                actProvider.Info = new Uri(info);
            }

            actProvider.Public_key = row.GetNullableString("public_key");
            actProvider.Secret = row.GetNullableString("secret");

            actProvider.Enabled = row.GetBoolean("is_enabled");
            // The integer is cast straight to the enum, so a value outside its defined members
            // passes through unchanged.
            actProvider.AuthType = ((ActivityProviderAuthType) row.GetInt("auth_type")); 

            return actProvider;
        }

        // Gets an activity provider
        public ActivityProvider GetActivityProvider(string providerId)
        {
            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new EngineSPParam("provider_id", providerId));

            // Returns null when no row matches the id.
            SimpleDataRow row = TinCanUtils.GetRow(SimpleDataHelper, "TinCanActivityProvider", spParams);

            if(row != null)
            {    
                return GetProviderFromRow(row);
            }
            return null;
        }

        /** Deletes the providers with the given IDs (and any mappings for them that might exist)
         * If the ID doesn't map to a real provider, then what happens is a NOP (not an error)
         */
        public void DeleteActivityProviders(string[] providerIds)
        {
            // The same provider_id IN filter removes mapping rows first and provider rows second;
            // ids with no rows delete nothing.
            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new OperatingSPParam("provider_id", providerIds, OperatingParamType.IN));

            // Get rid of the mappings between providers and activities
            TinCanUtils.DeleteTable(SimpleDataHelper, "TinCanActivityProviderMap", spParams); 

            // Get rid of the providers
            TinCanUtils.DeleteTable(SimpleDataHelper, "TinCanActivityProvider", spParams);
        }

        // Deletes the permission associated with the given provider
        // provider permissions will be the default for any providers that don't have an explicit permission set
        public void DeleteActivityProviderPermissions(string[] providerIds)
        {
            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new OperatingSPParam("owner_id", providerIds, OperatingParamType.IN));

            // Only explicit permission rows are removed; reads then give no entry for these
            // owners.
            TinCanUtils.DeleteTable(SimpleDataHelper, "TinCanPermissions", spParams);
        }

        // Checks to see if the map entry exists for providers
        public bool DoesActivityProviderMapEntryExist(string activityId, string providerKey){
            // Matches on the plain activity_id column, not on the SHA-1 column used by the upsert
            // index.
            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new EngineSPParam("provider_id", providerKey));
            spParams.Add(new EngineSPParam("activity_id", activityId));


            SimpleDataRow row = TinCanUtils.GetRow(SimpleDataHelper, "TinCanActivityProviderMap", spParams);

            return row != null;
        }

        // Gets a map of activity_id -> list of providerIds
        public IDictionary<string, IList<string>> GetActivityProviderIds(string[] activityIds) {
            return GetProviderIdActivityIdMap("activity_id", activityIds);
        }

        // Gets a map of provider_id -> list of activityIds
        public IDictionary<string, IList<string>> GetProvidedActivityIds(string[] providerIds) {
            return GetProviderIdActivityIdMap("provider_id", providerIds);
        }

        // Returns a reverse lookup map(based on key) of ActivityIds and ProviderIds
        private IDictionary<string, IList<string>> GetProviderIdActivityIdMap(string keyName, string[] ids) {
            // Only "activity_id" and "provider_id" are allowed, since the key name is used both as
            // a query column and as the column read from each row.
            if (keyName == null || !(keyName.Equals("activity_id") || keyName.Equals("provider_id"))) {
                throw new InvalidArgumentException("Invalid ID type for GetProviderIdActivityIdMap");
            }

            // A null or empty id array returns an empty map without querying.
            if (ids == null || ids.Length == 0) {
                return new Dictionary<string, IList<string>>();
            }

            // get a list of the IDs to include a list of the column names
            DbRow[] rows = new DbRow[0];
            // Only the two id columns are selected, because the map needs nothing else.
            List<string> columnNames = new List<string>();
            columnNames.Add("activity_id");
            columnNames.Add("provider_id");

            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new OperatingSPParam(keyName, ids, OperatingParamType.IN));
            rows = TinCanUtils.QueryTable(SimpleDataHelper, "TinCanActivityProviderMap", columnNames, spParams);

            // The values in each list come from the column opposite the key.
            string returnCol = "activity_id".Equals(keyName) ? "provider_id" : "activity_id";

            // fill the map with the results
            IDictionary<string, IList<string>> returnMap = new Dictionary<string, IList<string>>();
            // Groups rows by the key column. For example, keying on activity_id with rows (a, p1)
            // and (a, p2) gives a mapped to [p1, p2].
            foreach (DbRow row in rows) {
                string rowVal = row.GetString(keyName);
                if (!returnMap.ContainsKey(rowVal)) {
                    returnMap[rowVal] = new List<string>();
                }
                returnMap[rowVal].Add(row.GetString(returnCol));
            }

            // loop over what we were supposed to find add any that weren't there with empty lists of ids
            foreach (string idToFind in ids) {
                if (!returnMap.ContainsKey(idToFind)) {
                    returnMap[idToFind] = new List<string>();
                }
            }
            return returnMap;
        }

        // Handles "UPSERT" logic for a row
        private void UpsertRows(string table, List<List<SPParam>> rows, List<string> indexes, ISimpleDataBatcher batcher){
            // Loop over the rows to determine if it's an update or an insert
            foreach(List<SPParam> row in rows) {
                // Use the index columns from the row to see if there's an existing row for them
                List<SPParam> indexVals = new List<SPParam>();
                // Only the params whose base name is one of the index columns form the lookup for
                // an existing row; the full row is used for the write.
                foreach(SPParam param in row) {
                    if (indexes.Contains(param.ParamBaseName)) {
                        indexVals.Add(param);
                    }
                }
                SimpleDataRow existingRow = TinCanUtils.GetRow(SimpleDataHelper, table, indexVals);

                // With no match on the index columns, the row is inserted; otherwise the existing
                // row is updated, located by the same index values.
                if(existingRow == null) {
                    TinCanUtils.PutTable(SimpleDataHelper, table, row, batcher);
                }
                else {
                    TinCanUtils.UpdateTable(SimpleDataHelper, table, row, indexVals, batcher);
                }
            }

        }

        /// <summary>
        /// Empty subclass that serves as the concrete ActivityDefinition type in the converter's
        /// subclass resolution when the JSON is not resolved to InteractionDefinition.
        /// </summary>
        private class ActivityDefinition_JsonTarget : ActivityDefinition {}


    }

}
