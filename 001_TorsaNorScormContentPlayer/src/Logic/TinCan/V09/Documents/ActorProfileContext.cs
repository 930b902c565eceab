/*
 * Identifies a V09 actor-profile document by the actor it concerns. Equality and hashing depend
 * only on Actor, UpConvert yields the newer ActorProfileContext around the up-converted actor, and
 * ToString shows the actor as non-strict JSON.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents
{
    public class ActorProfileContext : DocumentContext
    {
        /// <summary>
        /// The Actor who this data is about
        /// </summary>
        private Actor actor;

        /// <summary>
        /// The Actor who this data is about
        /// </summary>
        public Actor Actor
        {
            get { return actor; }
            set { actor = value; }
        }

        public ActorProfileContext(Actor actor)
        {
            this.actor = actor;
        }

        public override TorsaNor.ScormContentPlayer.Logic.TinCan.Documents.DocumentContext UpConvert()
        {
            return new TorsaNor.ScormContentPlayer.Logic.TinCan.Documents.ActorProfileContext(
                    Actor.UpConvert());
        }

        public override bool Equals(object obj)
        {
            // IsAssignableFrom lets subclasses of ActorProfileContext compare equal when their
            // actors match.
            if (obj == null || !typeof(ActorProfileContext).IsAssignableFrom(obj.GetType()))
            {
                return false;
            }
            ActorProfileContext other = (ActorProfileContext)obj;
            // object.Equals handles null actors on either side, so two contexts whose actors are
            // both null are equal.
            return object.Equals(this.Actor, other.Actor);
        }

        public override int GetHashCode()
        {
            // Unlike Equals, this dereferences Actor, so a null actor throws here.
            return this.Actor.GetHashCode();
        }

        public override string ToString()
        {
            return "ActorProfile(" + TinCanJsonConverter.NonStrictInstance.SerializeToJSON(actor) + ")";
        }
    }
}
