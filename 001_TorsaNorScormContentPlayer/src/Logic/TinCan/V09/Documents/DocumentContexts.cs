/*
 * Models where a 0.9 document belongs and the document itself, and each has an UpConvert that
 * builds the matching 1.0 object. Contexts compare by value so that they can identify a document's
 * place. Document.UpConvert converts its context and its authority through those same methods.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents
{
    /// <summary>
    /// Where a 0.9 document belongs (state, activity profile or actor profile); UpConvert gives
    /// the 1.0 context for the same place.
    /// </summary>
    public abstract class DocumentContext
    {
        public abstract TinCan.Documents.DocumentContext UpConvert();
    }

    public class StateContext : DocumentContext
    {
        public StateContext(string activityId, Actor actor, string registrationId)
        {
            ActivityId = activityId;
            Actor = actor;
            RegistrationId = registrationId;
        }

        public string ActivityId { get; set; }

        public Actor Actor { get; set; }

        public string RegistrationId { get; set; }

        public override TinCan.Documents.DocumentContext UpConvert()
        {
            // A null actor stays null; otherwise Actor.UpConvert keeps the first value of each of
            // the actor's identifying properties.
            return new TinCan.Documents.StateContext(ActivityId, Actor == null ? null : Actor.UpConvert(), RegistrationId);
        }

        public override bool Equals(object obj)
        {
            var other = obj as StateContext;
            // Actors are compared through Actor.Equals, that is by their identifying values, so
            // names play no part.
            return other != null && ActivityId == other.ActivityId && object.Equals(Actor, other.Actor)
                   && RegistrationId == other.RegistrationId;
        }

        public override int GetHashCode()
        {
            // The actor is left out of the hash, but contexts that are equal under Equals share
            // their activity id and registration, so they still hash alike. A null id hashes as an
            // empty string.
            return (ActivityId ?? "").GetHashCode() ^ (RegistrationId ?? "").GetHashCode();
        }

        public override string ToString()
        {
            // For example, activity a1 with registration r1 prints State(a1, <actor JSON>, r1); a
            // null registration drops its comma part, and a null actor leaves an empty slot.
            return "State(" + ActivityId + ", " + (Actor == null ? "" : Json.TinCanJsonConverter.NonStrictInstance.SerializeToJSON(Actor))
                   + (RegistrationId == null ? "" : ", " + RegistrationId) + ")";
        }
    }

    public class ActivityProfileContext : DocumentContext
    {
        public ActivityProfileContext(string activityId)
        {
            ActivityId = activityId;
        }

        public string ActivityId { get; set; }

        public override TinCan.Documents.DocumentContext UpConvert()
        {
            return new TinCan.Documents.ActivityProfileContext(ActivityId);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ActivityProfileContext;
            return other != null && ActivityId == other.ActivityId;
        }

        public override int GetHashCode()
        {
            return (ActivityId ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return "ActivityProfile(" + ActivityId + ")";
        }
    }

    /// <summary>
    /// A 0.9 state or profile document.
    /// </summary>
    public class Document
    {
        public DocumentContext Context { get; set; }

        public string Id { get; set; }

        public DateTime Updated { get; set; }

        public string ContentType { get; set; }

        public byte[] Contents { get; set; }

        public long ContentLength { get; set; }

        public string ContentHash { get; set; }

        public Actor Authority { get; set; }

        public TinCan.Documents.Document UpConvert()
        {
            var newer = new TinCan.Documents.Document();
            newer.Context = Context == null ? null : Context.UpConvert();
            newer.Id = Id;
            newer.Updated = Updated;
            newer.ContentType = ContentType;
            // The byte array is assigned rather than copied, so both versions share the same
            // contents.
            newer.Contents = Contents;
            newer.ContentLength = ContentLength;
            newer.ContentHash = ContentHash;
            newer.Authority = Authority == null ? null : Authority.UpConvert();
            // The 1.0 document keeps a reference back to this 0.9 document.
            newer.__PreviousVersionObject = this;
            return newer;
        }

        public override string ToString()
        {
            // The contents are decoded as UTF-8, and null contents give an empty string.
            return Contents == null ? "" : System.Text.Encoding.UTF8.GetString(Contents);
        }
    }
}
