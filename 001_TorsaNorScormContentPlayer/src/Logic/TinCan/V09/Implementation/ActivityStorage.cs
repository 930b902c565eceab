/*
 * Stores Tin Can activities as JSON objects in an object store, keyed by an object key derived
 * from each activity id, and records each activity's providers in two database tables. Writes
 * enter through StoreActivities or AddActivity and reach MultiSaveActivitiesReturnNew. That method
 * bulk-loads the stored copies and decides, per id, whether to insert, merge or skip. It then lets
 * the integration layer veto the write, saves everything in one setMulti call and upserts provider
 * rows last. Reads deserialize stored JSON, one id through GetActivity or many through
 * GetActivities.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Json;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Implementation
{
    public class ActivityStorage : TinCanComponent
    {
        /// <summary>
        /// Passed to setMulti as the updater name for every write this class makes.
        /// </summary>
        private const String UpdateBy = "ActivityStorage";
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (ActivityStorage));

        public ActivityStorage(TinCanFacilities tcFacilities) : base(tcFacilities)
        {
        }

        public TinCanActivity GetActivity(String activityId)
        {
            // Saves build their keys with the same ObjectKeyMapper call, so this lookup finds what
            // MultiSaveActivitiesReturnNew wrote.
            var key = ObjectKeyMapper.ActivityObjectKey(activityId);
            var actJson = ObjectStore.get(key);

            // A missing object yields null, not an exception.
            if (actJson == null)
            {
                return null;
            }

            var activity = (TinCanActivity) JsonConverter.DeserializeJSON((string) actJson, typeof (TinCanActivity));
            // Uses the default throwException of true, so stored JSON whose Id differs from the
            // requested id throws instead of being returned.
            ValidateActivityMatch(activityId, activity);

            return activity;
        }

        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities)
        {
            // Null or empty input returns before any context check, integration call or provider
            // write.
            if ( activities == null || activities.Length == 0) { return; }

            // Every input activity is folded into one string-keyed dictionary, so repeated keys
            // reach MultiSaveActivitiesReturnNew as a single entry.
            var combinedAct = new Dictionary<string, TinCanActivity>();
            foreach (var act in activities)
            {
                act.MergeIntoDictionary(combinedAct);
            }
            
            MultiSaveActivitiesReturnNew(ctx, combinedAct);
        }

        /// <summary>
        /// Each argument may be a TinCanActivity, whose Id is used, or a string id. Ids are
        /// compared with String.Equals, which is ordinal and case-sensitive. On a mismatch it
        /// either throws or logs at Info level and returns false.
        /// </summary>
        private bool ValidateActivityMatch(Object act1Obj, object act2Obj, bool throwException = true)
        {
            String act1Id;
            if (act1Obj is TinCanActivity)
            {
                act1Id = ((TinCanActivity)act1Obj).Id;
            }
            else
            {
                act1Id = (String)act1Obj;
            }

            String act2Id;
            if (act2Obj is TinCanActivity)
            {
                act2Id = ((TinCanActivity)act2Obj).Id;
            }
            else
            {
                act2Id = (String)act2Obj;
            }

            if (!act1Id.Equals(act2Id))
            {
                var err = new Exception(String.Format("Loaded activity ID ({0}) but got ({1})", act1Id, act2Id));
                if (throwException)
                {
                    throw err;
                }
                else
                {
                    var msg = err.Message;
                    Logger.Info(msg, err);
                }
                return false;
            }
            return true;
        }

        public string AddActivity(TCAPIContext ctx, TinCanActivity newActivity)
        {
            // A null activity stores nothing and returns null.
            if ( newActivity == null) { return null; }

            StoreActivities(ctx, new [] { newActivity });

            // Returns the input id whether the activity was inserted, updated or left unchanged.
            return newActivity.Id;
        }

        // returns the newly inserted activities
        public IDictionary<string, TinCanActivity> MultiSaveActivitiesReturnNew(TCAPIContext ctx,
            IDictionary<string, TinCanActivity> activities)
        {
            // The context is checked before any store read, so a bad context fails without I/O.
            ValidateTCAPIContextArgument(ctx);

            // get map of existing id->activity
            var existingActivities = GetActivities(new Set<string>(activities.Keys));

            // Set up maps for storing results 
            IDictionary<string, TinCanActivity> newActivityMap = new Dictionary<string, TinCanActivity>();
            var activityObjectsToSave = new Dictionary<string, object>();
            var statementActivityParams = new List<TinCan.TinCanActivity>();

            foreach (var activityId in activities.Keys)
            {
                // This key is also passed to AddActivityObject, which rejects it if it does not
                // match the activity's own id.
                var newActivityObjectKey = ObjectKeyMapper.ActivityObjectKey(activityId);

                var newActivity = activities[activityId];
                // An id with no stored copy is saved exactly as given. It also goes into the
                // returned map and the list sent to TinCanActivitiesStored.
                if (!existingActivities.ContainsKey(activityId))
                {
				    // First Time we've seen this Activity
                    AddActivityObject(activityObjectsToSave, newActivity, newActivityObjectKey);
                    newActivityMap.Add(activityId, newActivity);
                    statementActivityParams.Add(newActivity.UpConvert());
                }
                else 
                {
                    // The merged result is stored in existingActivity, the loaded copy, not in
                    // newActivity.
                    var existingActivity = existingActivities[activityId];

                    // If the integration hook says to ignore definition updates, the &&
                    // short-circuits and Update is never called. The stored copy then stays
                    // untouched and nothing is saved for this id. Otherwise the existing copy is
                    // saved only when Update returns true. Even then, the notification list
                    // receives newActivity rather than the merged object.
                    var invokeIntIgnore = Integration.Implementation.TinCanIgnoreActivityDefinitionUpdates(new ActivityDefinitionUpdateInfo(ctx.UpConvert(),existingActivity.UpConvert(), newActivity.UpConvert()));
                    if (!invokeIntIgnore && existingActivity.Update(newActivity))	
				    {
                        AddActivityObject(activityObjectsToSave, existingActivity, newActivityObjectKey);
                        statementActivityParams.Add(newActivity.UpConvert());
                    }
                }

            }

            // Runs even when nothing is queued, in which case it does nothing. A veto throws
            // ForbiddenException before anything is written.
            VerifyActivityWriteAllowed(ctx, activityObjectsToSave);

            if (activityObjectsToSave.Count > 0){
                // All queued activities are written in one call, and the integration layer is
                // notified only when that call happened.
                ObjectStore.setMulti(activityObjectsToSave, UpdateBy);
                Integration.Implementation.TinCanActivitiesStored(ctx.UpConvert(), statementActivityParams);
            }

            // Provider rows are built from every input activity, including ones that were
            // unchanged or whose update was ignored.
            SaveActivityProviders(activities);

            return newActivityMap;
        }

        private void AddActivityObject(Dictionary<string, object> activityObjectsToSave, TinCanActivity activity, string key)
        {
            // Guards against writing an activity under another activity's key.
            if (!key.Equals(ObjectKeyMapper.ActivityObjectKey(activity.Id))) {
                throw new Exception("Tried to store activity: " + activity.Id + " with object key: " + key);
            }
            activityObjectsToSave.Add(key, JsonConverter.SerializeToJSON(activity));
        }

        private void VerifyActivityWriteAllowed(TCAPIContext context, IDictionary<string, object> activityObjectsToSave)
        {
            ValidateTCAPIContextArgument(context);

            if (activityObjectsToSave != null && activityObjectsToSave.Count > 0)
            {
                // The integration hook receives activities deserialized back from the JSON just
                // produced, so it sees the exact form that will be stored.
                var actList = new TinCanActivity[activityObjectsToSave.Count];
                var i = 0;
                foreach (var key in activityObjectsToSave.Keys)
                {
                    var e = (String) activityObjectsToSave[key];
                    actList[i] = (TinCanActivity) JsonConverter.DeserializeJSON(e, typeof (TinCanActivity));
                    i++;
                }

                var invokeIntResult = Integration.Implementation.TinCanAllowActivityWrite(context.UpConvert(), TinCanActivity.UpConvert(actList));
                if (!invokeIntResult)
                {
                    throw new ForbiddenException("Asserter cannot save or update the given activities");
                }
            }
        }

        public IDictionary<string, TinCanActivity> GetActivities(Set<string> activityIds)
        {
            // Ids with no stored object are simply absent from the result, so callers test with
            // ContainsKey.
            IDictionary<string, TinCanActivity> activityIdMap = new Dictionary<string, TinCanActivity>();

            // bulk get all specified activities:
            //   get object keys for ids
            var idObjectKeyMap = ObjectKeyMapper.ActivityObjectKeyMap(activityIds);
            //   retrieve map of objectKey -> object
            var objects = ObjectStore.getMulti(new Set<string>(idObjectKeyMap.Values).ToArray(typeof(String)) as string[]);

            //   create map of id->activity
            foreach (var id in activityIds)
            {
                var objkey = idObjectKeyMap[id];
                if (objects.ContainsKey(objkey))
                {
                    var objstr = (String)objects[objkey];
                    var activity = (TinCanActivity)JsonConverter.DeserializeJSON(objstr, typeof(TinCanActivity));
                    // The result is keyed by the stored activity's own Id, not by the requested
                    // id.
                    activityIdMap.Add(activity.Id, activity);
                }
            }

            return activityIdMap;
        }

        #region Helper Methods for Saving Activity Providers

        /// <summary>
        /// The map table matches existing rows on provider_id plus the SHA-1 of the activity id,
        /// not the raw activity id.
        /// </summary>
        private List<string> GetActivityProviderMapIndexes()
        {
            return new List<string> {"provider_id", "activity_id_sha1"};
        }
        
        /// <summary>
        /// Builds one row per provider and activity pair. For example, provider p1 with activities
        /// a and b gives two rows, each holding provider_id, activity_id and that activity id's
        /// SHA-1 hash.
        /// </summary>
        private List<List<SPParam>> GetActivityProviderMapRows(IDictionary<string, IList<string>> providerMap)
        {
            var prRows = new List<List<SPParam>>();
            foreach (var id in providerMap.Keys)
            {
                foreach (var activity in providerMap[id])
                {
                    var row = new List<SPParam>();
                    row.Add(new EngineSPParam("provider_id", id));
                    row.Add(new EngineSPParam("activity_id", activity));
                    row.Add(new EngineSPParam("activity_id_sha1", EncryptUtils.GetSha1Hash(activity)));
                    prRows.Add(row);
                }
            }
            return prRows;
        }

        private void SaveActivityProviders(IDictionary<string, TinCanActivity> activities)
        {
            // For a provider id seen on several activities, the ActivityProvider object from the
            // first one encountered is kept. Later activities only add their id, and repeated ids
            // are skipped.
            var providerMap = new Dictionary<string, IList<string>>(); // Provider to list of Activities
            var providers = new Dictionary<string, ActivityProvider>();
            foreach (var id in activities.Keys)
            {
                if (activities[id].Definition != null && activities[id].Definition.__Providers.Count > 0)
                {
                    var actProviders = activities[id].Definition.__Providers;

                    foreach (var providerId in actProviders.Keys)
                    {
                        if (!providerMap.ContainsKey(providerId))
                        {
                            providerMap[providerId] = new List<string>();
                            providers[providerId] = actProviders[providerId];
                        }

                        if (!providerMap[providerId].Contains(id))
                        {
                            providerMap[providerId].Add(id);
                        }
                    }
                }
            }

            // No Providers to save
            if (providers.Count == 0)
            {
                return;
            }

            var db = SimpleDataHelper;

            var pRows = new List<List<SPParam>>();
            foreach (var entry in providers)
            {
                var provider = entry.Value;
                // The id comes from the dictionary key because GetActivityProviderRow rejects a
                // provider with a null or empty Id.
                provider.Id = entry.Key;
                pRows.Add(GetActivityProviderRow(provider));
            }
            var pMapRows = GetActivityProviderMapRows(providerMap);

            // Both tables' writes go through this one batcher and are completed together by
            // CompleteBatchTransactions.
            var batcher = db.GetDataBatcher();

            var indexes = GetActivityProviderIndexes();
            var mapIndexes = GetActivityProviderMapIndexes();

            // Provider rows are queued before the map rows that refer to them.
            UpsertRows("TinCanActivityProvider", pRows, indexes, batcher);
            UpsertRows("TinCanActivityProviderMap", pMapRows, mapIndexes, batcher);

            db.CompleteBatchTransactions(batcher);
        }

        private List<string> GetActivityProviderIndexes()
        {
            return new List<string> {"provider_id"};
        }

        private List<SPParam> GetActivityProviderRow(ActivityProvider provider)
        {
            if (String.IsNullOrEmpty(provider.Id)) 
                throw new InvalidArgumentException("Provider cannot have a null ID");

            var row = new List<SPParam>();
            row.Add(new EngineSPParam("provider_id", provider.Id));

            // Null optional fields add no column to the row. The name is stored as JSON from the
            // non-strict converter, as NVARCHAR.
            if (provider.Name != null)
                row.Add(SPParam.CreateNameConflictSPParam("name", TinCanJsonConverter.NonStrictInstance.SerializeToJSON(provider.Name), SPParamType.NVARCHAR));

            if (provider.Secret != null)
                row.Add(new EngineSPParam("secret", provider.Secret));

            if (provider.Public_key != null)
                row.Add(new EngineSPParam("public_key", provider.Public_key));

            if (provider.Info != null)
                row.Add(new EngineSPParam("info", provider.Info.ToString()));

            return row;
        }

        /* If a row already exists, it will update the row with the same indexes (need to pass in location
         * of the indexes will be present in the passed in params)... otherwise insert*/
        private void UpsertRows(string table, List<List<SPParam>> rows, List<string> indexes, ISimpleDataBatcher batcher)
        {
            // For each row, only the params named in indexes form the lookup key. With the
            // provider table's index, only provider_id is used to find the existing row.
            foreach (var row in rows)
            {
                var indexParams = new List<SPParam>();

                foreach (var param in row)
                {
                    if (indexes.Contains(param.ParamBaseName))
                        indexParams.Add(param);
                }

                // The lookup goes through SimpleDataHelper directly, while the insert or update is
                // queued on the batcher.
                var result = TinCanUtils.GetRow(SimpleDataHelper, table, indexParams);

                if (result == null)
                    TinCanUtils.PutTable(SimpleDataHelper, table, row, batcher);
                else
                    TinCanUtils.UpdateTable(SimpleDataHelper, table, row, indexParams, batcher);
            }
        }
        #endregion
    }
}
