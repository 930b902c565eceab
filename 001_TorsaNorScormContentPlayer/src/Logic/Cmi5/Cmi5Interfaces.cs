/*
 * Contracts for cmi5 processing: objects that validate themselves, statement types that check a
 * version 1.0 statement and apply it to a session before it is stored and to the session and
 * activity after, holders of objective wrappers, and the enums for launch mode, move-on criteria,
 * launch method and waiver reason.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public interface IValidatable
    {
        void Validate();
    }
    

    public interface IStatementType
    {
        void ValidateStatement(V10_Statement st);

        void ApplyStatementToSessionPreStore(V10_Statement statement, Session session, TCAPIContext ctx);

        void ApplyStatementToSessionAndActivityPostStore(V10_Statement statement, Session session, TCAPIContext ctx, Activity activity);
    }

    public interface ICmi5ObjectiveHolder
    {
        List<Cmi5ObjectiveWrapper> ObjectiveWrappers { get; }
    }
    [System.Serializable]
    public enum LaunchModeValue
    {
        /// <summary>
        /// NONLAUNCH is 0, so a default-initialized field reads as not launched.
        /// </summary>
        NONLAUNCH = 0,
        NORMAL,
        BROWSE,
        REVIEW
    }
    [System.Serializable]
    public enum MoveOnValue
    {
        NOT_APPLICABLE = 0,
        PASSED,
        COMPLETED,
        COMPLETED_AND_PASSED,
        COMPLETED_OR_PASSED
    }
    [System.Serializable]
    public enum LaunchMethodValue
    {
        /// <summary>
        /// Numbering starts at 1, so a zero value names no launch method.
        /// </summary>
        OWN_WINDOW = 1,
        ANY_WINDOW,
    }
    [System.Serializable]
    public enum WaiverReasonValue
    {
        TESTED_OUT = 0,
        EQUIVALENT_AU,
        EQUIVALENT_OUTSIDE_ACTIVITY,
        ADMINISTRATIVE
    }
}
