/*
 * Extends the agent model with a member list, so a group is identified either by its own
 * identifier or, when anonymous, by its members. The id, strip, validate and equality steps first
 * check whether the group has an identifying property and otherwise fall back to the members.
 * Copying and merging carry the member array along. Validate refuses nested groups and null
 * entries, so members must be plain agents.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// An xAPI group: an actor with members. An identified group has its own identifying property;
    /// an anonymous group is identified by its members.
    /// </summary>
    public class Group : Actor
    {
        public new static readonly string OBJECT_TYPE = "Group";

        protected Actor[] member;

        public Group() { }

        public Group(Group source) : base(source)
        {
            // Clone copies the array only, so the copy and the source share the same member
            // actors, and StripToId on one strips the members seen by both.
            member = source.member == null ? null : (Actor[])source.member.Clone();
        }

        public override string ObjectType
        {
            get { return OBJECT_TYPE; }
            // The assigned value is kept as the declared type for Validate, while the reported
            // type stays Group.
            set { base.ObjectType = value; }
        }

        public Actor[] Member
        {
            get { return member; }
            set { member = value; }
        }

        /// <summary>
        /// An identified group's id is that of its identifying property; an anonymous group's id
        /// is the hash of its members' ids.
        /// </summary>
        public override string GetInternalId()
        {
            if (__InverseFunctionalProperty != null)
            {
                return base.GetInternalId();
            }
            if (member == null || member.Length == 0)
            {
                throw new InvalidArgumentException("Group has no identifying properties or members");
            }
            // Member ids are joined in array order, so [A, B] and [B, A] give different ids, and a
            // member without identifiers makes this throw.
            var ids = new List<string>();
            foreach (var m in member)
            {
                ids.Add(m.GetInternalId());
            }
            // For members with ids x and y, this returns the SHA-1 of group:x,y as hex.
            return EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash("group:" + string.Join(",", ids.ToArray())));
        }

        public override Set<string> GetInternalIds()
        {
            if (__InverseFunctionalProperty != null)
            {
                return base.GetInternalIds();
            }
            var result = new Set<string>();
            // An anonymous group has a single id, built from its members, rather than one per
            // identifier.
            result.Add(GetInternalId());
            return result;
        }

        public override void Merge(Actor other)
        {
            base.Merge(other);
            var otherGroup = other as Group;
            // Members are taken only when this group has none; the two lists are never combined.
            if (member == null && otherGroup != null && otherGroup.member != null)
            {
                member = (Actor[])otherGroup.member.Clone();
            }
        }

        public override void StripToId(bool isStatementObject)
        {
            if (__InverseFunctionalProperty != null)
            {
                // An identified group is identified without its members.
                base.StripToId(isStatementObject);
                member = null;
                return;
            }
            // An anonymous group keeps its members, each reduced to its own identifier.
            Name = null;
            if (member != null)
            {
                foreach (var m in member)
                {
                    m.StripToId(false);
                }
            }
        }

        public override Actor Copy()
        {
            return new Group(this);
        }

        public override void Validate()
        {
            // Actor.Validate is not called; this check on the declared type and the branches below
            // cover its parts for groups.
            if (DeclaredObjectType != null && !DeclaredObjectType.Equals(OBJECT_TYPE))
            {
                throw new ValidationException("Group's object type must be 'Group', found " + DeclaredObjectType);
            }
            if (__InverseFunctionalProperty != null)
            {
                ValidateIdentifyingProperties();
            }
            else if (member == null || member.Length == 0)
            {
                throw new ValidationException("An anonymous group must have members");
            }
            if (member != null)
            {
                foreach (var m in member)
                {
                    if (m == null)
                    {
                        throw new ValidationException("A group member may not be null");
                    }
                    // Members must be agents, so groups nest only one level deep.
                    if (m is Group)
                    {
                        throw new ValidationException("A group may not contain another group");
                    }
                    m.Validate();
                }
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as Group;
            if (other == null || !base.Equals(obj))
            {
                return false;
            }
            // base.Equals has already matched the identifiers and name, which is enough for an
            // identified group.
            if (__InverseFunctionalProperty != null)
            {
                return true;
            }
            // Anonymous groups need the same member ids in the same order, and a member without
            // identifiers throws here.
            return GetInternalId() == other.GetInternalId();
        }

        public override int GetHashCode()
        {
            // Members are left out of the hash, so equal groups still share the base hash of type
            // and identifiers.
            return base.GetHashCode();
        }
    }
}
