/*
 * Handles the terminated statement that closes an AU session: before storing, it requires an
 * initialized session that has not yet ended and then marks it terminated.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Terminated : StatementType, IStatementTypeAu
    {
        public Terminated()
        {
            verb = Verbs.Terminated;
            requiresResult = true;
            allowsResultDuration = true;
            requiresDuration = true;
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // Terminated is shared with Abandoned, so a terminate after an abandon is refused here
            // as well.
            if (session.Terminated)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session already terminated");
            }

            // Checked after the terminated test, so a session that is both ended and never
            // initialized reports the duplicate end.
            if (!session.Initialized)
            {
                throw new Util.Exceptions.ForbiddenException(
                    "Forbidden cmi5 defined statement: session not initialized");
            }

            session.Terminated = true;
        }
    }
}
