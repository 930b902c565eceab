/*
 * Validates a failed statement sent by an assignable unit and applies it. ValidateStatement
 * insists on an explicit success of false. The pre-store step checks, in order, the launch mode,
 * the mastery score and the session and registration state, and only then marks the session
 * failed. After the statement is stored, the post-store step copies the failed status and any
 * score parts onto the activity's runtime data.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Failed : StatementType, IStatementTypeAu
    {
        public Failed()
        {
            verb = Verbs.Failed;
            requiresResult = true;
            allowsResultDuration = true;
            allowsResultSuccess = true;
            allowsResultScore = true;
            requiresDuration = true;
            isMoveOn = true;
        }

        public override void ValidateStatement(V10_Statement st)
        {
            base.ValidateStatement(st);

            // A missing success value is rejected just like a true one; only an explicit false is
            // accepted.
            if (st.Result.Success == null || st.Result.Success.Value != false)
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: result.success must be false");
            }
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // Only NORMAL launches may record a failure. Browse and review sessions are refused
            // here, before any score or state check runs.
            if (!session.LaunchMode.Value.Equals(LaunchModeValue.NORMAL))
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session launch mode not a scoring one (" +
                    session.LaunchMode.ToString() + ")");
            }

            // verify masteryScore is present in statement if it is in session
            if (session.RegistrationToAu.MasteryScore != Double.MinValue && statement.Result.Score != null)
            {
                // This block runs only when the session has a mastery score (Double.MinValue
                // stands for none) and the statement carries a score. A fail with no score skips
                // every mastery check.
                if (statement.Context.Extensions == null ||
                    !statement.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/masteryscore"))
                {
                    throw new Util.Exceptions.ValidationException(
                        "Invalid cmi5 defined statement: masteryScore required in context.extensions");
                }

                // The extension value is turned into text and parsed back, so a stored number and
                // a numeric string compare the same way. Text that cannot be parsed throws from
                // Double.Parse itself, not as a ValidationException.
                if (!Double.Parse(statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/masteryscore"].ToString())
                    .Equals(session.RegistrationToAu.MasteryScore))
                {
                    throw new Util.Exceptions.ValidationException(
                        "Invalid cmi5 defined statement: masteryScore in context.extensions (" +
                        statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/masteryscore"] +
                        ") does not match session value (" + session.RegistrationToAu.MasteryScore + ")");
                }

                // A fail must be below mastery: with mastery 0.7, a scaled score of 0.7 or more is
                // refused. A score with no scaled value is not compared.
                if (statement.Result.Score.Scaled != null &&
                    statement.Result.Score.Scaled.Value >= session.RegistrationToAu.MasteryScore)
                {
                    throw new Util.Exceptions.ForbiddenException(
                        "Forbidden cmi5 defined statement: scaled score greater than or equal to masteryScore");
                }
            }

            // Because the mode and mastery checks come first, an inactive session in browse mode
            // is reported with the launch-mode message, not this one.
            if (!session.Initialized || session.Terminated)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session not active");
            }

            // Failed is a flag on the session, so a second fail in the same session is refused. A
            // fail in a different session of the registration is not blocked by this check.
            if (session.Failed)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session already failed");
            }

            // This check covers the whole registration and AU, not just this session: once any
            // passed statement exists, no later fail is accepted.
            IList<V10_Statement> passed = session.RegistrationToAu.Passed(ctx);
            if (passed.Count > 0)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: registration already marked passed");
            }

            // The flag is set only after every check has passed, so a refused statement leaves the
            // session unchanged.
            session.Failed = true;
        }

        public override void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement,
            Session session, TCAPIContext ctx, Activity activity)
        {
            base.ApplyStatementToSessionAndActivityPostStore(statement, session, ctx, activity);

            // Each score part is copied only if the statement has it, so missing parts keep their
            // earlier runtime values. For example, a score of {scaled 0.4, raw 40} sets
            // ScoreScaled 0.4 and ScoreRaw 40 and leaves ScoreMin and ScoreMax unchanged.
            var ar = activity.RunTime;
            ar.SuccessStatus = new SuccessStatus(SuccessStatusValue.Failed);
            var sc = statement.Result.Score;
            if (sc != null)
            {
                if (sc.Scaled != null)
                {
                    ar.ScoreScaled = (double) sc.Scaled.Value;
                }
                if (sc.Min != null)
                {
                    ar.ScoreMin = (double) sc.Min.Value;
                }
                if (sc.Max != null)
                {
                    ar.ScoreMax = (double) sc.Max.Value;
                }
                if (sc.Raw != null)
                {
                    ar.ScoreRaw = (double) sc.Raw.Value;
                }
            }
        }
    }
}
