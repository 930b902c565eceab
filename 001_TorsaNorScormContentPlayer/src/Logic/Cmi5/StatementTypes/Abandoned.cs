/*
 * Builds and checks the abandoned statement that the LMS records for a session. PrepareStatement
 * attaches a result holding the session's elapsed duration. The pre-store step ends the session
 * and refuses the statement if the session had already ended.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Abandoned : LMS, IStatementType
    {
        public Abandoned()
        {
            verb = Verbs.Abandoned;
            requiresResult = true;
            allowsResultDuration = true;
            requiresDuration = true;
            isMoveOn = false;
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // This check runs after the base checks and before the flag is set, so a second
            // abandon, or an abandon after a terminate, is refused and leaves the session
            // unchanged.
            if (session.Terminated)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session was terminated");
            }

            session.Terminated = true;
        }

        public V10_Statement PrepareStatement(Actor actor, Session session)
        {
            var stmt = base.PrepareStatement(actor, session);

            stmt.Result = new Result();

            // The elapsed time runs from session creation to its last request, not to now. The
            // milliseconds are divided by 10 before being passed to Iso8601TimeSpan, so 90,000 ms
            // becomes 9,000 in that constructor's unit.
            var timespan = session.LastRequestTime.Subtract(session.CreateTime);
            var dur = new Iso8601TimeSpan((long) timespan.TotalMilliseconds/10);
            stmt.Result.Duration = dur.ToIso8601String();

            return stmt;
        }
    }
}
