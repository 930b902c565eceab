/*
 * Models an xAPI agent and derives the ids it is stored under. Setters turn empty strings into
 * null and lower-case mbox_sha1sum. __InverseFunctionalProperties lists the set identifiers in a
 * fixed order, lower-casing mbox and openid; its first entry is what GetInternalId hashes and what
 * StripToId keeps. GetInternalIds hashes every entry, while GetInternalId(true) recomputes an
 * account id with its JSON members reversed. Merge fills gaps from another actor, Copy duplicates
 * one, and Validate checks the declared object type and the identifiers.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// An xAPI agent (and the base of Group): a name and the inverse functional properties
    /// (mbox, mbox_sha1sum, openid, account) that identify it. The internal id of an actor is the
    /// SHA-1 of "key:value" of its identifying property, the same id Person gives for that value.
    /// </summary>
    public class Actor : StatementTarget, IValidatable
    {
        public static readonly string OBJECT_TYPE = "Agent";

        private const string account_key = "account";
        private const string mbox_key = "mbox";
        private const string mbox_sha1sum_key = "mbox_sha1sum";
        private const string openid_key = "openid";

        /// <summary>
        /// Holds the objectType the actor was given, or null when none was; Validate compares it
        /// with ObjectType.
        /// </summary>
        private string _dummyObjectType;
        private string mbox;
        private string mbox_sha1sum;
        private string openid;
        private AgentAccount account;
        /// <summary>
        /// Each new actor starts with its own empty context, but the copy constructor shares the
        /// source's context object.
        /// </summary>
        private AuthorizationContext __authorizationContext = new AuthorizationContext();

        public Actor() { }

        protected Actor(Actor source)
        {
            Name = source.Name;
            mbox = source.mbox;
            mbox_sha1sum = source.mbox_sha1sum;
            openid = source.openid;
            // A new AgentAccount is built from the source's, so the copy holds a different account
            // object from the source.
            account = source.account == null ? null : new AgentAccount(source.account);
            _dummyObjectType = source._dummyObjectType;
            __authorizationContext = source.__authorizationContext;
        }

        #region Properties

        public virtual string ObjectType
        {
            get { return OBJECT_TYPE; }
            // The value is kept only so that Validate can refuse a wrong object type.
            set { _dummyObjectType = value; }
        }

        protected string DeclaredObjectType
        {
            get { return _dummyObjectType; }
        }

        public string Name { get; set; }

        public string Mbox
        {
            get { return mbox; }
            set { mbox = string.IsNullOrEmpty(value) ? null : value; }
        }

        public string Mbox_sha1sum
        {
            get { return mbox_sha1sum; }
            // Lower-cased on the way in, so a hash written in either case gives the same stored
            // value and id.
            set { mbox_sha1sum = string.IsNullOrEmpty(value) ? null : value.ToLowerInvariant(); }
        }

        public string Openid
        {
            get { return openid; }
            set { openid = string.IsNullOrEmpty(value) ? null : value; }
        }

        public AgentAccount Account
        {
            get { return account; }
            set { account = value; }
        }

        /// <summary>
        /// The identifying (key, value) pairs set on this actor, in the order account, mbox,
        /// mbox_sha1sum, openid.
        /// </summary>
        public List<KeyValuePairSupport<string, object>> __InverseFunctionalProperties
        {
            get
            {
                var ifps = new List<KeyValuePairSupport<string, object>>();
                // The order is fixed, so two actors with the same identifiers list them in the
                // same positions, which Equals relies on. Account comes first and so wins as the
                // identifying property.
                if (account != null)
                {
                    ifps.Add(new KeyValuePairSupport<string, object>(account_key, account));
                }
                if (mbox != null)
                {
                    // mbox and openid are lower-cased only here, so the stored fields keep their
                    // case while ids and comparisons ignore it.
                    ifps.Add(new KeyValuePairSupport<string, object>(mbox_key, mbox.ToLowerInvariant()));
                }
                if (mbox_sha1sum != null)
                {
                    ifps.Add(new KeyValuePairSupport<string, object>(mbox_sha1sum_key, mbox_sha1sum));
                }
                if (openid != null)
                {
                    ifps.Add(new KeyValuePairSupport<string, object>(openid_key, openid.ToLowerInvariant()));
                }
                return ifps;
            }
        }

        /// <summary>
        /// The first identifying pair, or null when the actor has none.
        /// </summary>
        public KeyValuePairSupport<string, object> __InverseFunctionalProperty
        {
            get
            {
                var ifps = __InverseFunctionalProperties;
                return ifps.Count > 0 ? ifps[0] : null;
            }
        }

        public string __InternalId
        {
            get { return GetInternalId(); }
        }

        public AuthorizationContext __AuthorizationContext
        {
            get { return __authorizationContext; }
            set { __authorizationContext = value; }
        }

        #endregion

        #region Ids

        protected static string HashIdentifyingProperty(KeyValuePairSupport<string, object> ifp)
        {
            string value = ifp.Value is string ? (string)ifp.Value :
                TinCanJsonConverter.Instance.SerializeToJSON(ifp.Value);
            return EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(ifp.Key + ":" + value));
        }

        /// <summary>
        /// The id of the actor's identifying property; an actor without one has no id.
        /// </summary>
        public virtual string GetInternalId()
        {
            var ifp = __InverseFunctionalProperty;
            if (ifp == null)
            {
                // An actor must have at least one identifier to get an id; Validate enforces the
                // same rule.
                throw new InvalidArgumentException("Actor has no identifying properties");
            }
            return HashIdentifyingProperty(ifp);
        }

        /// <summary>
        /// With reverseSerialization, the id an object-valued identifying property (an account) got
        /// when its members were written in the other order; older rows may carry it.
        /// </summary>
        public virtual string GetInternalId(bool reverseSerialization)
        {
            var ifp = __InverseFunctionalProperty;
            // String-valued identifiers have no member order, so they, a false flag and a missing
            // identifier all fall back to the normal id.
            if (!reverseSerialization || ifp == null || ifp.Value is string)
            {
                return GetInternalId();
            }
            var json = Newtonsoft.Json.Linq.JObject.Parse(TinCanJsonConverter.Instance.SerializeToJSON(ifp.Value));
            var reversed = new Newtonsoft.Json.Linq.JObject();
            // Only the top-level members are reversed: JSON {a:..., b:...} is hashed as {b:...,
            // a:...}, with no whitespace.
            var properties = new List<Newtonsoft.Json.Linq.JProperty>(json.Properties());
            properties.Reverse();
            foreach (var property in properties)
            {
                reversed.Add(property.Name, property.Value);
            }
            string value = reversed.ToString(Newtonsoft.Json.Formatting.None);
            return EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(ifp.Key + ":" + value));
        }

        /// <summary>
        /// One id for each identifying property set on the actor.
        /// </summary>
        public virtual Set<string> GetInternalIds()
        {
            var result = new Set<string>();
            // Unlike GetInternalId, this covers every identifier, so an actor with both mbox and
            // account yields two ids.
            foreach (var ifp in __InverseFunctionalProperties)
            {
                result.Add(HashIdentifyingProperty(ifp));
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Fills the values this actor lacks from another actor for the same person.
        /// </summary>
        public virtual void Merge(Actor other)
        {
            if (other == null)
            {
                return;
            }
            // Only null fields are filled, and they are set directly rather than through the
            // setters. Filling an account into an actor identified by mbox makes account its first
            // identifying property, so its internal id changes.
            if (Name == null) Name = other.Name;
            if (mbox == null) mbox = other.mbox;
            if (mbox_sha1sum == null) mbox_sha1sum = other.mbox_sha1sum;
            if (openid == null) openid = other.openid;
            if (account == null && other.account != null) account = new AgentAccount(other.account);
        }

        /// <summary>
        /// Leaves only the identifying property (the "ids" statement format).
        /// </summary>
        public virtual void StripToId(bool isStatementObject)
        {
            // Keeps only the first identifying property; for example, an actor with account and
            // mbox keeps only account. With no identifier, only Name is cleared.
            Name = null;
            var ifp = __InverseFunctionalProperty;
            if (ifp == null)
            {
                return;
            }
            mbox = ifp.Key == mbox_key ? mbox : null;
            mbox_sha1sum = ifp.Key == mbox_sha1sum_key ? mbox_sha1sum : null;
            openid = ifp.Key == openid_key ? openid : null;
            account = ifp.Key == account_key ? account : null;
        }

        public void StripToId()
        {
            StripToId(false);
        }

        /// <summary>
        /// 1.0 actors are already the latest form.
        /// </summary>
        public virtual Actor UpConvert()
        {
            return this;
        }

        public virtual Actor Copy()
        {
            return new Actor(this);
        }

        public static Actor Copy(Actor source)
        {
            return source == null ? null : source.Copy();
        }

        public virtual void Validate()
        {
            // A missing objectType is accepted, but any value other than ObjectType, such as Group
            // on a plain agent, is refused.
            if (_dummyObjectType != null && !_dummyObjectType.Equals(ObjectType))
            {
                throw new ValidationException("Actor's object type must be '" + ObjectType + "', found " + _dummyObjectType);
            }
            ValidateIdentifyingProperties();
        }

        protected void ValidateIdentifyingProperties()
        {
            var ifps = __InverseFunctionalProperties;
            if (ifps.Count == 0)
            {
                throw new ValidationException("No identifying properties found for given actor");
            }
            // Only mbox has a format check here; the account checks its own fields.
            if (mbox != null && !ValidationHelper.IsValidMailtoIRI(mbox))
            {
                throw new ValidationException("Mbox value " + mbox + " is not a valid mailto IRI");
            }
            if (account != null)
            {
                account.Validate();
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as Actor;
            // An agent and a group never compare equal, since their ObjectType differs.
            if (other == null || other.ObjectType != ObjectType)
            {
                return false;
            }
            var mine = __InverseFunctionalProperties;
            var theirs = other.__InverseFunctionalProperties;
            if (mine.Count != theirs.Count)
            {
                return false;
            }
            // Lists built in the fixed order line up index by index, and mbox and openid match
            // regardless of case.
            for (var i = 0; i < mine.Count; i++)
            {
                if (!mine[i].Equals(theirs[i]))
                {
                    return false;
                }
            }
            // Names are compared exactly, so the same identifier under a different name is a
            // different actor.
            return string.Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            // Name is left out of the hash, so actors that Equals calls equal always hash alike.
            var hash = ObjectType.GetHashCode();
            foreach (var ifp in __InverseFunctionalProperties)
            {
                hash = hash * 31 + ifp.GetHashCode();
            }
            return hash;
        }
    }
}
