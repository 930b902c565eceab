/*
 * Builds and checks the launched statement the LMS records when it starts an AU session.
 * PrepareStatement writes the launch URL, launch mode, moveOn and, when the registration has them,
 * the launch parameters and mastery score into the context extensions. ValidateStatement requires
 * the first three keys. The pre-store step compares each value with the session and registration,
 * and refuses a second launch of the same session.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using Verbs = TorsaNor.ScormContentPlayer.Logic.Cmi5.Verbs;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Launched : LMS, IStatementType
    {
        public Launched()
        {
            verb = Verbs.Launched;
        }

        public override void ValidateStatement(V10_Statement st)
        {
            base.ValidateStatement(st);

            // Only the presence of these three keys is checked here; their values are compared
            // against the session later, in ApplyStatementToSessionPreStore.
            if (!st.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/launchurl"))
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: launchUrl required in context.extensions");
            }

            if (!st.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/launchmode"))
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: launchMode required in context.extensions");
            }

            if (!st.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/moveon"))
            {
                throw new Util.Exceptions.ValidationException(
                    "Invalid cmi5 defined statement: moveOn required in context.extensions");
            }
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // The extension value is compared with the session's launch mode in its string form,
            // matching how PrepareStatement stores it.
            if (!statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/launchmode"].Equals(
                session.LaunchMode.ToString()))
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: launchMode does not match session value");
            }

            if (!statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/moveon"].Equals(
                session.RegistrationToAu.MoveOn.ToString()))
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: moveOn does not match session value");
            }

            // Double.MinValue means the registration has no mastery score. In that case a
            // masteryscore extension, if sent, is not checked at all.
            if (session.RegistrationToAu.MasteryScore != Double.MinValue)
            {
                if (!statement.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/masteryscore"))
                {
                    throw new Util.Exceptions.ForbiddenException(
                        "Forbidden cmi5 defined statement: masteryScore missing but included in session");
                }
                // The extension object is compared directly with the double from the registration,
                // without parsing, which is how PrepareStatement stores it.
                if (!statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/masteryscore"].Equals(
                    session.RegistrationToAu.MasteryScore))
                {
                    throw new Util.Exceptions.ForbiddenException(
                        "Forbidden cmi5 defined statement: masteryScore does not match session value");
                }
            }

            // As with mastery, launch parameters are required in the statement only when the
            // registration has them.
            if (session.RegistrationToAu.LaunchParameters != null)
            {
                if (!statement.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/launchparameters"))
                {
                    throw new Util.Exceptions.ForbiddenException(
                        "Forbidden cmi5 defined statement: launchParameters missing but included in session");
                }
                if (!statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/launchparameters"].Equals(
                    session.RegistrationToAu.LaunchParameters))
                {
                    throw new Util.Exceptions.ForbiddenException(
                        "Forbidden cmi5 defined statement: launchParameters do not match session value");
                }
            }

            // The launched flag is checked only after every value has matched, so a mismatched
            // statement is reported for the mismatch even if the session is already launched.
            if (session.Launched)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session already active");
            }

            session.Launched = true;
        }

        /// <summary>
        /// Writes the same values that ApplyStatementToSessionPreStore later compares with the
        /// session. The optional keys are added under the same conditions that make them required
        /// there.
        /// </summary>
        public V10_Statement PrepareStatement(Actor actor, Session session, string auLocation)
        {
            var stmt = base.PrepareStatement(actor, session);

            stmt.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/launchurl"] = auLocation;
            stmt.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/launchmode"] = session.LaunchMode.ToString();
            stmt.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/moveon"] = session.RegistrationToAu.MoveOn.ToString();
            if (session.RegistrationToAu.LaunchParameters != null)
            {
                stmt.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/launchparameters"] =
                    session.RegistrationToAu.LaunchParameters;
            }
            if (session.RegistrationToAu.MasteryScore != Double.MinValue)
            {
                stmt.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/masteryscore"] = session.RegistrationToAu.MasteryScore;
            }

            return stmt;
        }
    }
}
