/*
 * Holds the cmi5 state of one assignable unit within one registration (launch parameters, moveOn
 * rule, mastery score and satisfied flag) and evaluates credit and moveOn from the Passed,
 * Completed and Waived statements found through the context's cmi5 session. Every statement query
 * goes through tcapiCtx.Cmi5Session, so callers must attach a session first. ActivityId,
 * PublisherActivityId and the two TinCan activities are computed on first access and cached.
 * Package and LearningObject are looked up again on every access. CheckMoveOnMet is the only
 * method here that writes to storage, and it does so only when the satisfied flag changes from
 * false to true.
 */
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class Cmi5RegistrationToAu
    {
        #region Private Members

        private string launchParameters;
        private MoveOn moveOn;
        private double masteryScore;
        /// <summary>
        /// CheckMoveOnMet writes this field directly; the public Satisfied setter sets it without
        /// persisting.
        /// </summary>
        private bool satisfied;
        private string activityId;
        private string publisherActivityId;
        private TinCanActivity activity;
        private TinCanActivity publisherActivity;

        #endregion

        #region Properties

        public ExternalRegistrationId RegistrationId { get; private set; }
        public string LearningObjectId { get; private set; }
        public ExternalConfiguration ExternalConfig { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the identifying values are set here. The other fields are filled by the retrieval
        /// layer or through the property setters.
        /// </summary>
        public Cmi5RegistrationToAu(ExternalRegistrationId reg, string learningObjectId, ExternalConfiguration extCfg)
        {
            RegistrationId = reg;
            LearningObjectId = learningObjectId;
            ExternalConfig = extCfg;
        }

        #endregion

        #region Methods

        public static Cmi5RegistrationToAu Load(ExternalRegistrationId reg, string scormObjectId, ExternalConfiguration extCfg)
        {
            return Retrieve.Implementation.GetCmi5RegistrationToAu(reg, scormObjectId, extCfg);
        }

        /// <summary>
        /// Credit needs both a completed and a passed statement, or any waived statement. For
        /// example, a completed statement alone returns false.
        /// </summary>
        public bool CreditRecorded(TCAPIContext tcapiCtx)
        {
            if ((Completed(tcapiCtx).Count > 0 && Passed(tcapiCtx).Count > 0) || Waived(tcapiCtx).Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A waiver satisfies the unit whatever the moveOn rule. Otherwise NOT_APPLICABLE is always
        /// met, COMPLETED_OR_PASSED needs either statement, and COMPLETED_AND_PASSED needs both.
        /// For example, only a passed statement meets PASSED and COMPLETED_OR_PASSED but not
        /// COMPLETED_AND_PASSED. Each count is a separate session query.
        /// </summary>
        public bool CheckMoveOnMet(TCAPIContext tcapiCtx)
        {
            bool oldSatisfied = Satisfied;
            bool nowSatisfied = false;
            if (Waived(tcapiCtx).Count > 0)
            {
                nowSatisfied = true;
            }
            else
            {
                MoveOnValue mo = MoveOn.Value;
                if (mo.Equals(MoveOnValue.NOT_APPLICABLE)
                    || ((mo.Equals(MoveOnValue.COMPLETED) || mo.Equals(MoveOnValue.COMPLETED_OR_PASSED))
                        && Completed(tcapiCtx).Count > 0)
                    || ((mo.Equals(MoveOnValue.PASSED) || mo.Equals(MoveOnValue.COMPLETED_OR_PASSED))
                        && Passed(tcapiCtx).Count > 0)
                    || (mo.Equals(MoveOnValue.COMPLETED_AND_PASSED)
                        && Completed(tcapiCtx).Count > 0
                        && Passed(tcapiCtx).Count > 0))
                {
                    nowSatisfied = true;
                }
            }
            // The flag is persisted only on a false-to-true change, so repeat checks do not
            // rewrite storage, and this method never clears it. The return value reflects the
            // current statements, not the stored flag.
            if (nowSatisfied && !oldSatisfied)
            {
                satisfied = true;
                Persist.Implementation.UpdateCmi5RegistrationToAu(this, "Cmi5.Cmi5RegistrationToAu.CheckMoveOnMet", tcapiCtx.ExternalConfiguration);
            }
            return nowSatisfied;
        }

        /// <summary>
        /// Statements are matched on ActivityId, the learning object's item identifier, not on the
        /// publisher activity id.
        /// </summary>
        public IList<V10_Statement> Passed(TCAPIContext tcapiCtx)
        {
            return tcapiCtx.Cmi5Session.GetCmi5Statements(Verbs.Passed, ActivityId, tcapiCtx);
        }
        public IList<V10_Statement> Completed(TCAPIContext tcapiCtx)
        {
            return tcapiCtx.Cmi5Session.GetCmi5Statements(Verbs.Completed, ActivityId, tcapiCtx);
        }
        public IList<V10_Statement> Waived(TCAPIContext tcapiCtx)
        {
            return tcapiCtx.Cmi5Session.GetCmi5Statements(Verbs.Waived, ActivityId, tcapiCtx);
        }

        #endregion

        #region Public Properties

        public string LaunchParameters
        {
            get { return launchParameters; }
            set { launchParameters = value; }
        }

        public MoveOn MoveOn
        {
            get { return moveOn; }
            set { moveOn = value; }
        }

        public double MasteryScore
        {
            get { return masteryScore; }
            set { masteryScore = value; }
        }

        public bool Satisfied
        {
            get { return satisfied; }
            set { satisfied = value; }
        }

        /// <summary>
        /// Caches the item identifier after the first read. If that identifier is null, the lookup
        /// repeats on each access.
        /// </summary>
        public string ActivityId
        {
            get
            {
                if (activityId == null)
                {
                    activityId = LearningObject.ItemIdentifier;
                }
                return activityId;
            }
        }

        public string PublisherActivityId
        {
            get
            {
                if (publisherActivityId == null)
                {
                    publisherActivityId = LearningObject.ResourceIdentifier;
                }
                return publisherActivityId;
            }
        }

        /// <summary>
        /// Builds its own context from the stored configuration rather than using a caller's
        /// context, so it works even when no request context is available.
        /// </summary>
        public TinCanActivity Activity
        {
            get
            {
                if (activity == null)
                {
                    TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(ExternalConfig, false);
                    activity = Helpers.GetTinCanActivity(ActivityId, ctx);
                }
                return activity;
            }
        }

        public TinCanActivity PublisherActivity
        {
            get
            {
                if (publisherActivity == null)
                {
                    TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(ExternalConfig, false);
                    publisherActivity = Helpers.GetTinCanActivity(PublisherActivityId, ctx);
                }
                return publisherActivity;
            }
        }

        /// <summary>
        /// Each access fetches the package again, and LearningObject goes through this property, so
        /// repeated reads repeat both lookups. The cached identifiers above avoid that cost.
        /// </summary>
        public Package Package
        {
            get { return RegistrationId.GetPackage(ExternalConfig, false); }
        }

        public LearningObject LearningObject
        {
            get { return Package.GetLearningObjectByDbId(LearningObjectId); }
        }

        #endregion
    }
}
