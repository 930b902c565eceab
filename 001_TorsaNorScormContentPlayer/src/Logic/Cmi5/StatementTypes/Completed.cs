/*
 * Defines the cmi5 Completed statement type. Its constructor sets the base flags so that a
 * Completed statement must carry a result with a duration, may report completion and duration but
 * not score or success, and must include the moveon category. Validation adds that
 * result.completion is true, and the pre-store step also requires a NORMAL launch mode and an
 * active session. After storage the activity is marked completed.
 */
using System;

using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Completed : StatementType, IStatementTypeAu, IStatementType
    {
        public Completed() : base()
        {
            verb = Verbs.Completed;
            requiresResult = true;
            allowsResultCompletion = true;
            allowsResultDuration = true;
            requiresDuration = true;
            isMoveOn = true;
        }

        public override void ValidateStatement(V10_Statement st)
        {
            base.ValidateStatement(st);

            // Completion must be explicitly true, so false or a missing value fails, even though
            // the base flags only allow the field.
            if (st.Result.Completion == null || !st.Result.Completion.Value)
                throw new ValidationException("Invalid cmi5 defined statement: result.completion must be true");
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // Any launch mode other than NORMAL is rejected, and this runs only after the base
            // session checks pass.
            if (!session.LaunchMode.Value.Equals(LaunchModeValue.NORMAL))
                throw new ForbiddenException("Forbidden cmi5 defined statement: session launch mode not a scoring one (" + session.LaunchMode.ToString() + ")");

            if (!session.Initialized || session.Terminated)
                throw new ForbiddenException("Forbidden cmi5 defined statement: session not active");

            // Called last, so the singleton statement is only added once every other check has
            // passed. The message given is for the case where completion status is already
            // determined.
            session.AddSingletonStatement(ctx, statement, "Forbidden cmi5 defined statement: completion status already determined");
        }

        public override void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement, Session session, TCAPIContext ctx, Activity activity)
        {
            base.ApplyStatementToSessionAndActivityPostStore(statement, session, ctx, activity);

            var runTime = activity.RunTime;
            runTime.CompletionStatus = new CompletionStatus(CompletionStatusValue.Completed);

            // Replaces the fraction the base step may have just set from a progress extension,
            // forcing progress to 1.
            if (activity.AttemptCompletionAmountStatus)
            {
                runTime.ProgressMeasure = 1d;
                activity.AttemptCompletionAmount = 1d;
            }
            // Only the first completion sets the timestamp, and later completions leave it
            // untouched.
            if (activity.FirstCompletionTimestampUtc.Value == ScormTime.UNDEFINED)
            {
                activity.FirstCompletionTimestampUtc = new ScormTime(statement.Timestamp.Value);
            }
        }
    }
}
