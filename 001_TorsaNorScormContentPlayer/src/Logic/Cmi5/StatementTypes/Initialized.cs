/*
 * Handles the initialized statement that opens an AU session. Before the statement is stored, it
 * requires a launched session that has not yet been initialized, then marks it initialized. After
 * it is stored, the activity's runtime mode, credit, completion and entry are set according to the
 * session's launch mode, and the start timestamps are filled in.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Initialized : StatementType, IStatementTypeAu
    {
        public Initialized()
        {
            verb = Verbs.Initialized;
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // The already-initialized check comes before the launched check, so a repeated
            // initialize is reported as a duplicate even if the session somehow lacks the launched
            // flag.
            if (session.Initialized)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session already initialized");
            }

            if (!session.Launched)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session not launched");
            }

            session.Initialized = true;
        }

        public override void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement,
            Session session, TCAPIContext ctx, Activity activity)
        {
            base.ApplyStatementToSessionAndActivityPostStore(statement, session, ctx, activity);

            var ar = activity.RunTime;

            if (session.LaunchMode.Value == LaunchModeValue.NORMAL)
            {
                ar.Mode = new Mode(ModeValue.Normal);
                ar.Credit = new Credit(CreditTypeValue.Credit);

                // Incomplete is written only while the registration has no completed statements,
                // so a later session cannot downgrade an earlier completion.
                if (session.RegistrationToAu.Completed(ctx).Count == 0)
                {
                    ar.CompletionStatus = new CompletionStatus(CompletionStatusValue.Incomplete);
                }

                // Entry becomes Resume only when the count was already 1 from an earlier
                // initialize. The count is then pinned to 1, so it never grows past 1 here.
                if (activity.ActivityAttemptCount == 1)
                {
                    ar.Entry = new Entry(EntryTypeValue.Resume);
                }

                activity.ActivityAttemptCount = 1;

                // Each timestamp is filled only while it is UNDEFINED, so the first initialize's
                // timestamp is kept and later sessions do not move it.
                if (activity.ActivityStartTimestampUtc.Value == ScormTime.UNDEFINED)
                {
                    activity.ActivityStartTimestampUtc = new ScormTime((DateTime) statement.Timestamp.Value);
                }

                if (activity.AttemptStartTimestampUtc.Value == ScormTime.UNDEFINED)
                {
                    activity.AttemptStartTimestampUtc = new ScormTime((DateTime) statement.Timestamp.Value);
                }
            }
            else if (session.LaunchMode.Value == LaunchModeValue.BROWSE)
            {
                ar.Mode = new Mode(ModeValue.Browse);
                ar.Credit = new Credit(CreditTypeValue.NoCredit);

                if (session.RegistrationToAu.Completed(ctx).Count == 0)
                {
                    ar.CompletionStatus = new CompletionStatus(CompletionStatusValue.Browsed);
                }
            }
            else if (session.LaunchMode.Value == LaunchModeValue.REVIEW)
            {
                ar.Mode = new Mode(ModeValue.Review);
                ar.Credit = new Credit(CreditTypeValue.NoCredit);
                ar.Entry = new Entry(EntryTypeValue.Other);
            }
        }
    }
}
