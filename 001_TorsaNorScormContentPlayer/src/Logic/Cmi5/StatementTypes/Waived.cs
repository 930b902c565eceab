/*
 * Builds, validates and applies the waived statement the LMS issues to satisfy an AU without
 * launching it. PrepareStatement sets completion and success to true, stores the waiver reason and
 * adds the moveOn category. ValidateStatement insists on those same values. The pre-store step
 * allows the statement only in NONLAUNCH sessions, once per session. After storing, the activity
 * is marked satisfied and completed.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Waived : LMS, IStatementType
    {
        public Waived()
        {
            verb = Verbs.Waived;
            requiresResult = true;
            allowsResultCompletion = true;
            allowsResultSuccess = true;
            isMoveOn = true;
        }

        public override void ValidateStatement(V10_Statement st)
        {
            base.ValidateStatement(st);

            // Both success and completion must be an explicit true; a missing value fails the same
            // way as false.
            if (st.Result.Success == null || st.Result.Success.Value != true)
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: result.success must be true");
            }

            if (st.Result.Completion == null || st.Result.Completion.Value != true)
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: result.completion must be true");
            }

            if (!st.Result.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/result/extensions/reason"))
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: reason for waiver required in result.extensions");
            }

            // The WaiverReason constructor is run only for its checks, and the instance is
            // discarded. Application exceptions keep their own text, while any other exception is
            // reported as an invalid waiver reason.
            try
            {
                var r = new WaiverReason((string) st.Result.Extensions["https://w3id.org/xapi/cmi5/result/extensions/reason"]);
            }
            catch (ScormContentPlayerApplicationException e)
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: " + e.ToString());
            }
            catch (Exception e)
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: invalid waiver reason (" + e.ToString() + ")");
            }
        }

        public V10_Statement PrepareStatement(Actor actor, Session session, WaiverReason reason)
        {
            var stmt = base.PrepareStatement(actor, session);

            stmt.Result.Completion = new NullableBoolean(true);
            stmt.Result.Success = new NullableBoolean(true);
            // The extensions map is created only if the base left it null, so any extensions set
            // earlier are kept.
            if (stmt.Result.Extensions == null)
            {
                stmt.Result.Extensions = new Dictionary<string, Object>();
            }
            // The reason is stored as its string form, which is what ValidateStatement casts back
            // to string and re-parses through WaiverReason.
            stmt.Result.Extensions["https://w3id.org/xapi/cmi5/result/extensions/reason"] = (Object)reason.ToString();
            ((V10_ContextActivities) stmt.Context.ContextActivities).Category.AddActivity(
                new TinCanActivity("https://w3id.org/xapi/cmi5/context/categories/moveon"), false);

            return stmt;
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // Waiving is an LMS-only action: any session launched in NORMAL, BROWSE or REVIEW mode
            // is refused.
            if (!session.LaunchMode.Value.Equals(LaunchModeValue.NONLAUNCH))
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session launch mode not an LMS one (" +
                    session.LaunchMode.ToString() + ")");
            }

            // The singleton registration is the last step, after the mode check, so a refused mode
            // never records anything.
            session.AddSingletonStatement(
                ctx,
                statement,
                "Forbidden cmi5 defined statement: already waived");
        }

        public override void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement,
            Session session, TCAPIContext ctx, Activity activity)
        {
            base.ApplyStatementToSessionAndActivityPostStore(statement, session, ctx, activity);

            // Unlike Passed, no score or success status is written here; the activity is simply
            // set satisfied and completed.
            activity.SetSatisfied(true);
            activity.SetCompleted(true);

            // Only the first completion sets this timestamp, so waiving an already-completed
            // activity keeps its earlier date.
            if (activity.FirstCompletionTimestampUtc.Value == ScormTime.UNDEFINED)
            {
                activity.FirstCompletionTimestampUtc = new ScormTime((DateTime) statement.Timestamp.Value);
            }
        }
    }
}
