/*
 * Builds and records the satisfied statement the LMS issues for a target activity.
 * PrepareStatement uses the stored activity when it can be found, or a new one for the id, and
 * adds the publisher activity to the grouping. The pre-store step registers the statement as a
 * singleton per session. IsSatisfiedStatementForLearningObject identifies such statements for a
 * learning object.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    public class Satisfied : LMS, IStatementType
    {
        public Satisfied()
        {
            verb = Verbs.Satisfied;
        }

        public override void ApplyStatementToSessionPreStore(V10_Statement statement, Session session,
            TCAPIContext ctx)
        {
            base.ApplyStatementToSessionPreStore(statement, session, ctx);

            // The object is cast without a check, so a statement whose object is not a
            // TinCanActivity throws here, before the singleton is recorded.
            var auId = ((TinCanActivity) statement.Object).Id;

            session.AddSingletonStatement(
                ctx,
                statement,
                "Forbidden cmi5 defined statement: already satisfied '" + auId + "'");
        }

        /// <summary>
        /// Deliberately empty and without a base call, so storing a satisfied statement changes no
        /// activity runtime data.
        /// </summary>
        public override void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement,
            Session session, TCAPIContext ctx, Activity activity)
        {
        }

        public virtual V10_Statement PrepareStatement(Actor actor, Session session,
            string targetId, string publisherId, TCAPIContext systemCtx)
        {
            TinCanActivity act;
            try
            {
                // A target that is not yet known to the implementation is not an error: a fresh
                // activity with just the id is used instead.
                act = systemCtx.TinCanImplementation.GetActivity(targetId);
            }
            catch (NotFoundException)
            {
                act = new TinCanActivity(targetId);
            }

            var stmt = base.PrepareStatement(actor, session, act);

            // Add in the context activity for this extension
            var ca = new TinCanActivity(publisherId);
            var fcxtActs = (V10_ContextActivities) stmt.Context.ContextActivities;
            // The publisher activity either starts the grouping or is added to an existing one, so
            // any groupings the base already built are kept.
            if (fcxtActs.Grouping == null)
            {
                fcxtActs.Grouping = new ContextActivityGroup(ca);
            }
            else
            {
                fcxtActs.Grouping.AddActivity(ca, true);
            }

            return stmt;
        }

        /// <summary>
        /// True only when all three hold: the object is a TinCanActivity, the verb equals
        /// Verbs.Satisfied, and the object's id equals the learning object's ItemIdentifier.
        /// </summary>
        public static bool IsSatisfiedStatementForLearningObject(V10_Statement stmt, LearningObject lo)
        {
            var tcActivity = stmt.Object as TinCanActivity;
            if (tcActivity != null &&
                Verbs.Satisfied.Equals(stmt.Verb) && tcActivity.Id == lo.ItemIdentifier)
            {
                return true;
            }

            return false;
        }
    }
}
