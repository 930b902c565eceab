using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Implementation
{
    /// <summary>
    /// Keeps canonical actor objects in the object store under the root actor id. Each lookup
    /// property of an actor, and each alias pointing to an old id, is a row in the actor properties
    /// table, found by the SHA-1 hash of "key|value" and cached from that hash to the actor id.
    /// </summary>
    public class ActorStorage : TinCanComponent
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ActorStorage));

        /// <summary>
        /// Create a ActorStorage backed by facilities.
        /// </summary>
        /// <param name="tcFacilities"></param>
        public ActorStorage(TinCanFacilities tcFacilities)
            : base(tcFacilities)
        {
        }


        /// <summary>
        /// Retrieve the canonical version of the actor indicated by partialActor.
        /// It may also add information to partialActor object.
        /// </summary>
        /// <param name="partialActor"></param>
        /// <returns></returns>
        public Actor GetActor(Actor partialActor)
        {
            // GetActorId returns null when nothing matches, and GetActor(string) then returns null
            // instead of throwing.
            string actorId = GetActorId(partialActor);
            return GetActor(actorId);
        }

        /// <summary>
        /// Perform a batch operation on actor storage to retrive actors.
        /// </summary>
        /// <param name="actorIds">Array of canonical actor ids to retrieve</param>
        /// <returns>A Dictonary mapping actor ids to their actor objects</returns>
        public IDictionary<string, Actor> GetActors(Set<string> actorIds)
        {
            // Maps each root id to every requested id that resolves to it, so aliases of one actor
            // share one store read and still each get an entry in the result.
            Dictionary<string, List<string>> tmp = new Dictionary<string, List<string>>();
            foreach (string actorId in actorIds)
            {
                string rootActorId = GetRootActorId(actorId);
                if (!tmp.ContainsKey(rootActorId))
                {
                    tmp.Add(rootActorId, new List<string>());
                }

                tmp[rootActorId].Add(actorId);
            }

            // One object key is built per distinct root id, so two aliases of the same actor cost
            // one fetch.
            Set<string> tmpIds = new Set<string>(tmp.Keys);
            IDictionary<string, string> actorIdObjectKeyMap = ObjectKeyMapper.ActorObjectKeyMap(tmpIds);

            Set<string> actorObjectKeys = new Set<string>(actorIdObjectKeyMap.Values);
            IDictionary<string, object> results = ObjectStore.getMulti(actorObjectKeys.ToArray(typeof(string)) as string[]);

            IDictionary<string, Actor> retVal = new Dictionary<string, Actor>();
            foreach (string tmpId in tmpIds)
            {
                string actorObjectKey = actorIdObjectKeyMap[tmpId];
                // Ids whose actor object is missing are left out of the result rather than
                // raising, unlike GetActor(string).
                if (results.ContainsKey(actorObjectKey))
                {
                    string json = (string)results[actorObjectKey];
                    Actor actor = (Actor)JsonConverter.DeserializeJSON(json, typeof(Actor));

                    foreach (string id in tmp[tmpId])
                    {
                        retVal.Add(id, actor);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// This method will first find any existing actor represented by newActor, merge 
        /// all info from the two actors and save them into a new actor with a new
        /// canonical actor id. It then returns the new actor id.
        /// This method will merge all non-set properties (inverse functional properties and name)
        /// of newActor into a new actor.  Then it will combine all information (names, inverseFunctionalProperties)
        /// from all of the actors in the group and combine them into a canonical actor.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="newActor"></param>
        /// <returns></returns>
        public String AddActor(TCAPIContext ctx, Actor newActor)
        {
            // The context is checked before the null actor check, so a bad context fails even when
            // newActor is null.
            ValidateTCAPIContextArgument(ctx);

            if (newActor == null)
            {
                return null;
            }

            // An actor that already carries an internal id is taken as canonical and returned
            // without any lookup, merge or permission check.
            if (!string.IsNullOrEmpty(newActor.__InternalId))
            {
                return newActor.__InternalId;
            }

            List<KeyValuePairSupport<string, Object>> knownInverseFunctionalProperties = newActor.__InverseFunctionalProperties;

            List<KeyValuePairSupport<string, object>> boundInverseFunctionalProperties = new List<KeyValuePairSupport<string, object>>();

            Set<string> actorIds = new Set<string>();
            Actor mergedActor = Actor.Copy(newActor);
            List<Actor> actorsToUpdate = new List<Actor>();

            // Each inverse functional property either matches a stored actor or is unbound.
            // Unbound ones are saved later against whichever canonical id results. Several
            // properties that match the same actor cause only one read and one permission check,
            // because actorIds is a set.
            foreach (KeyValuePairSupport<string, object> prop in knownInverseFunctionalProperties)
            {
                //find an id for each inverse functional property
                string actorId = GetActorId(prop.Key, prop.Value);

                if (actorId == null)
                {
                    boundInverseFunctionalProperties.Add(prop);
                }
                else if (!actorIds.Contains(actorId))
                {
                    Actor existingActor = GetActor(actorId);

                    // The asserter must be allowed to write every existing actor it would merge.
                    // One refusal aborts the whole call before anything is written.
                    if (!Integration.Implementation.TinCanAllowActorWrite(ctx.UpConvert(),
                                                                          existingActor.UpConvert()))
                    {
                        string actorJSON = JsonConverter.SerializeToJSON(existingActor);
                        string mesg = "Asserter cannot redefine actor " + actorJSON;
                        throw new ForbiddenException(mesg);
                    }
                    
                    actorsToUpdate.Add(existingActor);
                    mergedActor.Merge(existingActor);
                    actorIds.Add(actorId);
                }
            }

            // With exactly one match the existing canonical id is kept. Writes happen only if
            // there are new properties or the name counts changed. Otherwise the call reads but
            // saves nothing.
            if (actorIds.Count == 1)
            {
                // we are either updating or doing nothing.  We do not change the canonical actor
                // when it wasn't asserted.
                string canonicalActorId = CommonFunctions.GetNextElement(actorIds.GetEnumerator());
                mergedActor.__InternalId = canonicalActorId;
                Actor existingActor = actorsToUpdate[0];

                // Only the counts of the name arrays are compared. A change of values with the
                // same count is not saved.
                if ((boundInverseFunctionalProperties.Count > 0) || HasDifferentNumberOfNormalProperties(mergedActor, existingActor))
                {

                    if (!Integration.Implementation.TinCanAllowActorWrite(ctx.UpConvert(),
                                                                          mergedActor.UpConvert()))
                    {
                        string actorJSON = JsonConverter.SerializeToJSON(newActor);
                        string mesg = "Asserter cannot add actor " + actorJSON;
                        throw new ForbiddenException(mesg);
                    }

                    // Properties are saved before the object, so a failure between the two saves
                    // leaves lookups pointing at the unchanged old object.
                    if (boundInverseFunctionalProperties.Count > 0)
                    {
                        Logger.InfoFormat("Saving new properties for actor {0}", canonicalActorId);
                        SaveActorProperties(canonicalActorId, boundInverseFunctionalProperties);
                    }
                    Logger.InfoFormat("Updating actor object for actor {0}", canonicalActorId);
                    SaveActorObject(mergedActor);
                }

                return canonicalActorId;
            }

 	        // Reached with zero matches, giving a new actor, or with two or more, meaning a merge
 	        // under a new id. In both cases the merged actor is checked against the asserter
 	        // before anything is stored.
 	        if (!Integration.Implementation.TinCanAllowActorWrite(ctx.UpConvert(), mergedActor.UpConvert()))
	            {
 		            string actorJSON = JsonConverter.SerializeToJSON(newActor);		
		            string mesg = "Asserter cannot add actor " + actorJSON;
 		            throw new ForbiddenException(mesg);
	            }	

            // A merge always gets a fresh GUID rather than reusing one of the old ids. The old ids
            // survive only as alias rows.
            string newCanonicalActorId = Guid.NewGuid().ToString();
            var oldActorIds = actorIds.ToArray(typeof(string)) as string[];
            mergedActor.__InternalId = newCanonicalActorId;
            Logger.DebugFormat("Adding actor with id {0}", newCanonicalActorId);
            // The object is saved before the properties are reassigned, so the new id already
            // resolves to an object when lookups start to point at it.
            SaveActorObject(mergedActor);

            if (oldActorIds.Length > 0)
            {
                Logger.InfoFormat("Merging previous actors({0}) to new actor {1}", 
                    string.Join(",", actorIds.ToArray(typeof(string)) as string[]), newCanonicalActorId);
                // Moves every property row of the old actors, aliases included, to the new id. For
                // example, merging actors A and B into C makes A's and B's email rows point to C.
                ReassignActorProperties(oldActorIds, newCanonicalActorId);
            }

            // Each old id becomes an "alias" row of the new actor, so GetRootActorId(oldId)
            // resolves to the new id.
            foreach (var oldActorId in oldActorIds)
            {
                boundInverseFunctionalProperties.Add(new KeyValuePairSupport<string, object>("alias",
                                                                                           oldActorId));
            }
            
            SaveActorProperties(newCanonicalActorId, boundInverseFunctionalProperties);
            return newCanonicalActorId;
            
        }

        /// <summary>
        /// Get the canonical actor.
        /// </summary>
        /// <param name="actorId"></param>
        /// <returns></returns>
        public Actor GetActor(string actorId)
        {
            // A null or empty id gives null. An unknown id throws InvalidArgumentException.
            if (string.IsNullOrEmpty(actorId))
                return  null;

            string errMsg;
            // Aliases are resolved first, so a merged-away id still loads the current object.
            string rootActorId = GetRootActorId(actorId);
            var value = ObjectStore.get(ObjectKeyMapper.ActorObjectKey(rootActorId));
            if (value == null)
            {
                errMsg = "Actor not found: " + actorId;
                throw new InvalidArgumentException(errMsg);
            }

            Actor actor = (Actor) JsonConverter.DeserializeJSON((string) value, typeof (Actor));
            
            // The stored JSON is not trusted for the id. The root id is set after loading, so
            // callers always see the canonical id.
            actor.__InternalId = rootActorId;
            return actor;
        }

        /// <summary>
        /// For the V09 version of this API, this is equivalent to AddActor, which will
        /// get added it and update any actors that match.
        /// </summary>
        public string AddAuthority(TCAPIContext ctx, Actor asserter)
        {
            // A group asserter is stored as two actors, and its authority id is "appId:userId".
            // GetAuthority splits on ':' to reverse this.
            if (asserter is Group) {
                var group = new AuthorityGroup(asserter);
                string appId = this.AddActor(ctx, group.Application);
                string userId = this.AddActor(ctx, group.User);
                return appId + ":" + userId;
            }
            else {
                return this.AddActor(ctx, asserter);
            }
        }

        public Actor GetAuthority(string asserterId)
        {
            if (asserterId == null)
                return null;
            else if (asserterId.Contains(":")) {
                // Assumes exactly two ids. GetActors omits missing actors, so the indexers throw
                // KeyNotFoundException if either id is unknown.
                String[] ids = asserterId.Split(':');
                Group group = new Group();
                group.Member = new Actor[2];
                IDictionary<string, Actor> actors = this.GetActors(new Set<String>(ids));
                group.Member[0] = actors[ids[0]];
                group.Member[1] = actors[ids[1]];
                return group;
            }
            else
                return this.GetActor(asserterId);

        }

        /// <summary>
        /// Set of all actorids that match the supplied actor with the original
        /// actorId returned as the last element in the returned array.
        /// </summary>
        public string[] GetAuthorityAliases(Actor asserter)
        {
            if (asserter == null)
                return null;
            else if (asserter is Group) {
                // Every combination of application alias and user alias is produced. For example,
                // 2 app ids and 3 user ids give 6 "app:user" strings.
                Set<String> identifiers = new Set<String>();
                var group = new AuthorityGroup(asserter);
                string[] appIdAliases = GetInternalIdAliases(group.Application);
                string[] userIdAliases = GetInternalIdAliases(group.User);
                if (appIdAliases == null || userIdAliases == null)
                    return null;
                foreach (var appIdAlias in appIdAliases)
                    foreach (var userIdAlias in userIdAliases)
                        identifiers.Add(appIdAlias + ":" + userIdAlias);
                return identifiers.ToArray(typeof(string)) as string[];
            }
            else
                return this.GetInternalIdAliases(asserter);
            
        }


        /// <summary>
        /// Get the root actorId for actorId if one exists, otherwise return actorId.
        /// </summary>
        /// <param name="actorId"></param>
        public string GetRootActorId(string actorId)
        {
            // Looks up only one level of "alias". After a merge all aliases are reassigned to the
            // newest id, so a single hop is enough.
            string rootActorId = GetActorId("alias", actorId);
            return rootActorId ?? actorId;
        }

        #region private helper methods for ActorStorage

        /// <summary>
        /// Save the actor into the database.
        /// The actor must have its actor_id set to a valid canonical actor id
        /// </summary>
        /// <param name="actor">Actor to save</param>
        private void SaveActorObject(Actor actor)
        {
            ObjectStore.set(ObjectKeyMapper.ActorObjectKey(actor.__InternalId), JsonConverter.SerializeToJSON(actor));
        }


        /// <summary>
        /// The '|' separator keeps distinct pairs apart. For example, ("ab","c") hashes "ab|c" and
        /// ("a","bc") hashes "a|bc".
        /// </summary>
        public static string GetKeyValHash(string key, string val) {
            return EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(key + '|' + val));
        }

        /// <summary>
        /// Given this partial actor, return the canonical actor Id or
        /// null if no actorId was determinable.
        /// </summary>
        /// <param name="partialActor"></param>
        /// <returns></returns>
        public string GetActorId(Actor partialActor) {
            // An internal id takes precedence. Otherwise the first property that matches wins, in
            // list order.
            if (!string.IsNullOrEmpty(partialActor.__InternalId))
                return partialActor.__InternalId;

            foreach (var prop in partialActor.__InverseFunctionalProperties) {
                string id = GetActorId(prop.Key, prop.Value);
                if (id != null) {
                    return id;
                }
            }
            return null;
        }

        /// <summary>
        /// Return all actorIds associated with this actor including both
        /// canonical and aliased actor ids.
        /// </summary>
        /// <param name="partialActor">partial actor</param>
        public string[] GetInternalIdAliases(Actor partialActor)
        {
            string actorId = GetActorId(partialActor);
            if (actorId == null)
                return null;
            // Lists the alias rows stored under the actor and puts the given id last. With two
            // alias rows the array has length 3.
            return GetInternalIdAliases(GetActorId(partialActor));
        }

        public string[] GetInternalIdAliases(string actorId)
        {
            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new EngineSPParam("actor_id", actorId));
            spParams.Add(new EngineSPParam("key", "alias"));
            DbRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.ACTOR_PROPERTIES_TABLE, spParams);
            string[] aliases = new string[rows.Length + 1];
            for (int i = 0; i < rows.Length; i++) {
                aliases[i] = rows[i].GetString("value");
            }
            aliases[aliases.Length - 1] = actorId;
            return aliases;

        }



        /// <summary>
        /// Non-string values are hashed as JSON, and this must match SaveActorProperties exactly or
        /// saved properties can never be found again.
        /// </summary>
        private string GetActorId(string propertyName, object propertyValue)
        {
            string propValueString = propertyValue.ToString();
            if (propertyValue.GetType() != typeof(string))
            {
                // serialize propertyValue to JSON
                propValueString = JsonConverter.SerializeToJSON(propertyValue);
            }

            string keyValHash = GetKeyValHash(propertyName, propValueString);

            // check if the link is in the cache first
            string actorId = (string)Cache.get(keyValHash);
            if (actorId != null)
            {
                return actorId;
            }

            // check the actor_properties
            List<SPParam> spParams = new List<SPParam>();
            // The hash is stored as bytes in the table but used as hex text in the cache.
            spParams.Add(new EngineSPParam("key_val_hash", EncryptUtils.ConvertHexStringToData(keyValHash)));

            List<string> columns = new List<string>(new[] {
                "actor_id"
            });
            DbRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.ACTOR_PROPERTIES_TABLE, columns, spParams);
            if (rows.Length < 1)
            {
                // We didn't find the link in the actor_properties table, so return null
                return null;
            }
            else
            {
                // return the actors id
                return rows[0].GetUuidString("actor_id");
            }
        }

        private void SaveActorProperties(string actorId, List<KeyValuePairSupport<string, object>> props)
        {
            ISimpleDataBatcher batcher = SimpleDataHelper.GetDataBatcher();
            foreach (var prop in props)
            {
                // Serialized the same way as in GetActorId, so the hashes line up.
                string propValueString = prop.Value.ToString();
                if (prop.Value.GetType() != typeof(string))
                {
                    // serialize prop.value to JSON
                    propValueString = JsonConverter.SerializeToJSON(prop.Value);
                }

                string keyValHash = GetKeyValHash(prop.Key, propValueString);

                List<SPParam> spParams = new List<SPParam>();
                spParams.Add(new EngineSPParam("actor_id", actorId));
                spParams.Add(new EngineSPParam("key", prop.Key));
                spParams.Add(new SPParam("value", propValueString, SPParamType.VARCHAR));
                spParams.Add(new EngineSPParam("key_val_hash", EncryptUtils.ConvertHexStringToData(keyValHash)));
                TinCanUtils.PutTable(SimpleDataHelper, TinCanConstants.ACTOR_PROPERTIES_TABLE, spParams, batcher);
                // The cache is set before the batch commits, so a failed commit can leave cache
                // entries that have no row behind them.
                Cache.set(keyValHash, actorId);
            }
            SimpleDataHelper.CompleteBatchTransactions(batcher);
        }

        /// <summary>
        /// For each one of the actors found in the database, update their
        /// row in the actor_properties table to have the passed in actorId.
        /// This also updates the caches.
        /// NOTE: The old actor objects still need to be deleted otherwise they can
        /// be accessed directly by a api call.
        /// </summary>
        /// <param name="oldActorIds"></param>
        /// <param name="newActorId"></param>
        private void ReassignActorProperties(string[] oldActorIds, string newActorId)
        {
            if (oldActorIds == null || oldActorIds.Length < 1)
                return;

            List<SPParam> spParams = new List<SPParam>();
            spParams.Add(new OperatingSPParam("actor_id", CommonFunctions.StringArrayToBytes(oldActorIds), OperatingParamType.IN));

            List<SPParam> reassignedActors = new List<SPParam>();
            reassignedActors.Add(new EngineSPParam("actor_id", newActorId));
            ISimpleDataBatcher batcher = SimpleDataHelper.GetDataBatcher();
            TinCanUtils.UpdateTable(SimpleDataHelper, TinCanConstants.ACTOR_PROPERTIES_TABLE, reassignedActors, spParams);
            SimpleDataHelper.CompleteBatchTransactions(batcher);
            // Rows that moved to the new id must have their cache entries re-pointed, or a lookup
            // by hash would still return an old id.
            if (CacheAvailable)
            {
                // Update the cache
                List<String> columns = new List<String>();
                columns.Add("key");
                columns.Add("value");
                DbRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.ACTOR_PROPERTIES_TABLE, columns, reassignedActors);
                foreach (var row in rows)
                {
                    Cache.set(GetKeyValHash(row.GetString("key"), row.GetString("value")), newActorId);
                }
            }
        }


        /// <summary>
        /// Returns true if the actor1 and actor2 have different numbers of normal properties ("name" is the normal property)
        /// </summary>
        private bool HasDifferentNumberOfNormalProperties(Actor actor1, Actor actor2)
        {
            //are there a diff num of names?
            if (!safeArrayLengthCompare(actor1.Name, actor2.Name))
            {
                return true;
            }

            // The Person-specific name lists are compared only when actor1 is a Person. A Person
            // in actor2 alone counts as equal.
            if (actor1 is Person)
            {
                //actor1 is a person, check to see if actor2 is a person
                var person2 = actor2 as Person;
                if (person2 == null)
                {
                    return true;
                }

                bool checkResult = safeArrayLengthCompare(((Person)actor1).FamilyName, person2.FamilyName) &&
                                   safeArrayLengthCompare(((Person)actor1).GivenName, person2.GivenName) &&
                                   safeArrayLengthCompare(((Person)actor1).FirstName, person2.FirstName) &&
                                   safeArrayLengthCompare(((Person)actor1).LastName, person2.LastName);
                if (!checkResult)
                {
                    return true;
                }
            }

            //actor1 and actor2 apparently have equiv normal properties

            return false;
        }

        /// <summary>
        /// Two nulls count as equal length. Null against an empty array counts as different.
        /// </summary>
        private bool safeArrayLengthCompare<T>(T[] array1, T[] array2)
        {
            //if they're both null, return true
            if (array1 == null && array2 == null)
            {
                return true;
            }

            //if one is null, then they're not the same length
            if ((array1 == null) || (array2 == null))
            {
                return false;
            }

            return array1.Length == array2.Length;
        }

        #endregion
    }
}
