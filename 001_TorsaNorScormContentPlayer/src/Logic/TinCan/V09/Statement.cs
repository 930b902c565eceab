/*
 * Holds a 0.9 statement and the operations performed on it. Validate checks the required parts and
 * rejects non-0.9 verbs. HandleSpecialVerbs fills in a result implied by the verb.
 * ConsolidateActors swaps each actor for the list's shared instance, and GetActivities collects
 * the activities the statement names. UpConvert builds the 1.0 statement and calls the UpConvert
 * methods of Context, ContextActivities, the actors and the target, so the whole object graph is
 * converted in one pass.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    /// <summary>
    /// A 0.9 statement: the verb is one of the fixed 0.9 words (StatementVerb), context activities
    /// are single activities and actors may carry several identifiers. UpConvert gives the 1.0
    /// statement that the rest of the engine stores and reads.
    /// </summary>
    public class Statement : IValidatable
    {
        public string Id { get; set; }

        public Actor Actor { get; set; }

        public string Verb { get; set; }

        public NullableBoolean InProgress { get; set; }

        public StatementTarget Object { get; set; }

        public Result Result { get; set; }

        public Context Context { get; set; }

        public NullableDateTime Timestamp { get; set; }

        public NullableDateTime Stored { get; set; }

        public Actor Authority { get; set; }

        public NullableBoolean Voided { get; set; }

        public bool __Authoritative { get; set; }

        /// <summary>
        /// Always reports 0.9, and assigning to it has no effect.
        /// </summary>
        public TinCanVersion __Version
        {
            get { return TinCanVersion.V0_9; }
            set { }
        }

        /// <summary>
        /// The verb as the 0.9 enumeration; Undefined for any other word.
        /// </summary>
        public StatementVerb GetVerbAsEnum()
        {
            StatementVerb verb;
            // The parse ignores case, so "Passed", "passed" and "PASSED" all give Passed. A null
            // or empty verb skips the parse and gives Undefined.
            if (!string.IsNullOrEmpty(Verb) && Enum.TryParse(Verb, true, out verb))
            {
                return verb;
            }
            return StatementVerb.Undefined;
        }

        /// <summary>
        /// The activities the statement names (its object and its context activities), by id.
        /// </summary>
        public IDictionary<string, TinCanActivity> GetActivities()
        {
            // Keys are activity ids. The object is added first, then the parent, grouping and
            // other activities. For a repeated id the first instance wins, so an object "a" and a
            // parent "a" leave only the object's instance.
            var result = new Dictionary<string, TinCanActivity>();
            // The as cast yields null when the object is an actor or a statement, and Add then
            // skips it.
            Add(result, Object as TinCanActivity);
            if (Context != null && Context.ContextActivities != null)
            {
                Add(result, Context.ContextActivities.Parent);
                Add(result, Context.ContextActivities.Grouping);
                Add(result, Context.ContextActivities.Other);
            }
            return result;
        }

        private static void Add(IDictionary<string, TinCanActivity> result, TinCanActivity activity)
        {
            // Activities with a null id are left out, and an id already present is not replaced.
            if (activity != null && activity.Id != null && !result.ContainsKey(activity.Id))
            {
                result.Add(activity.Id, activity);
            }
        }

        /// <summary>
        /// Replaces the statement's actors with the merged actors of the list (one object per
        /// person across the batch).
        /// </summary>
        public void ConsolidateActors(ActorList actors)
        {
            // The statement keeps whatever Add returns, so after this call its actor fields point
            // to the list's instances.
            Actor = actors.Add(Actor);
            if (Object is Actor)
            {
                Object = actors.Add((Actor)Object);
            }
            if (Context != null)
            {
                // Runs only when a context exists. Instructor and team are both passed to Add.
                Context.Instructor = actors.Add(Context.Instructor);
                Context.Team = actors.Add(Context.Team);
            }
        }

        /// <summary>
        /// The 0.9 verbs that imply a result: completed sets completion; passed and failed set
        /// completion and success.
        /// </summary>
        public void HandleSpecialVerbs()
        {
            StatementVerb verb = GetVerbAsEnum();
            // Every other verb leaves Result untouched, including a null Result.
            if (verb != StatementVerb.Completed && verb != StatementVerb.Passed && verb != StatementVerb.Failed)
            {
                return;
            }
            if (Result == null)
            {
                Result = new Result();
            }
            // Overwrites any completion already given. For example, "failed" with Completion false
            // ends up with Completion true and Success false.
            Result.Completion = new NullableBoolean(true);
            // Completed sets only completion, so any Success value the statement already has is
            // kept.
            if (verb == StatementVerb.Passed)
            {
                Result.Success = new NullableBoolean(true);
            }
            else if (verb == StatementVerb.Failed)
            {
                Result.Success = new NullableBoolean(false);
            }
        }

        public void Validate()
        {
            // Checks run in order and the first failure throws. The order is actor, verb, object,
            // the voided rule, then the object's, the result's and the registration's own checks.
            if (Actor == null)
            {
                throw new ValidationException("Statement must have an actor");
            }
            Actor.Validate();
            if (GetVerbAsEnum() == StatementVerb.Undefined)
            {
                throw new ValidationException("Statement verb '" + Verb + "' is not a 0.9 verb");
            }
            if (Object == null)
            {
                throw new ValidationException("Statement must have an object");
            }
            // A "voided" statement must point at another statement, not at an activity or actor.
            if (GetVerbAsEnum() == StatementVerb.Voided && !(Object is TargetedStatement))
            {
                throw new ValidationException("A voided statement's object must be a statement");
            }
            // Only objects that implement IValidatable are checked further; TinCanActivity does
            // and TargetedStatement does not.
            var validatable = Object as IValidatable;
            if (validatable != null)
            {
                validatable.Validate();
            }
            if (Result != null)
            {
                Result.Validate();
            }
            // A missing registration is accepted; only a present one must be a UUID.
            if (Context != null && Context.Registration != null && !ValidationHelper.IsValidUUID(Context.Registration))
            {
                throw new ValidationException("Context registration '" + Context.Registration + "' is not a UUID");
            }
        }

        /// <summary>
        /// The 1.0 statement for this one; the 0.9 statement is kept as __PreviousVersionObject.
        /// </summary>
        public TinCan.Statement UpConvert()
        {
            var newer = new V10_Statement();
            newer.Id = Id;
            newer.Actor = Actor == null ? null : Actor.UpConvert();
            // The 0.9 word becomes a verb id of the ADL prefix plus the lowercased word, with the
            // same lowercased word as its en-US display. For example, "Completed" becomes the
            // prefix followed by "completed".
            newer.Verb = string.IsNullOrEmpty(Verb) ? null
                : new TinCan.Verb(ADLVerbs.VERB_URI_PREFIX + Verb.ToLowerInvariant(), new LangDictionary("en-US", Verb.ToLowerInvariant()));
            newer.Object = Object == null ? null : Object.UpConvertTarget();
            // The same Result instance is assigned rather than converted.
            newer.Result = Result;
            newer.Context = Context == null ? null : Context.UpConvert();
            newer.Timestamp = Timestamp;
            newer.Stored = Stored;
            newer.Authority = Authority == null ? null : Authority.UpConvert();
            // A missing Voided value counts as false.
            newer.__Voided = Voided != null && Voided.Value;
            // Keeps a link back to this statement on the converted one.
            newer.__PreviousVersionObject = this;
            return newer;
        }

        /// <summary>
        /// A null array gives null. Null entries stay null in the same positions, so the output
        /// lines up index by index with the input.
        /// </summary>
        public static TinCan.Statement[] UpConvert(Statement[] statements)
        {
            if (statements == null)
            {
                return null;
            }
            var result = new TinCan.Statement[statements.Length];
            for (int i = 0; i < statements.Length; i++)
            {
                result[i] = statements[i] == null ? null : statements[i].UpConvert();
            }
            return result;
        }
    }

    /// <summary>
    /// 0.9 context: registration, instructor, team and single context activities.
    /// </summary>
    public class Context
    {
        public string Registration { get; set; }

        public Actor Instructor { get; set; }

        public Actor Team { get; set; }

        public ContextActivities ContextActivities { get; set; }

        public string Revision { get; set; }

        public string Platform { get; set; }

        public TargetedStatement Statement { get; set; }

        public Dictionary<string, object> Extensions { get; set; }

        public TinCan.Context UpConvert()
        {
            // Converts each part that is present and leaves missing parts null.
            var newer = new TinCan.Context();
            newer.Registration = Registration;
            newer.Instructor = Instructor == null ? null : Instructor.UpConvert();
            newer.Team = Team == null ? null : Team.UpConvert();
            newer.ContextActivities = ContextActivities == null ? null : ContextActivities.UpConvert();
            newer.Revision = Revision;
            newer.Platform = Platform;
            // Only the id of the context statement carries over, as a reference.
            newer.Statement = Statement == null ? null : new StatementRef(Statement.Id);
            if (Extensions != null)
            {
                // The new dictionary has its own entries but shares the same values. When
                // Extensions is null the property is left unset.
                newer.Extensions = new Dictionary<string, object>(Extensions);
            }
            return newer;
        }
    }

    /// <summary>
    /// 0.9 context activities: at most one activity in each role.
    /// </summary>
    public class ContextActivities
    {
        public TinCanActivity Parent { get; set; }

        public TinCanActivity Grouping { get; set; }

        public TinCanActivity Other { get; set; }

        /// <summary>
        /// Each single 0.9 activity becomes a group of one, and empty roles stay unset. Category is
        /// never set, because the 0.9 class has only three roles.
        /// </summary>
        public TinCan.ContextActivities UpConvert()
        {
            var newer = new V10_ContextActivities();
            if (Parent != null)
            {
                newer.Parent = new ContextActivityGroup(Parent.UpConvert());
            }
            if (Grouping != null)
            {
                newer.Grouping = new ContextActivityGroup(Grouping.UpConvert());
            }
            if (Other != null)
            {
                newer.Other = new ContextActivityGroup(Other.UpConvert());
            }
            return newer;
        }
    }

    /// <summary>
    /// A statement as the object of another (e.g. the target of a voided statement).
    /// </summary>
    public class TargetedStatement : StatementTarget
    {
        public TargetedStatement()
        {
        }

        public TargetedStatement(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        /// <summary>
        /// Always "Statement"; the private setter discards any value.
        /// </summary>
        public string ObjectType
        {
            get { return "Statement"; }
            private set { }
        }

        /// <summary>
        /// Converts to a reference by id alone.
        /// </summary>
        public TinCan.StatementTarget UpConvertTarget()
        {
            return new StatementRef(Id);
        }
    }
}
