/*
 * Holds the xAPI 0.9 model of agents, in which each identifying property may hold several values,
 * and converts it to and from the 1.0 model, in which each holds one. An actor's identity is the
 * list of its non-null inverse functional property values: __InverseFunctionalProperties gathers
 * them, and Equals, GetHashCode and Validate all work on that list, so the name never takes part.
 * Merge unions values from another actor, and UpConvert keeps the first non-null value of each
 * property and recurses into group members. AuthorityGroup splits a two-member group into its
 * application and user agents.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    /// <summary>
    /// A 0.9 agent: every identifying property (mbox, mbox_sha1sum, openid, account) and the name
    /// may hold several values. __InternalId is the id the 0.9 actor store gave it.
    /// </summary>
    public class Actor : StatementTarget, IValidatable
    {
        private static readonly string OBJECT_TYPE = "Agent";

        private string[] name;
        private string[] mbox;
        private string[] mbox_sha1sum;
        private string[] openid;
        private AgentAccount[] account;

        public Actor()
        {
        }

        /// <summary>
        /// Each array is cloned, so a later change to an element slot of one actor's array does not
        /// reach the other. Accounts are rebuilt one by one through the AgentAccount copy
        /// constructor, and null entries stay null.
        /// </summary>
        public Actor(Actor source)
        {
            name = cloneArray(source.Name);
            mbox = cloneArray(source.Mbox);
            mbox_sha1sum = cloneArray(source.Mbox_sha1sum);
            openid = cloneArray(source.Openid);
            if (source.Account != null)
            {
                account = new AgentAccount[source.Account.Length];
                for (int i = 0; i < account.Length; i++)
                {
                    account[i] = source.Account[i] == null ? null : new AgentAccount(source.Account[i]);
                }
            }
            __InternalId = source.__InternalId;
        }

        /// <summary>
        /// The 0.9 form of a 1.0 actor (each value becomes a one-element array).
        /// </summary>
        public Actor(TinCan.Actor newer)
        {
            // A null 1.0 actor gives an actor whose properties are all null, and such an actor
            // fails Validate.
            if (newer == null)
            {
                return;
            }
            name = newer.Name == null ? null : new[] { newer.Name };
            mbox = newer.Mbox == null ? null : new[] { newer.Mbox };
            mbox_sha1sum = newer.Mbox_sha1sum == null ? null : new[] { newer.Mbox_sha1sum };
            openid = newer.Openid == null ? null : new[] { newer.Openid };
            account = newer.Account == null ? null : new[] { new AgentAccount(newer.Account) };
        }

        public virtual string ObjectType
        {
            get { return OBJECT_TYPE; }
            // Read from JSON and discarded: the class decides the type.
            private set { }
        }

        public string[] Name
        {
            get { return name; }
            set { name = value; }
        }

        public string[] Mbox
        {
            get { return mbox; }
            set { mbox = value; }
        }

        public string[] Mbox_sha1sum
        {
            get { return mbox_sha1sum; }
            set { mbox_sha1sum = value; }
        }

        public string[] Openid
        {
            get { return openid; }
            set { openid = value; }
        }

        public AgentAccount[] Account
        {
            get { return account; }
            set { account = value; }
        }

        public string __InternalId { get; set; }

        /// <summary>
        /// Every identifying value, as (property name, value) pairs.
        /// </summary>
        public List<KeyValuePairSupport<string, object>> __InverseFunctionalProperties
        {
            get
            {
                // The order is mbox, mbox_sha1sum, openid, account, and names are not included.
                // For example, mbox {m1, null} and openid {o1} give [(mbox, m1), (openid, o1)].
                var result = new List<KeyValuePairSupport<string, object>>();
                AddAll(result, "mbox", mbox);
                AddAll(result, "mbox_sha1sum", mbox_sha1sum);
                AddAll(result, "openid", openid);
                AddAll(result, "account", account);
                return result;
            }
        }

        private static void AddAll<T>(List<KeyValuePairSupport<string, object>> result, string key, T[] values)
        {
            // Null arrays and null entries add nothing, so an actor whose arrays hold only nulls
            // has no identifying values.
            if (values == null)
            {
                return;
            }
            foreach (T value in values)
            {
                if (value != null)
                {
                    result.Add(new KeyValuePairSupport<string, object>(key, value));
                }
            }
        }

        /// <summary>
        /// Adds the other actor's values that this one lacks.
        /// </summary>
        public virtual void Merge(Actor source)
        {
            if (source == null)
            {
                return;
            }
            // Each property is merged on its own, and this actor's values stay first, so UpConvert
            // still picks this actor's value wherever it had one.
            name = mergeArrays(name, source.Name);
            mbox = mergeArrays(mbox, source.Mbox);
            mbox_sha1sum = mergeArrays(mbox_sha1sum, source.Mbox_sha1sum);
            openid = mergeArrays(openid, source.Openid);
            account = mergeArrays(account, source.Account);
        }

        public virtual void Validate()
        {
            // This check runs before the per-value rules, so an actor with no non-null identifier
            // fails here even when some of its arrays are non-null.
            if (__InverseFunctionalProperties.Count == 0)
            {
                throw new ValidationException("Actor must have at least one inverse functional property (mbox, mbox_sha1sum, openid or account)");
            }
            if (mbox != null)
            {
                foreach (string value in mbox)
                {
                    // The prefix test ignores case, so "MAILTO:" passes; a null entry in mbox is
                    // rejected here.
                    if (value == null || !value.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ValidationException("mbox value '" + value + "' must start with 'mailto:'");
                    }
                }
            }
            if (account != null)
            {
                foreach (AgentAccount a in account)
                {
                    // Null accounts are skipped, and every other account applies its own rules.
                    if (a != null)
                    {
                        a.Validate();
                    }
                }
            }
        }

        /// <summary>
        /// The 1.0 actor: the first value of each property (a 1.0 agent carries one identifier).
        /// </summary>
        public virtual TinCan.Actor UpConvert()
        {
            // A group is recognised first so that its members are carried over; CopyTo copies the
            // group's own identifiers just as it does for any actor.
            var group = this as Group;
            if (group != null)
            {
                var newerGroup = new TinCan.Group();
                CopyTo(newerGroup);
                if (group.Member != null)
                {
                    var members = new TinCan.Actor[group.Member.Length];
                    for (int i = 0; i < members.Length; i++)
                    {
                        // Members convert recursively, so a nested group keeps its own members; a
                        // null member stays null and the array keeps its length.
                        members[i] = group.Member[i] == null ? null : group.Member[i].UpConvert();
                    }
                    newerGroup.Member = members;
                }
                return newerGroup;
            }
            var newer = new TinCan.Actor();
            CopyTo(newer);
            return newer;
        }

        protected void CopyTo(TinCan.Actor newer)
        {
            // First returns the first non-null value, so {null, m2} gives m2. The remaining values
            // are dropped, because a 1.0 agent holds one of each.
            newer.Name = First(name);
            newer.Mbox = First(mbox);
            newer.Mbox_sha1sum = First(mbox_sha1sum);
            newer.Openid = First(openid);
            AgentAccount firstAccount = First(account);
            // The account is copied, so the 1.0 actor does not share the account object with this
            // one.
            newer.Account = firstAccount == null ? null : new AgentAccount(firstAccount);
        }

        public TinCan.StatementTarget UpConvertTarget()
        {
            return UpConvert();
        }

        /// <summary>
        /// A copy of the same kind (person, group or plain actor).
        /// </summary>
        public static Actor Copy(Actor actor)
        {
            if (actor == null)
            {
                return null;
            }
            // The checks run from Person to Group to plain Actor, so each kind is copied as
            // itself. A group copy carries only its member array and internal id.
            if (actor is Person)
            {
                return new Person((Person)actor);
            }
            if (actor is Group)
            {
                var group = new Group();
                group.Member = ((Group)actor).Member;
                group.__InternalId = actor.__InternalId;
                return group;
            }
            return new Actor(actor);
        }

        private static T First<T>(T[] values) where T : class
        {
            if (values == null)
            {
                return null;
            }
            foreach (T value in values)
            {
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }

        protected static T[] cloneArray<T>(T[] source)
        {
            return source == null ? null : (T[])source.Clone();
        }

        /// <summary>
        /// The values of both, without repeats, those of the first array first.
        /// </summary>
        protected static T[] mergeArrays<T>(T[] first, T[] second)
        {
            // A null or empty second array returns the first array itself, not a copy, and a null
            // or empty first array returns a copy of the second. Duplicates are found with the
            // element type's Equals; for example, {a, b} merged with {b, c} gives {a, b, c}.
            if (second == null || second.Length == 0)
            {
                return first;
            }
            if (first == null || first.Length == 0)
            {
                return cloneArray(second);
            }
            var merged = new List<T>(first);
            foreach (T value in second)
            {
                if (!merged.Contains(value))
                {
                    merged.Add(value);
                }
            }
            return merged.ToArray();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Actor;
            // Actors of different runtime types are never equal, so a Group and a plain Actor with
            // the same identifiers differ.
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }
            var mine = __InverseFunctionalProperties;
            var theirs = other.__InverseFunctionalProperties;
            // Equal counts, plus every pair of this actor found in the other's list through
            // KeyValuePairSupport equality, make the actors equal, whatever their names and
            // whatever the order of their values.
            if (mine.Count != theirs.Count)
            {
                return false;
            }
            foreach (var ifp in mine)
            {
                if (!theirs.Contains(ifp))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // XOR of the pair hashes does not depend on order, which matches Equals ignoring the
            // order of values.
            int hash = 0;
            foreach (var ifp in __InverseFunctionalProperties)
            {
                hash ^= ifp.GetHashCode();
            }
            return hash;
        }
    }

    /// <summary>
    /// A 0.9 authority made of an application and a user (a group of exactly two members).
    /// </summary>
    public class AuthorityGroup
    {
        public AuthorityGroup(Actor authority)
        {
            var group = authority as Group;
            // Anything but a group with exactly two members is rejected, including a plain actor
            // and a group whose member array is null.
            if (group == null || group.Member == null || group.Member.Length != 2)
            {
                throw new InvalidArgumentException("Authority group must be comprised of only two members, an agent representing " +
                                                   "an application, and an agent representing a user");
            }
            Authority = group;
            // Position decides the role: the first member is the application and the second is the
            // user.
            Application = group.Member[0];
            User = group.Member[1];
        }

        public Actor Authority { get; private set; }

        public Actor Application { get; private set; }

        public Actor User { get; private set; }
    }
}
