/*
 * Collects actors so that actors sharing any inverse functional property (IFI) end up as one. Each
 * IFI key points to an actor. Add first widens the new actor's IFI list through the actors already
 * stored, merges each matching stored actor into the new one, and then points every key at the new
 * actor. Get looks an actor up by its IFIs without merging. Actors builds a list without repeats
 * on first read and caches it until the next Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    public class ActorList
    {
        Dictionary<KeyValuePairSupport<String, object>, Actor> actors = new Dictionary<KeyValuePairSupport<String, object>, Actor>();

        /// <summary>
        /// Null means the cached list is stale and must be rebuilt by the Actors getter.
        /// </summary>
        List<Actor> uniqueActors = null;

        public Actor Add(Actor actor)
        {
            if (actor == null)
            {
                // A null actor changes nothing, and the cache is kept.
                return null;
            }
            // Any Add can change the key map, so the cached unique list is dropped.
            uniqueActors = null;
            List<KeyValuePairSupport<String, object>> inverseFunProps = actor.__InverseFunctionalProperties;
            // Extends the IFI list returned by the property with every key reachable through
            // stored actors. Example: stored A has keys m and a, and new B has only m. The list
            // grows to m and a, both keys then point to B, and B has merged A.
            getAllInverseFunctionalProps(inverseFunProps);
            foreach (KeyValuePairSupport<String, object> instanceType in inverseFunProps)
            {
                if (actors.ContainsKey(instanceType))
                {
                    Actor currentActor = actors[instanceType];
                    actor.Merge(currentActor);
                    if (!string.IsNullOrEmpty(currentActor.__InternalId))
                    {
                        // If several stored actors match, the internal id of the last one with a
                        // non-empty id in key order wins.
                        actor.__InternalId = currentActor.__InternalId;
                    }
                }
                // Runs for every key, new or not, so afterwards each of the actor's keys points to
                // this actor.
                actors[instanceType] = actor;
            }

            return actor;
        }

        /**
        * Matches an actor based on IFI. Does NOT check name to
        * ensure the same Inverse Function value is never matched
        * to more than one name.
        * 
        * If found, returns the existing Actor. If not, returns null
        */
        public Actor Get(Actor actor)
        {
            // The first stored actor found, in the order of the given actor's IFIs, is returned.
            // Unlike Add, this does not follow keys through other actors.
            foreach (KeyValuePairSupport<String, object> instanceType in actor.__InverseFunctionalProperties)
            {
                if (actors.ContainsKey(instanceType))
                {
                    Actor foundActor = actors[instanceType];
                    return foundActor;
                }
            }
            return null;
        }

        public ICollection<Actor> Actors
        {
            get
            {
                if (null == uniqueActors)
                {
                    uniqueActors = new List<Actor>();
                    Hashtable returnedIds = new Hashtable();
                    // Values holds one entry per key, so the same actor can appear several times.
                    // An actor counts if its first IFI has not been returned yet; the walk stops
                    // at the first key already seen. Example: B under keys m and a is kept once,
                    // because the second entry stops at m. An actor with no IFIs is never listed.
                    foreach (Actor actor in actors.Values)
                    {
                        bool isUnique = false;
                        List<KeyValuePairSupport<String, object>> ifiList = actor.__InverseFunctionalProperties;
                        foreach (KeyValuePairSupport<String, object> ifi in ifiList)
                        {
                            if (returnedIds.Contains(ifi))
                            {
                                break;
                            }
                            isUnique = true;
                            returnedIds.Add(ifi, 0);
                        }
                        if (isUnique)
                        {
                            uniqueActors.Add(actor);
                        }
                    }
                }
                return uniqueActors;
            }
        }

        //Get all the ifi properties for this agent
        //by iterating through flattened agent structure if present
        void getAllInverseFunctionalProps(List<KeyValuePairSupport<String, object>> propList)
        {
            // The loop walks a copy because the recursive call adds to propList, and changing a
            // List while a foreach runs over it throws InvalidOperationException.
            List<KeyValuePairSupport<String, object>> startList = new List<KeyValuePairSupport<String, object>>();
            foreach (KeyValuePairSupport<String, object> kvp in propList)
            {
                startList.Add(kvp);
            }
            foreach (KeyValuePairSupport<String, object> start in startList)
            {
                getAllInverseFunctionalProps(propList, start);
            }
        }

        //Get all the ifi properties for this agent by
        //iterating through the flattened agent structure based
        //on a given start property
        void getAllInverseFunctionalProps(List<KeyValuePairSupport<String, object>> propList, KeyValuePairSupport<String, object> searchProp)
        {
            // Each key is added before it is recursed on, and keys already in the list are
            // skipped, so cycles between actors end and recursion depth is bounded by the number
            // of distinct keys.
            if(actors.ContainsKey(searchProp)){
                Actor a = actors[searchProp];
                foreach (KeyValuePairSupport<String, object> kvp in a.__InverseFunctionalProperties)
                {
                    if (!propList.Contains(kvp))
                    {
                        propList.Add(kvp);
                        getAllInverseFunctionalProps(propList, kvp);
                    }
                }
            }

        }
    }
}
