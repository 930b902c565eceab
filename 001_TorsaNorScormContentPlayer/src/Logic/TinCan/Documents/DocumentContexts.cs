/*
 * Defines the three keys that locate an xAPI document: state, activity profile and agent profile
 * contexts. Each one compares and hashes on the fields that identify it, so it can serve as a
 * dictionary or set key.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Documents
{
    /// <summary>
    /// A state document: about an agent in an activity, optionally within a registration.
    /// </summary>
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

        public override bool Equals(object obj)
        {
            var other = obj as StateContext;
            // Activity ids compare exactly and registrations ignore case. Actor.Equals also
            // compares names, so the same agent under another name gives a different context.
            return other != null && Equals(ActivityId, other.ActivityId) && Equals(Actor, other.Actor)
                   && string.Equals(RegistrationId, other.RegistrationId, System.StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // The registration is lower-cased for the hash to match the case-insensitive Equals,
            // so ABC and abc give the same hash.
            return CommonFunctions.GenerateHashCode(ActivityId, Actor, RegistrationId == null ? null : RegistrationId.ToLowerInvariant());
        }
    }

    /// <summary>
    /// An activity profile document: about an activity.
    /// </summary>
    public class ActivityProfileContext : DocumentContext
    {
        public ActivityProfileContext(string activityId)
        {
            ActivityId = activityId;
        }

        public string ActivityId { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ActivityProfileContext;
            // A null activity id matches only another null one.
            return other != null && Equals(ActivityId, other.ActivityId);
        }

        public override int GetHashCode()
        {
            return ActivityId == null ? 0 : ActivityId.GetHashCode();
        }
    }

    /// <summary>
    /// An agent profile document: about an agent.
    /// </summary>
    public class ActorProfileContext : DocumentContext
    {
        public ActorProfileContext(Actor actor)
        {
            Actor = actor;
        }

        public Actor Actor { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ActorProfileContext;
            // Equality follows Actor.Equals, which includes the name.
            return other != null && Equals(Actor, other.Actor);
        }

        public override int GetHashCode()
        {
            return Actor == null ? 0 : Actor.GetHashCode();
        }
    }
}
