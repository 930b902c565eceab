/*
 * Adds an xAPI registration id and a cached RegistrationSummary to the base Registration. Newly
 * created registrations get a GUID id, and the id and summary are written to and read from a
 * tinCanRegistrationInfo XML child. Other members map database rows, build stored-procedure
 * parameters, compute a summary from the root activity's runtime, and backfill a missing runtime
 * from the stored summary. The summary comes from the virtual CreateRegistrationSummary, so
 * subclasses supply their own summary type.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    using System;
    using System.Collections;
    using System.Xml;

    using TorsaNor.ScormContentPlayer.DataHelp;
    using TorsaNor.ScormContentPlayer.Logic.Logging;
    using TorsaNor.ScormContentPlayer.Util;

    /// <summary>
    /// This should mostly mirror the functionality provided
    /// by the ScormRegistration class.  It's been split out into
    /// a separate class so that we can also write in Tin Can
    /// style registration summary functions that don't necessarily
    /// apply to SCORM-style registrations.
    /// </summary>
    public class TinCanRegistration : Registration
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TinCanRegistration));
        public const string TinCanRegistrationIdColumn = "@tincan_registration_id";

        /// <summary>
        /// The cached summary: GetRegistrationSummary returns it as-is, and
        /// CalculateRegistrationSummary does not update it.
        /// </summary>
        private RegistrationSummary registrationSummary;
        private string tinCanRegistrationId;
        /// <summary>
        /// No xAPI id is assigned here; it stays null until it is set from a database row, from XML
        /// or through the property.
        /// </summary>
        public TinCanRegistration()
        {
            registrationSummary = CreateRegistrationSummary();
        }
        public TinCanRegistration(string registrationId, Package packageToRegister, bool forCredit)
            : base(registrationId, packageToRegister, forCredit, false)
        {
            tinCanRegistrationId = Guid.NewGuid().ToString();
            registrationSummary = CreateRegistrationSummary();
        }
        /// <summary>
        /// Neither XML constructor assigns the id or the summary itself; they stay null unless
        /// InitializeFromXML or a setter fills them.
        /// </summary>
        public TinCanRegistration(XmlElement elReg, ExternalConfiguration externalConfig)
            : base(elReg, externalConfig)
        {
        }

        public TinCanRegistration(XmlElement elReg, Package pkg)
            : base(elReg, pkg)
        {
        }

        /// <summary>
        /// This chains to the constructor with null first-access, completed and created dates,
        /// which sets neither field, so the GUID and summary are assigned here.
        /// </summary>
        public TinCanRegistration(string registrationId, Package packageToRegister, bool forCredit, bool attemptClobbingForThisReg)
            : this(registrationId, packageToRegister, forCredit, attemptClobbingForThisReg, null, null, null)
        {
            tinCanRegistrationId = Guid.NewGuid().ToString();
            registrationSummary = CreateRegistrationSummary();
        }

        public TinCanRegistration(string registrationId, Package packageToRegister, bool forCredit, bool attemptClobbingForThisReg, NullableDateTime firstAccessUtc, NullableDateTime completedUtc, NullableDateTime createdUtc)
            : base(registrationId, packageToRegister, forCredit, attemptClobbingForThisReg, firstAccessUtc, completedUtc, createdUtc)
        {
        }

        public override XmlElement ToXmlElement(XmlDocument doc, ExternalRegistrationId externalRegistrationId, ExternalConfiguration externalConfig)
        {
            XmlElement r = base.ToXmlElement(doc, externalRegistrationId, externalConfig);
            r.SetAttribute("tincan", "true");
            //persist tin can registration info
            XmlElement elTinCanRegInfo = doc.CreateElement("tinCanRegistrationInfo");
            XmlElement elTinCanRegId = doc.CreateElement("tinCanRegistrationId");
            elTinCanRegId.AppendChild(doc.CreateTextNode(TinCanRegistrationId));
            elTinCanRegInfo.AppendChild(elTinCanRegId);
            // GetRegistrationSummary is virtual, so a cmi5 registration serialises its own
            // summary, including its extra fields.
            XmlElement elRegSummary = GetRegistrationSummary().ToXmlElement(doc);
            elTinCanRegInfo.AppendChild(elRegSummary);
            r.AppendChild(elTinCanRegInfo);

            return r;
        }

        /// <summary>
        /// Expects a tinCanRegistrationInfo child holding tinCanRegistrationId and
        /// registrationSummary. The summary is restored as a plain RegistrationSummary whatever the
        /// subclass.
        /// </summary>
        protected override void InitializeFromXML(XmlElement elReg, ExternalConfiguration externConfig)
        {
            base.InitializeFromXML(elReg, externConfig);
            XmlElement elTCRegInfo = XmlFunctions.GetImmediateChildByName(elReg, "tinCanRegistrationInfo");
            XmlElement elTCRegId = XmlFunctions.GetImmediateChildByName(elTCRegInfo, "tinCanRegistrationId");
            TinCanRegistrationId = elTCRegId.InnerText;
            XmlElement elRegSummary = XmlFunctions.GetImmediateChildByName(elTCRegInfo, "registrationSummary");
            SetRegistrationSummary(new RegistrationSummary(elRegSummary));
        }

        public void UpdateWithTinCanRegistrationRow(DbRow row)
        {
            this.Id = row.GetString("scorm_registration_id");
            // The database stores the xAPI id as bytes, and they are converted back to the UUID
            // string form used elsewhere.
            this.TinCanRegistrationId = EncryptUtils.ConvertDataToUuidString(row.GetBytes("tincan_registration_id"));
        }

        public ArrayList GetSPParams()
        {
            return new ArrayList()
            {
                new EngineSPParam("@scorm_registration_id", this.Id)
                , new EngineSPParam(TinCanRegistrationIdColumn, TinCanRegistrationId)
            };
        }

        protected virtual RegistrationSummary CreateRegistrationSummary()
        {
            return new RegistrationSummary();
        }

        public RegistrationSummary CalculateRegistrationSummary()
        {
            // The score stays null unless ScoreScaled differs from Double.MinValue, the value
            // meaning not set. For example, a scaled score of 0.85 gives 85. An unknown score is
            // stored as 0 with ScoreIsKnown false.
            double? score = null;
            bool scoreIsKnown = false;

            Activity rootActivity = GetRootActivity();
            double scaledScore = rootActivity.RunTime.ScoreScaled;
            if (scaledScore != Double.MinValue)
            {
                scoreIsKnown = true;
                score = scaledScore * 100;
            }

            // This local summary hides the field, so the result is only returned. Callers must
            // pass it to SetRegistrationSummary to cache it.
            RegistrationSummary registrationSummary = new RegistrationSummary();
            registrationSummary.CompletionStatus = rootActivity.RunTime.CompletionStatus.ToCompletion();
            registrationSummary.SuccessStatus = rootActivity.RunTime.SuccessStatus.ToSuccess();
            registrationSummary.ScoreIsKnown = scoreIsKnown;
            registrationSummary.Score = score.GetValueOrDefault();
            // The tracked time value is divided by 100 to give seconds; for example, a value of
            // 12300 yields 123.
            registrationSummary.TotalSecondsTracked = rootActivity.RunTime.TotalTimeTracked.Value/100; // ISO8601 standard doesn't allow smaller increments.
            return registrationSummary;
        }

        /// <summary>
        /// This will fix a TCR registration created under an old SCORM Engine, so that it has activity runtimes.
        /// Almost certainly only needed for the conversion scenario where SCORM Engine retains SCORM content, and
        /// TCR coexists.
        /// </summary>
        public void EnsureRegistrationHasRunTime(ExternalConfiguration externalConfig, ExternalRegistrationId externalRegId)
        {
            // The backfill runs only when the root runtime is missing. The new runtime is
            // persisted and also assigned in memory, so later calls skip this branch.
            if (this.GetRootActivity().RunTime == null)
            {
                //Get the old registration summary out of xml
                RegistrationSummary oldRegistrationSummary = Retrieve.Implementation.GetRegistrationSummary(externalRegId, externalConfig);
                // Create new run time 
                ActivityRunTime arrt = new ActivityRunTime(oldRegistrationSummary, this.Package.LearningStandard);
                Persist.Implementation.AddActivityRunTime(externalConfig.EngineTenant.Id, this.GetRootActivity().DatabaseIdentifier, arrt, "TinCanRegistrationUpgrade", externalConfig.CreateDataHelper());
                this.GetRootActivity().RunTime = arrt;
            }
        }
        public void SetRegistrationSummary(RegistrationSummary registrationSummary)
        {
            this.registrationSummary = registrationSummary;
        }

        /// <summary>
        /// Returns the cached summary, which may be null for a registration built from a
        /// constructor that does not set it.
        /// </summary>
        public override RegistrationSummary GetRegistrationSummary()
        {
            return registrationSummary;
        }

        /// <summary>
        /// Skips the cached summary and uses Registration's own summary, stamping it with this
        /// registration's xAPI id.
        /// </summary>
        public RegistrationSummary BaseGetRegistrationSummary()
        {
            RegistrationSummary summary = base.GetRegistrationSummary();
            summary.XAPIRegistrationId = TinCanRegistrationId;
            return summary;
        }

        public string TinCanRegistrationId
        {
            get { return tinCanRegistrationId; }
            set { tinCanRegistrationId = value; }
        }
    }
}
