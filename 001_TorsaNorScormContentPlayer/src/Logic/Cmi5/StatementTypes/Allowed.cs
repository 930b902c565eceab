/*
 * Handles cmi5 allowed statements, meaning those that lack the cmi5 defined category, in three
 * stages. ValidateStatement checks the statement's shape. ApplyStatementToSessionPreStore checks
 * it against the live session before storage. ApplyStatementToSessionAndActivityPostStore records
 * it as an interaction on the activity runtime. The pre-store stage casts the session id extension
 * without checking it, so validation must run first.
 */
using System;

using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes
{
    /// <summary>
    /// I will apply a defined cmi5 (allowed) statement to the session and activity objects and perform any validation
    /// that needs to be checked on the statement
    /// </summary>
    public class Allowed : IStatementType
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Allowed));

        public Allowed()
        {
        }

        public void ValidateStatement(V10_Statement st)
        {
            if (st.Context == null)
            {
                throw new ValidationException("Invalid cmi5 allowed statement: context must be provided");
            }
            if (st.Context.Registration == null)
            {
                throw new ValidationException("Invalid cmi5 allowed statement: context.registration must be provided");
            }
            if (st.Context.Extensions == null || !st.Context.Extensions.ContainsKey("https://w3id.org/xapi/cmi5/context/extensions/sessionid"))
            {
                throw new ValidationException("Invalid cmi5 allowed statement: session id required in context.extensions");
            }
            // The as-cast makes a non-string session id count as null, so such statements are
            // rejected here.
            if ((st.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/sessionid"] as string) == null)
            {
                throw new ValidationException("Invalid cmi5 allowed statement: session id in context.extensions cannot be null");
            }
            // Statements in the cmi5 defined category belong to the other statement types, not
            // this one.
            if (st.IsCmi5Defined())
            {
                throw new ValidationException("Invalid cmi5 allowed statement: includes cmi5 defined category Activity");
            }
        }

        public void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx)
        {
            // The session id comparison ignores case. A mismatch is a ForbiddenException, while a
            // registration mismatch below is a ValidationException.
            if (!session.Id.Equals((string)statement.Context.Extensions["https://w3id.org/xapi/cmi5/context/extensions/sessionid"], StringComparison.OrdinalIgnoreCase))
            {
                throw new ForbiddenException("Forbidden cmi5 allowed statement: session id does not match request context");
            }
            if (!statement.Context.Registration.Equals(session.TinCanRegistrationId))
            {
                throw new ValidationException("Forbidden cmi5 allowed statement: context.registration does not match request context");
            }
            // Statements are accepted only between initialization and termination of the session.
            if (!session.Initialized || session.Terminated)
            {
                throw new ForbiddenException("Forbidden cmi5 allowed statement: session not active");
            }
        }

        public void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement, Session session, TCAPIContext ctx, Activity activity)
        {
            // The statement becomes a runtime interaction on the activity after it has been
            // stored.
            ActivityRunTimeInteraction arti = ActivityRunTimeInteraction.FromStatement(statement);
            activity.RunTime.AddInteraction(arti);
        }

    }
}
