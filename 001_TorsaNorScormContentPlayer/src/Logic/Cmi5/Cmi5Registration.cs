/*
 * Extends the Tin Can registration with cmi5 behaviour: loading a registration through the
 * retrieval layer, building a summary that carries the cmi5 CourseSatisfied flag, checking whether
 * a fresh registration is already satisfied, and producing update XML enriched with launch
 * history. CheckInitialSatisfied builds its own context and a non-launch session, so it can run
 * without a learner launch. GenerateUpdateData instead reads ctx.Cmi5Session, so the caller must
 * have attached the active session first. The detailed runtime log is rebuilt on each call from
 * the stored launch history log plus any events for the current request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes;
using System.Linq;
using System.Globalization;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class Cmi5Registration : TinCanRegistration
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Cmi5Registration));

        /// <summary>
        /// The retrieval layer returns a general registration, and the explicit cast throws
        /// InvalidCastException if the stored registration for this id is not a cmi5 one.
        /// </summary>
        public static Cmi5Registration Load(string scormRegistrationId, ExternalConfiguration extCfg)
        {
            return (Cmi5Registration)Retrieve.Implementation.GetRegistrationInfo(scormRegistrationId, extCfg);
        }

        #region Constructors

        public Cmi5Registration()
            : base()
        {
        }
        public Cmi5Registration(string scormRegistrationId, Package packageToRegister, bool forCredit)
            : base(scormRegistrationId, packageToRegister, forCredit)
        {
        }

        #endregion

        /// <summary>
        /// The base constructors call this virtual factory, so a Cmi5Registration always starts
        /// with a Cmi5RegistrationSummary rather than the plain type.
        /// </summary>
        protected override RegistrationSummary CreateRegistrationSummary()
        {
            return new Cmi5RegistrationSummary();
        }

        public override RegistrationSummary GetRegistrationSummary()
        {
            //Create new Cmi5RegistrationSummary() and copy the properties from the base call
            Cmi5RegistrationSummary newCmi5RegSummary = new Cmi5RegistrationSummary(BaseGetRegistrationSummary());
            // The stored summary must be a Cmi5RegistrationSummary, as CreateRegistrationSummary
            // produces; the as-cast yields null otherwise. The new summary gets its common fields
            // from the Registration-level summary, which carries the xAPI registration id, and
            // takes only the cmi5 extras from this stored one.
            Cmi5RegistrationSummary cmi5RegSummary = base.GetRegistrationSummary() as Cmi5RegistrationSummary;
            //CourseSatisfied is the only added field from Cmi5RegistrationSummary
            newCmi5RegSummary.CourseSatisfied = cmi5RegSummary.CourseSatisfied;
            // The stale marker is copied with CourseSatisfied so the returned object reports the
            // same state as the stored summary.
            newCmi5RegSummary._IsDbStale = cmi5RegSummary._IsDbStale;

            return newCmi5RegSummary; // return tc registration summary and cmi5 specific information here
        }

        /// <summary>
        /// Evaluates satisfaction without a launch, using the package's first learning object as
        /// the assignable unit, so the package needs at least one learning object. Any satisfied
        /// statements that result are stored immediately.
        /// </summary>
        public static void CheckInitialSatisfied(ExternalConfiguration cfg, ExternalRegistrationId extRegId)
        {
            Package pkg = extRegId.GetPackage(cfg, false);
            TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(cfg, true);
            ctx.ExternalRegistrationId = extRegId;
            // Create statement
            string cmi5SessionId = Guid.NewGuid().ToString();
            string activityId = pkg.LearningObjects[0].DatabaseIdentifier;
            Session nlSession = Session.CreateNonLaunchSession(extRegId, activityId, cmi5SessionId, ctx.ExternalConfiguration);
            // Statement lookups made during the check read the session from the context, as
            // Cmi5RegistrationToAu.Passed and its siblings do, so it must be attached before the
            // call below.
            ctx.Cmi5Session = nlSession;

            // The check below fills this list rather than returning statements; an empty list
            // means nothing needs storing.
            IList<V10_Statement> checkSatisfiedStatements = new List<V10_Statement>();
            //This will check the session and return if we should create satisfied statements for it
            Session.CheckIfSatisfiedAndCreateSatisfiedStatements(pkg.LearningObjects[0], ctx, nlSession, extRegId, checkSatisfiedStatements, false);

            //If we need to store a satisfied statement, do that
            if (checkSatisfiedStatements.Count > 0)
            {
                ArrayList stmntsToStore = CommonFunctions.ToArrayList(checkSatisfiedStatements);
                // ArrayList.ToArray(Type) produces the typed Statement[] that StoreStatements
                // takes.
                Statement[] statementsToStore = (Statement[])stmntsToStore.ToArray(typeof(Statement));
                ctx.TinCanImplementation.StoreStatements(ctx, statementsToStore);
            }
        }

        #region Launch History Related Methods

        /// <summary>
        /// Starts from the ordinary update XML and, only when history capture is enabled in the
        /// package properties, adds the launch history id, the registration status and, in detailed
        /// mode, a RuntimeLog element.
        /// </summary>
        public XmlDocument GenerateUpdateData(ArrayList updatedActivities, TCAPIContext ctx)
        {
            Session s = ctx.Cmi5Session;
            XmlDocument r = GenerateUpdateData(updatedActivities);
            if (Package.Properties.CaptureHistory.ToBoolean() || Package.Properties.CaptureHistoryDetailed.ToBoolean())
            {
                r.DocumentElement.SetAttribute("LaunchHistoryId", s.LaunchHistoryId);
                // The stored launch history record is fetched here but is only read in the
                // detailed branch below. A null record is treated the same as an empty log.
                LaunchInfo lh = new LaunchHistoryRepository(ctx.ExternalConfiguration).Get(s.LaunchHistoryId);
                // This snapshot supplies both the status XML and the IsComplete, IsSuccessKnown
                // and IsPassed values used for the rollup events further down.
                RegistrationInfo regStatus = new RegistrationInfo(this);
                r.DocumentElement.AppendChild(regStatus.ToRegistrationStatusXmlElement(r));

                if (Package.Properties.CaptureHistoryDetailed.ToBoolean())
                {
                    // Failures while building the detailed log are logged and swallowed. Because
                    // RuntimeLog is appended only at the end, a failure leaves the update XML
                    // without a log instead of failing the whole update.
                    try
                    {
                        // One local time-of-day string is shared by every event created in this
                        // call, so events added together carry the same timestamp.
                        string timeStamp = DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        XmlElement elLogEvents = r.CreateElement("RuntimeLog");
                        string itemIdentifier = s.RegistrationToAu.LearningObject.ItemIdentifier;
                        // When no log has been stored yet, the log starts with a LoadSco event.
                        // Otherwise the stored log's root children are copied into a fresh
                        // RuntimeLog element, and the root's attributes are reset below.
                        if (lh == null || lh.Log == null || lh.Log.Length == 0)
                        {
                            // assume first entry for this launch history
                            XmlElement elEvent = r.CreateElement("RuntimeEvent");
                            elEvent.SetAttribute("event", "LoadSco");
                            elEvent.SetAttribute("itemIdentifier", itemIdentifier);
                            elEvent.SetAttribute("title", s.RegistrationToAu.LearningObject.Title);
                            elEvent.SetAttribute("timestamp", timeStamp);

                            elLogEvents.AppendChild(elEvent);
                        }
                        else
                        {
                            XmlDocument xmlLogEvents = XmlSafety.LoadUntrustedXmlFromString(lh.Log);

                            elLogEvents.InnerXml = xmlLogEvents.DocumentElement.InnerXml;
                        }
                        elLogEvents.SetAttribute("version", VersionHelper.GetScormContentPlayerVersion());
                        // Tracking is reported as enabled only for Normal launches. Browse, Review
                        // and non-launch sessions all report False.
                        elLogEvents.SetAttribute("trackingEnabled", s.LaunchMode.Value == LaunchModeValue.NORMAL ? "True" : "False");

                        bool terminateRequest = s.Terminated;
                        // A terminated session adds three events in order: UnloadSco, then the
                        // completion rollup, then the satisfaction rollup.
                        if (terminateRequest)
                        {

                            XmlElement elLoadScoEvent = r.CreateElement("RuntimeEvent");
                            elLoadScoEvent.SetAttribute("event", "UnloadSco");
                            elLoadScoEvent.SetAttribute("itemIdentifier", itemIdentifier);
                            elLoadScoEvent.SetAttribute("title", s.RegistrationToAu.LearningObject.Title);
                            elLoadScoEvent.SetAttribute("timestamp", timeStamp);
                            elLogEvents.AppendChild(elLoadScoEvent);

                            XmlElement elCompletionEvent = r.CreateElement("RuntimeEvent");
                            elCompletionEvent.SetAttribute("event", "Rollup Completion");
                            elCompletionEvent.SetAttribute("itemIdentifier", itemIdentifier);
                            elCompletionEvent.SetAttribute("value", regStatus.IsComplete ? "completed" : "incomplete");
                            elCompletionEvent.SetAttribute("timestamp", timeStamp);
                            elLogEvents.AppendChild(elCompletionEvent);

                            XmlElement elSatisfactionEvent = r.CreateElement("RuntimeEvent");
                            elSatisfactionEvent.SetAttribute("event", "Rollup Satisfaction");
                            elSatisfactionEvent.SetAttribute("itemIdentifier", itemIdentifier);
                            // When success is not known, the value is written as unknown instead
                            // of failed, so an unscored unit is not reported as failed.
                            if (regStatus.IsSuccessKnown)
                            {
                                elSatisfactionEvent.SetAttribute("value", regStatus.IsPassed ? "passed" : "failed");
                            }
                            else
                            {
                                elSatisfactionEvent.SetAttribute("value", "unknown");
                            }
                            elSatisfactionEvent.SetAttribute("timestamp", timeStamp);
                            elLogEvents.AppendChild(elSatisfactionEvent);
                        }

                        // Ids are renumbered from 0 across the whole log, copied events included.
                        // For example, two stored events plus three termination events are
                        // numbered 0 to 4 in document order.
                        int i = 0;
                        foreach (XmlElement xmlEvent in elLogEvents.ChildNodes)
                        {
                            xmlEvent.SetAttribute("id", (i++).ToString());
                        }
                        r.DocumentElement.AppendChild(elLogEvents);
                    }catch(Exception e)
                    {
                        Logger.Error("Error while writing cmi5 launch history.", e);
                    }
                }
            }
            return r;
        }
        #endregion
    }

}
