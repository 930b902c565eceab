/*
 * Represents a group actor in the older V09 model, whose members are V09 actors. It converts a
 * current-model group by converting each member, recursing into nested groups. Validate requires
 * at least one member and validates each in turn. Copying or merging V09 groups throws
 * NotImplementedException.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09 {
    public class Group : Actor {
        protected static readonly string OBJECT_TYPE = "Group";

        public Group() {
        }

        public Group(Group src)
            : base(src) {
            // The base copy constructor runs before this exception is thrown.
            throw new NotImplementedException("Copying of groups is not supported.");
        }

        public Group(TorsaNor.ScormContentPlayer.Logic.TinCan.Group newer)
            : base(newer) {
            // A null or empty member list in the source leaves member null, which Validate later
            // rejects.
            if (newer.Member != null && newer.Member.Length > 0) {
                Member = new TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Actor[newer.Member.Length];
                for (int i = 0; i < newer.Member.Length; i++) {
                    TorsaNor.ScormContentPlayer.Logic.TinCan.Actor memberActor = newer.Member[i];
                    bool isGroup = memberActor is TorsaNor.ScormContentPlayer.Logic.TinCan.Group;
                    // Members that are groups recurse through this constructor; all other members
                    // become V09 actors.
                    Member[i] = isGroup ? new Group((TorsaNor.ScormContentPlayer.Logic.TinCan.Group)memberActor)
                        : new TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Actor(memberActor);
                }
            }
        }

        public override void Merge(TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Actor source) {
            throw new NotImplementedException("Merging of groups is not supported.");
        }

        public override void Validate() {
            // An empty array fails the same way as a null one.
            if (member == null || member.Length < 1)
                throw new ValidationException("Group must have members");
            foreach (TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Actor actor in member)
                actor.Validate();
        }

        public override string ObjectType {
            get { return OBJECT_TYPE; }
        }

        public TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Actor[] Member {
            get { return member; }
            set { member = value; }
        }

        protected TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Actor[] member;
    }
}
