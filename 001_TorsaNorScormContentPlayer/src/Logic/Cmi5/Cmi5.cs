/*
 * Validates and applies cmi5-defined xAPI statements. GetByStatement picks a statement type:
 * statements not cmi5-defined map to Allowed, and the rest are matched by verb against shared
 * singleton instances. Each type's protected flags, set in its subclass constructor, drive the
 * generic checks in ValidateStatement. ApplyStatementToSessionPreStore reads the session id with a
 * cast that relies on ValidateStatement having confirmed it is a string, so validation must run
 * first. ApplyStatementToSessionAndActivityPostStore then pushes duration and progress into the
 * session and activity, and the LMS subclass builds statements the player sends itself.
 */
using System;
using System.Collections.Generic;
using System.Web;

using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    using TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes;

    public abstract class StatementType
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(StatementType));

        /// <summary>
        /// Shared singletons, one per type. GetByVerb compares against their verb fields, and it
        /// has no branch for Allowed, so Allowed is only reached through GetByStatement.
        /// </summary>
        public static Abandoned Abandoned = new Abandoned();
        public static Completed Completed = new Completed();
        public static Failed Failed = new Failed();
        public static Initialized Initialized = new Initialized();
        public static Launched Launched = new Launched();
        public static Passed Passed = new Passed();
        public static Satisfied Satisfied = new Satisfied();
        public static Terminated Terminated = new Terminated();
        public static Waived Waived = new Waived();
        public static Allowed Allowed = new Allowed();

        /// <summary>
        /// verb identifies the type in GetByVerb. The flags below default to false, so a subclass
        /// constructor must opt in to each required or allowed result field.
        /// </summary>
        protected Verb verb;
        protected bool requiresResult = false;
        protected bool requiresDuration = false;
        protected bool isMoveOn = false;
        protected bool allowsResultCompletion = false;
        protected bool allowsResultDuration = false;
        protected bool allowsResultScore = false;
        protected bool allowsResultSuccess = false;

        /// <summary>
        /// Scans in the fixed order below and returns the first type whose verb equals the input.
        /// An unrecognized verb raises ArgumentException, which GetByStatement turns into a
        /// ValidationException.
        /// </summary>
        public static IStatementType GetByVerb(Verb verb)
        {
            if (verb.Equals(Abandoned.verb))
                return Abandoned;
            if (verb.Equals(Completed.verb))
                return Completed;
            if (verb.Equals(Failed.verb))
                return Failed;
            if (verb.Equals(Initialized.verb))
                return Initialized;
            if (verb.Equals(Launched.verb))
                return Launched;
            if (verb.Equals(Passed.verb))
                return Passed;
            if (verb.Equals(Satisfied.verb))
                return Satisfied;
            if (verb.Equals(Terminated.verb))
                return Terminated;
            if (verb.Equals(Waived.verb))
                return Waived;

            throw new ArgumentException("Unrecognized verb: " + verb.ToString());
        }

        public static IStatementType GetByStatement(V10_Statement statement)
        {
            // Statements that are not cmi5-defined skip verb matching and get the permissive
            // Allowed type.
            if (statement.IsCmi5Defined()) {
                // Any exception from the lookup, not only the ArgumentException for an unknown
                // verb, is reported as a ValidationException carrying the verb id.
                try {
                    return GetByVerb(statement.Verb);
                }
                catch (Exception e) {
                    throw new ValidationException("Invalid cmi5 defined statement: unrecognized verb (" + statement.Verb.Id + ")");
                }
            }
            else {
                return Allowed;
            }
        }

        /// <summary>
        /// Checks run in order and the first failure throws. The context checks come first because
        /// the later steps index into context extensions and context activities.
        /// </summary>
        public virtual void ValidateStatement(V10_Statement st)
        {
            // all cmi5 defined statements must have context, registration,
            // session id, an Agent actor and an Activity object

            if (st.Context == null)
                throw new ValidationException("Invalid cmi5 defined statement: context must be provided");

            if (st.Context.Registration == null)
                throw new ValidationException("Invalid cmi5 defined statement: context.registration must be provided");

            // The session id key must be present, and the next check requires its value to be a
            // string, so an explicit null value fails there because null is never 'is string'.
            if (st.Context.Extensions == null || !st.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/sessionid"))
                throw new ValidationException("Invalid cmi5 defined statement: session id required in context.extensions");

            if (!(st.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/sessionid"] is string))
                throw new ValidationException("Invalid cmi5 defined statement: session id in context.extensions cannot be null");

            // Only an Agent actor passes, so a Group is rejected here.
            if (!st.Actor.ObjectType.Equals("Agent"))
                throw new ValidationException("Invalid cmi5 defined statement: actor must be an Agent");

            if (!(st.Object is TinCanActivity))
                throw new ValidationException("Invalid cmi5 defined statement: object must be an Activity");

            if (requiresResult && st.Result == null)
                throw new ValidationException("Invalid cmi5 defined statement: result is required");

            // Completed sets both requiresResult and requiresDuration, so the check above
            // guarantees st.Result is non-null by the time this line reads it.
            if (requiresDuration && st.Result.Duration == null)
                throw new ValidationException("Invalid cmi5 defined statement: result.duration is required");

            // Each result field that is present must be allowed by the type's flags. Absent fields
            // are only rejected through requiresResult and requiresDuration above.
            if (st.Result != null) {
                if (st.Result.Completion != null && !allowsResultCompletion)
                    throw new ValidationException("Invalid cmi5 defined statement: result.completion not allowed");

                if (st.Result.Duration != null && !allowsResultDuration)
                    throw new ValidationException("Invalid cmi5 defined statement: result.duration not allowed");

                if (st.Result.Success != null && !allowsResultSuccess)
                    throw new ValidationException("Invalid cmi5 defined statement: result.success not allowed");

                if (st.Result.Score != null) {
                    if (!allowsResultScore)
                        throw new ValidationException("Invalid cmi5 defined statement: result.score not allowed");

                    var score = st.Result.Score;
                    // scaled must lie in the closed range 0 to 1, so 1.0 passes and 1.2 fails.
                    if (score.Scaled != null) {
                        if (score.Scaled.Value < 0 || score.Scaled.Value > 1)
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'scaled' must be greater than or equal to 0 and less than or equal to 1 (" + score.Scaled.ToString() + ")");
                    }

                    // min and max must be whole numbers and correctly ordered. When both are set
                    // and min exceeds max, this branch throws first, so the ordering check in the
                    // max branch never fires on its own.
                    if (score.Min != null) {
                        if (!IsInteger(score.Min.Value))
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'min' must be an integer");
                        if (score.Max != null && score.Min.Value > score.Max.Value)
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'min' must be less than or equal to 'max'");
                    }

                    if (score.Max != null) {
                        if (!IsInteger(score.Max.Value))
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'max' must be an integer");
                        if (score.Min != null && score.Max.Value < score.Min.Value)
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'max' must be greater than or equal to 'min'");
                    }

                    // raw needs both bounds and must sit between them. With min 0 and max 100, raw
                    // 85 passes, raw 85.5 fails IsInteger, and raw 120 fails the max check.
                    if (score.Raw != null) {
                        if (!IsInteger(score.Raw.Value))
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'raw' must be an integer");
                        if (score.Min == null)
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'min' must be provided with 'raw'");
                        if (score.Max == null)
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'max' must be provided with 'raw'");
                        if (score.Raw.Value < score.Min.Value)
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'raw' must be greater than or equal to 'min'");
                        if (score.Raw.Value > score.Max.Value)
                            throw new ValidationException("Invalid cmi5 defined statement: invalid result.score, 'raw' must be less than or equal to 'max'");
                    }
                }

                // The progress value is read through ToString and Double.Parse, so both a string
                // "40" and a number 40 are accepted. A value of 40.5 parses but fails IsInteger,
                // and any parse error becomes a ValidationException.
                if (st.Result.Extensions != null && st.Result.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/result/extensions/progress")) {
                    double parsedProgress;

                    try {
                        parsedProgress = Double.Parse(st.Result.Extensions["https://w3id.org/xapi/cmi5/result/extensions/progress"].ToString());
                    }
                    catch {
                        throw new ValidationException("Invalid cmi5 defined statement: invalid result progress (parse failure), progress value must be an integer");
                    }
                    if (!IsInteger(parsedProgress))
                        throw new ValidationException("Invalid cmi5 defined statement: invalid result progress, progress value must be an integer");
                }
            }

            // ContextActivities is cast to the V10 type. A moveOn type must carry the moveon
            // category activity and any other type must not, so isMoveOn and containsMoveOn have
            // to match exactly.
            TinCanActivity[] categoryActivities = ((V10_ContextActivities)st.Context.ContextActivities).GetCategoryActivities();
            bool containsMoveOn = false;
            foreach (TinCanActivity activity in categoryActivities) {
                if (activity.Id.Equals("https://w3id.org/xapi/cmi5/context/categories/moveon")) {
                    containsMoveOn = true;
                    break;
                }
            }

            if (isMoveOn && !containsMoveOn)
                throw new ValidationException("Invalid cmi5 defined statement: moveon Activity required in context.contextActivities.category");
            else if (!isMoveOn && containsMoveOn)
                throw new ValidationException("Invalid cmi5 defined statement: moveon Activity not allowed in context.contextActivities.category");
        }

        /// <summary>
        /// Confirms the statement belongs to this session and request by checking, in order, the
        /// session id, the assigned AU, the publisher grouping, the registration and the actor. The
        /// session id is compared ignoring case.
        /// </summary>
        public virtual void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            // verify the session id
            if (!session.Id.Equals(
                    (string)statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/sessionid"],
                    StringComparison.OrdinalIgnoreCase))
                throw new ForbiddenException("Forbidden cmi5 defined statement: session id does not match request context");

            // This cast holds because ValidateStatement requires the object to be an Activity.
            var targetActivityId = ((TinCanActivity)statement.Object).Id;

            // In BROWSE launch mode the object and publisher grouping checks are skipped, but the
            // registration and actor are still checked.
            if (!session.LaunchMode.Value.Equals(LaunchModeValue.BROWSE)) {
                // verify object is the assigned AU
                if (!targetActivityId.Equals(session.ActivityId)) {
                    Logger.Debug("Object id does not match request context -- " + targetActivityId + " != " + session.ActivityId);
                    throw new ValidationException("Forbidden cmi5 defined statement: object id does not match request context");
                }

                // make sure the referenced publisher activity is registered
                var groupActivities = statement.Context.ContextActivities.GetGroupingActivities();
                // The publisher activity id must appear among the grouping activities, so an empty
                // grouping fails.
                var groupContainsPub = false;
                foreach (var groupActivity in groupActivities)
                    if (groupActivity.Id.Equals(session.PublisherActivityId)) {
                        groupContainsPub = true;
                        break;
                    }

                if (!groupContainsPub)
                    throw new ValidationException("Forbidden cmi5 defined statement: context.contextActivities.grouping does not contain Publisher Activity");
            }

            // verify the session registration
            if (!statement.Context.Registration.Equals(session.TinCanRegistrationId))
                throw new ValidationException("Forbidden cmi5 defined statement: context.registration does not match request context");

            {
                // The actor is compared with the one the integration layer resolves from the
                // request's external registration and configuration, so a statement naming a
                // different actor is rejected.
                var reqActor = Integration.Implementation.TinCanGetActor(ctx.ExternalRegistrationId, ctx.ExternalConfiguration);
                if (!statement.Actor.Equals(reqActor))
                {
                    throw new ValidationException("Forbidden cmi5 defined statement: actor does not match request context");
                }
            }
        }

        /// <summary>
        /// Runs after storage. A result duration is parsed as an ISO 8601 span and passed to
        /// session.UpdateTimeReported. A progress extension sets the activity's attempt completion
        /// amount and its runtime progress measure.
        /// </summary>
        public virtual void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement, Session session, TCAPIContext ctx, Activity activity)
        {
            if (statement.Result != null)
            {
                if (statement.Result.Duration != null) {
                    session.UpdateTimeReported(new Iso8601TimeSpan(statement.Result.Duration), activity);
                }

                // get progress attempt extension
                if (statement.Result.Extensions != null && statement.Result.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/result/extensions/progress"))
                {
                    // Marks the attempt as tracking a completion amount. Completed's post-store
                    // step reads this flag to force the amount to 1.
                    activity.AttemptCompletionAmountStatus = true;
                    double progress;

                    // Once any completed statement exists for the registration's AU, progress is
                    // pinned at 1. Otherwise the percentage becomes a fraction, so 40 becomes 0.4.
                    if (session.RegistrationToAu.Completed(ctx).Count > 0)
                        progress = 1;
                    else
                        progress = double.Parse(statement.Result.Extensions["https://w3id.org/xapi/cmi5/result/extensions/progress"].ToString()) / 100;

                    activity.AttemptCompletionAmount = progress;
                    activity.RunTime.ProgressMeasure = progress;
                }
            }
        }

        /// <summary>
        /// True only for whole numbers. 3.0 % 1 is 0, while 2.5 % 1 is 0.5 and -2.5 % 1 is -0.5,
        /// both non-zero.
        /// </summary>
        private bool IsInteger(double value)
        {
            return value % 1 == 0;
        }
    }
}


namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    /// <summary>
    /// Base for statement types the player itself issues. It adds PrepareStatement to build a
    /// statement already carrying the session context.
    /// </summary>
    public abstract class LMS : StatementType, IStatementTypeLms
    {
        /// <summary>
        /// Targets the session's AU activity and then ensures the publisher activity is in the
        /// grouping, creating the group when the helper left it null.
        /// </summary>
        public virtual V10_Statement PrepareStatement(Actor actor, Session session)
        {
            var st = PrepareStatement(actor, session, session.RegistrationToAu.Activity);

            var contextActivities = (V10_ContextActivities)st.Context.ContextActivities;

            if (contextActivities.Grouping == null)
                contextActivities.Grouping = new ContextActivityGroup(session.RegistrationToAu.PublisherActivity);
            else
                contextActivities.Grouping.AddActivity(session.RegistrationToAu.PublisherActivity, true);

            return st;
        }

        public virtual V10_Statement PrepareStatement(Actor actor, Session session, TinCanActivity target)
        {
            // Every prepared statement carries the session's registration and its id under the
            // session id extension, which are the values ApplyStatementToSessionPreStore later
            // checks.
            var st = new V10_Statement(actor, verb, target) {
                Context = new Context {
                    Registration = session.TinCanRegistrationId,
                    Extensions = new Dictionary<string, object>()
                }
            };
            st.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/sessionid"] = session.Id;

            var contextActivities = new V10_ContextActivities();
            st.Context.ContextActivities = contextActivities;
            contextActivities.Category = new ContextActivityGroup(new TinCanActivity("https://w3id.org/xapi/cmi5/context/categories/cmi5"));

            // LMSs have to provide stuff for setting up context
            Helpers.PopulateContextActivities(contextActivities, session.Package, target.Id, true, session.ExternalConfig);

            // Types that require a result get an empty Result for the caller to fill, and all
            // other types leave Result null.
            if (requiresResult) {
                st.Result = new Result();
            }

            return st;
        }
    }
}
