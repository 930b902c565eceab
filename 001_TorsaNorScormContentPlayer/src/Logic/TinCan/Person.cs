/*
 * Models an xAPI-style person that can hold several values for each identifier kind (names,
 * mailbox IRIs, mailbox hashes, OpenIDs, accounts), gathered by merging actors in through
 * AddPersona. Setters normalize and validate each array and clear a cached list of key/value
 * identifying pairs. The __InverseFunctionalProperties getter rebuilds that list on demand from
 * the four identifier arrays. IncludesPersona, Validate and GetInternalIds all read the rebuilt
 * list, so a change made through a setter is seen by their next call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    public class Person {
        /// <summary>
        /// Keys stored in the identifying pairs; mbox_sha1sum_key is also compared against in
        /// AddInverseFunctionalProperties to decide when a value is lowercased.
        /// </summary>
        private const string account_key = "account";
        private const string mbox_key = "mbox";
        private const string mbox_sha1sum_key = "mbox_sha1sum";
        private const string openid_key = "openid";

        protected static readonly string OBJECT_TYPE = "Person";

        private string[] name;
        private string[] mbox;
        private string[] mbox_sha1sum;
        private string[] openid;
        private AgentAccount[] account;
        /// <summary>
        /// Lazy cache of identifying pairs: null means stale, and each setter below resets it to
        /// null so the getter rebuilds it.
        /// </summary>
        private List<KeyValuePairSupport<string, object>> __inverseFunctionalProperties;
        /// <summary>
        /// Each instance starts with a fresh context; the copy constructor does not copy it, so a
        /// copy gets its own new context.
        /// </summary>
        private AuthorizationContext __authorizationContext = new AuthorizationContext();

        public Person() { }

        //Copy constructor
        protected Person(Person source) {
            // Assigns through the setters rather than the fields, so mailbox values and accounts
            // are validated again and the pair cache is cleared. Clone copies each array but
            // shares the element objects.
            Name = cloneArray(source.Name);
            Mbox = cloneArray(source.Mbox);
            Mbox_sha1sum = cloneArray(source.Mbox_sha1sum);
            Openid = cloneArray(source.Openid);
            Account = cloneArray(source.Account);
        }

        /// <summary>
        /// Each non-null identifier on the actor is merged into the matching array, with duplicates
        /// dropped; an actor with only a name adds no identifying pair.
        /// </summary>
        public virtual void AddPersona(Actor persona) {
            if (persona.Name != null) {
                Name = mergeArrays(this.name, new string[] { persona.Name });
            }
            if (persona.Mbox != null) {
                Mbox = mergeArrays(this.mbox, new string[] { persona.Mbox });
            }
            if (persona.Mbox_sha1sum != null) {
                Mbox_sha1sum = mergeArrays(this.mbox_sha1sum, new string[] { persona.Mbox_sha1sum });
            }
            if (persona.Openid != null) {
                Openid = mergeArrays(this.openid, new string[] { persona.Openid });
            }
            if (persona.Account != null) {
                // Accounts pass the explicit element type so the merged array is built as
                // AgentAccount[] rather than string[].
                Account = mergeArrays(this.account, new AgentAccount[] { persona.Account }, typeof(AgentAccount));
            }
        }

        /// <summary>
        /// True when the actor's single identifying pair matches any of this person's pairs on both
        /// key and value by Object.Equals. This person's mailbox, hash and OpenID values are
        /// compared as stored, which is lowercased by the setters.
        /// </summary>
        public virtual bool IncludesPersona(Actor persona) {
            KeyValuePairSupport<string, object> personaIFP = persona.__InverseFunctionalProperty;
            foreach (KeyValuePairSupport<string, object> IFP in __InverseFunctionalProperties) {
                if (Object.Equals(IFP.Key, personaIFP.Key) && Object.Equals(IFP.Value, personaIFP.Value)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shallow copy: null stays null, otherwise a new array holding the same element
        /// references.
        /// </summary>
        protected T[] cloneArray<T>(T[] src) {
            if (src == null) {
                return null;
            }
            return (T[])src.Clone();
        }

        /// <summary>
        /// String-array overload; the element type passed on decides the runtime type of the
        /// returned array.
        /// </summary>
        protected T[] mergeArrays<T>(T[] latest, T[] existing) {
            return mergeArrays(latest, existing, typeof(string));
        }

        /// <summary>
        /// Unions two arrays through a Hashtable, so duplicates and null elements drop out and the
        /// output order follows the Hashtable rather than the inputs. When latest is null, existing
        /// is returned unchanged, even if it is null too.
        /// </summary>
        protected T[] mergeArrays<T>(T[] latest, T[] existing, Type arrayType) {
            if (latest == null) {
                return existing;
            }

            Hashtable merged = new Hashtable();

            foreach (T l in latest) {
                if (l != null) {
                    merged[l] = true;
                }
            }

            if(existing != null) {
                int existingCount = 0;
                foreach (T e in existing) {
                    if (e != null) {
                        existingCount++;
                        merged[e] = true;
                    }
                }

                // Shortcut that returns latest itself. For latest [a,b] and existing [b,a], merged
                // holds 2 keys, existingCount is 2 and both lengths are 2, so no new array is
                // built.
                if(latest.Length == existing.Length && existingCount == merged.Count) {
                    return latest;
                }
            }
            
            ICollection keys = merged.Keys;
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
            foreach (T key in keys) {
                arrayList.Add(key);
            }
            // The ToArray element type must match T for the cast to succeed; any non-string type
            // is built as AgentAccount[].
            if(arrayType == typeof(string)) {
                return (T[])arrayList.ToArray(typeof(string));
            }
            return (T[])arrayList.ToArray(typeof(AgentAccount));
        }

        /// <summary>
        /// Appends one pair per element under the given key, lowercasing hash values again here; a
        /// pair the list already contains, as judged by Contains, is not added twice. The cache
        /// list must already exist, and the __InverseFunctionalProperties getter creates it before
        /// calling in.
        /// </summary>
        protected void AddInverseFunctionalProperties<T>(String key, T[] items) {
            if (items != null && items.Length > 0) {
                object o;
                object value;
                KeyValuePairSupport<string, object> kvp;
                foreach (T item in items) {
                    o = item;
                    value = o;
                    if (key == mbox_sha1sum_key) {
                        value = ((string)value).ToLowerInvariant();
                    }
                    kvp = new KeyValuePairSupport<string, object>(key, value);
                    if (!__inverseFunctionalProperties.Contains(kvp)) {
                        __inverseFunctionalProperties.Add(kvp);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the pair list in a fixed order: accounts, mailboxes, mailbox hashes, then OpenIDs.
        /// Names are never included.
        /// </summary>
        protected virtual void AddInverseFunctionalProperties() {
            this.AddInverseFunctionalProperties(account_key, this.Account);
            this.AddInverseFunctionalProperties(mbox_key, this.Mbox);
            this.AddInverseFunctionalProperties(mbox_sha1sum_key, this.Mbox_sha1sum);
            this.AddInverseFunctionalProperties(openid_key, this.Openid);
        }

        /// <summary>
        /// Fails when none of the four identifier arrays holds a value, so a person with only names
        /// is rejected.
        /// </summary>
        public virtual void Validate() {
            if (__InverseFunctionalProperties.Count == 0) {
                throw new ValidationException("No identifying properties found for given actor");
            }
        }

        #region Properties
        public string ObjectType {
            get { return OBJECT_TYPE; }
            // Read from JSON and discarded: the class decides the type (and the serializer writes only members it can set).
            private set { }
        }

        public string[] Name {
            get {
                return name;
            }
            set {
                name = value;
                this.__inverseFunctionalProperties = null;
            }
        }

        public string[] Mbox {
            get {
                return mbox;
            }
            set {
                // Lowercases first, then checks every element as a mailto IRI. The first bad value
                // throws before the field is assigned, so the old value and cache stay as they
                // were.
                string[] lcMbox = CommonFunctions.ArrayToLower(value);
                if(lcMbox != null) {
                    foreach(string s in lcMbox) {
                        if(!ValidationHelper.IsValidMailtoIRI(s)) {
                            throw new InvalidArgumentException("Mbox value " + s + " is not a valid mailto IRI");
                        }
                    }
                }

                mbox = lcMbox;
                this.__inverseFunctionalProperties = null;
            }
        }

        public string[] Mbox_sha1sum {
            get {
                return mbox_sha1sum;
            }
            set {
                mbox_sha1sum = CommonFunctions.ArrayToLower(value);
                this.__inverseFunctionalProperties = null;
            }
        }

        public string[] Openid {
            get {
                return openid;
            }
            set {
                openid = CommonFunctions.ArrayToLower(value);
                this.__inverseFunctionalProperties = null;
            }
        }

        public AgentAccount[] Account {
            get {
                return account;
            }
            set {
                if (value != null) {
                    foreach (AgentAccount account in value) {
                        // Each account is validated before assignment; a failure throws and leaves
                        // the previous accounts in place.
                        account.Validate();
                    }
                }
                account = value;
                this.__inverseFunctionalProperties = null;
            }
        }

        public List<KeyValuePairSupport<string, object>> __InverseFunctionalProperties {
            get {
                // The list is rebuilt only here. It is assigned before filling because the filling
                // overload adds to this field.
                if (__inverseFunctionalProperties == null) {
                    this.__inverseFunctionalProperties = new List<KeyValuePairSupport<string, object>>();
                    this.AddInverseFunctionalProperties();
                }
                return __inverseFunctionalProperties;
            }
        }

        public AuthorizationContext __AuthorizationContext {
            get { return __authorizationContext; }
            set { __authorizationContext = value; }
        }
        #endregion

        /// <summary>
        /// Derives one id per identifying pair as the hex SHA-1 of "key:value"; for key mbox and
        /// value v the hashed text is "mbox:v". Equal pairs give equal ids, and the set keeps a
        /// single copy.
        /// </summary>
        public Set<String> GetInternalIds()
        {
            Set<String> result = new Set<String>();
            List<KeyValuePairSupport<string, object>> ifps = this.__InverseFunctionalProperties;
            if(ifps != null && ifps.Count > 0)
            {
                foreach(KeyValuePairSupport<string, object> ifp in ifps)
                {   
                    // Convert non-string values to a string before generating a checksum
                    string value = ifp.Value is string ? (string) ifp.Value :
                                   TinCanJsonConverter.Instance.SerializeToJSON(ifp.Value);

                    byte[] bytes =
                        EncryptUtils.GetSha1Hash(ifp.Key + ":" + value);
                    result.Add(EncryptUtils.ConvertDataToHexString(bytes));
                }
            }
            return result;
        }
    }
}
