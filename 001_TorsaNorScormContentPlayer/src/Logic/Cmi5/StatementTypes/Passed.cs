/*
 * Validates a passed statement from an assignable unit and applies it. ValidateStatement requires
 * an explicit success of true. The pre-store step checks the launch mode, the mastery score
 * against any scaled score, and that the session is active and not failed, then registers the
 * statement as a singleton on the session. After storing, the activity's runtime data is set to
 * passed and each score part present is copied.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Passed : StatementType, IStatementTypeAu
    {
        public Passed()
        {
            verb = Verbs.Passed;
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

            // A missing success value is rejected just like false; only an explicit true is
            // accepted.
            if (st.Result.Success == null || st.Result.Success.Value != true)
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: result.success must be true");
            }
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // Passing is allowed only in NORMAL mode, and this is checked before any score or
            // session-state check.
            if (!session.LaunchMode.Value.Equals(LaunchModeValue.NORMAL))
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session launch mode not a scoring one (" +
                    session.LaunchMode.ToString() + ")");
            }

            // verify masteryScore is present in statement if it is in session
            if (session.RegistrationToAu.MasteryScore != Double.MinValue && statement.Result.Score != null)
            {
                if (statement.Context.Extensions == null ||
                    !statement.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/masteryscore"))
                {
                    throw new Util.Exceptions.ValidationException(
                        "Invalid cmi5 defined statement: masteryScore required in context.extensions");
                }

                // The extension is parsed back from its text form before the compare. An
                // unparseable value throws from Double.Parse, not as a ValidationException.
                if (!Double.Parse(statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/masteryscore"].ToString())
                    .Equals(session.RegistrationToAu.MasteryScore))
                {
                    throw new Util.Exceptions.ValidationException(
                        "Invalid cmi5 defined statement: masteryScore in context.extensions (" +
                        statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/masteryscore"] +
                        ") does not match session value (" + session.RegistrationToAu.MasteryScore + ")");
                }

                // This is the mirror of the rule in Failed: with mastery 0.8, a scaled score of
                // 0.79 is refused and 0.8 is accepted. A score with no scaled value is not
                // compared.
                if (statement.Result.Score.Scaled != null &&
                    statement.Result.Score.Scaled.Value < session.RegistrationToAu.MasteryScore)
                {
                    throw new Util.Exceptions.ForbiddenException(
                        "Forbidden cmi5 defined statement: scaled score less than masteryScore");
                }
            }

            if (!session.Initialized || session.Terminated)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session not active");
            }

            // A session that has already failed cannot pass. Failed in turn refuses once any
            // passed statement exists, so only one of the two outcomes can stand.
            if (session.Failed)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session already failed");
            }

            // Unlike Failed, which queries RegistrationToAu.Passed itself, this hands the
            // statement and the 'already marked passed' message to Session.AddSingletonStatement
            // as the last step, after every other check.
            session.AddSingletonStatement(
                ctx,
                statement,
                "Forbidden cmi5 defined statement: registration already marked passed");
        }

        public override void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement,
            Session session, TCAPIContext ctx, Activity activity)
        {
            base.ApplyStatementToSessionAndActivityPostStore(statement, session, ctx, activity);

            var ar = activity.RunTime;
            ar.SuccessStatus = new SuccessStatus(SuccessStatusValue.Passed);
            // Each score part is copied only if present, so absent parts keep the values from
            // earlier statements.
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
