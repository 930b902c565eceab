/*
 * Holds the roll-up of a registration: completion, success, score, tracked seconds and
 * CompletionStatOfFailedSuccessStat, plus access dates and the xAPI registration id. It moves this
 * data between three forms: XML through ToXmlElement and InitializeFromXml, database rows through
 * InitializeFromDbRow, and stored-procedure parameters through GetSPParams or GetUpdatedSPParams.
 * Statuses are written as lower-case enum names and parsed back case-insensitively, so each form
 * round-trips through the same names. The dates and the xAPI id are filled only from a row, and
 * the XML form carries none of them.
 */
using System;
using System.Collections;
using System.Xml;
using System.Globalization;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{

    public class RegistrationSummary
    {

        private long totalSecondsTracked;
        private Success successStatus = Success.UNKNOWN;
        private Completion completionStatus = Completion.UNKNOWN;
        private bool scoreIsKnown;
        private double score;
        /// <summary>
        /// Defaults to Unknown, which GetUpdatedSPParams treats as not set.
        /// </summary>
        private CompletionStatus completionStatOfFailedSuccessStat = new CompletionStatus(CompletionStatusValue.Unknown);

        public RegistrationSummary() {}

        public RegistrationSummary( XmlElement regSumElem )
        {
            InitializeFromXml(regSumElem);
        }

        public RegistrationSummary( DbRow dbRow )
        {
            InitializeFromDbRow(dbRow);
        }

        public XmlElement ToXmlElement( XmlDocument doc )
        {
            XmlElement regSumElem = doc.CreateElement("registrationSummary");

            regSumElem.AppendChild(XmlFunctions.CreateElementWithChild(doc, "completion", CompletionStatus.ToString().ToLowerInvariant()));
            regSumElem.AppendChild(XmlFunctions.CreateElementWithChild(doc, "success", SuccessStatus.ToString().ToLowerInvariant()));
            regSumElem.AppendChild(XmlFunctions.CreateElementWithChild(doc, "scoreIsKnown", ScoreIsKnown.ToString().ToLowerInvariant()));
            // Uses the invariant culture so that InitializeFromXml parses the value back the same
            // way. For example, 0.85 is written as "0.85" and never "0,85".
            regSumElem.AppendChild(XmlFunctions.CreateElementWithChild(doc, "score", Score.ToString(CultureInfo.InvariantCulture)));
            regSumElem.AppendChild(XmlFunctions.CreateElementWithChild(doc, "totalSecondsTracked", TotalSecondsTracked.ToString()));
            // Writes the enum value's name as it is, not lower-cased. InitializeFromXml passes
            // that text to the CompletionStatus string constructor.
            regSumElem.AppendChild(XmlFunctions.CreateElementWithChild(doc, "completionStatOfFailedSuccessStat", CompletionStatOfFailedSuccessStat.Value.ToString()));

            return regSumElem;
        }

        public void InitializeFromXml( XmlElement regSumElem )
        {
            string completion = XmlFunctions.GetImmediateChildByName(regSumElem, "completion").InnerText;
            string success = XmlFunctions.GetImmediateChildByName(regSumElem, "success").InnerText;
            string scoreIsKnown = XmlFunctions.GetImmediateChildByName(regSumElem, "scoreIsKnown").InnerText;
            string score = XmlFunctions.GetImmediateChildByName(regSumElem, "score").InnerText;
            string totalSecondsTracked = XmlFunctions.GetImmediateChildByName(regSumElem, "totalSecondsTracked").InnerText;
            string completionStatOfFailedSuccessStat = XmlFunctions.GetImmediateChildByName(regSumElem, "completionStatOfFailedSuccessStat").InnerText;
            
            // Enum.Parse with ignoreCase set to true accepts the lower-cased names that
            // ToXmlElement writes. An unrecognised name throws ArgumentException.
            CompletionStatus = ((Completion)Enum.Parse(typeof(Completion), completion, true));
            SuccessStatus = ((Success)Enum.Parse(typeof(Success), success, true));
            ScoreIsKnown = CommonFunctions.ConvertStringToBoolean(scoreIsKnown);
            Score = Double.Parse(score, CultureInfo.InvariantCulture);
            TotalSecondsTracked = (Int64.Parse(totalSecondsTracked));
            CompletionStatOfFailedSuccessStat = new CompletionStatus(completionStatOfFailedSuccessStat);
        }

        public ArrayList GetSPParams()
        {
            ArrayList parms = new ArrayList();

            parms.Add(new EngineSPParam("@completion", CompletionStatus.ToString().ToLowerInvariant()));
            parms.Add(new EngineSPParam("@success", SuccessStatus.ToString().ToLowerInvariant()));
            parms.Add(new EngineSPParam("@score_is_known", ScoreIsKnown));
            // When the score is unknown, 0.0 is sent instead of whatever Score holds.
            parms.Add(new EngineSPParam("@score", ScoreIsKnown ? Score : 0.0));
            parms.Add(new EngineSPParam("@total_seconds_tracked", TotalSecondsTracked));
            parms.Add(new EngineSPParam("@comp_of_failed_success", CompletionStatOfFailedSuccessStat.ToString().ToLowerInvariant()));

            return parms;
        }

        public ArrayList GetUpdatedSPParams()
        {
            ArrayList parms = new ArrayList();
            if(CompletionStatus != Completion.UNKNOWN) parms.Add(new EngineSPParam("@completion", CompletionStatus.ToString().ToLowerInvariant()));
            if(SuccessStatus != Success.UNKNOWN) parms.Add(new EngineSPParam("@success", SuccessStatus.ToString().ToLowerInvariant()));
            if(ScoreIsKnown){
                parms.Add(new EngineSPParam("@score_is_known", ScoreIsKnown));
                parms.Add(new EngineSPParam("@score", Score));
            }
            if(TotalSecondsTracked > 0) parms.Add(new EngineSPParam("@total_seconds_tracked", TotalSecondsTracked));
            if(CompletionStatOfFailedSuccessStat.Value != CompletionStatusValue.Unknown) parms.Add(new EngineSPParam("@comp_of_failed_success", CompletionStatOfFailedSuccessStat.ToString().ToLowerInvariant()));
            return parms;
        }

        public void InitializeFromDbRow( DbRow row )
        {
            string completion = row.GetString("completion");
            // A stored "0" means no status and maps to UNKNOWN. Any other text must be an enum
            // name, which is parsed case-insensitively.
            CompletionStatus = (completion == "0" ? Completion.UNKNOWN : ((Completion)Enum.Parse(typeof(Completion), completion, true)));
            string success = row.GetString("success");
            SuccessStatus = (success == "0" ? Success.UNKNOWN : ((Success)Enum.Parse(typeof(Success), success, true)));
            ScoreIsKnown = row.GetBoolean("score_is_known");
            Score = row.GetDouble("score");
            TotalSecondsTracked = row.GetLong("total_seconds_tracked");
            CompletionStatOfFailedSuccessStat = new CompletionStatus((CompletionStatusValue)Enum.Parse(typeof(CompletionStatusValue), row.GetString("comp_of_failed_success"), true));

            // The date columns are read only when create_dt_utc is non-null. Otherwise all four
            // dates keep their current values.
            if(!row.IsNull("create_dt_utc")){
                CreationDateUTC = row.GetTrueNullableDateTime("create_dt_utc");
                FirstAccessDateUTC = row.GetTrueNullableDateTime("firstaccess_dt_utc");
                CompletedDateUTC = row.GetTrueNullableDateTime("completed_dt_utc");
                NullableDateTime laDate = (row.GetTrueNullableDateTime("update_dt"));

                // last access in db isn't stored as UTC, so do the conversion here
                if(laDate != null) LastAccessDateUTC = new NullableDateTime(laDate.Value.ToUniversalTime());
            }

            // Read on every call, unlike the dates. The stored bytes are turned into a UUID
            // string.
            this.XAPIRegistrationId = EncryptUtils.ConvertDataToUuidString(row.GetBytes("tincan_registration_id"));
        }


        public NullableDateTime CreationDateUTC  { get; set; }

        public NullableDateTime FirstAccessDateUTC  { get; set; }

        public NullableDateTime LastAccessDateUTC { get; set; }

        public NullableDateTime CompletedDateUTC { get; set; }

        /// <summary>
        /// Neither initializer sets this. The cmi5 copy constructor copies it from another summary.
        /// </summary>
        public DateTime Updated { get; set; }

        public long TotalSecondsTracked
        {
            get { return totalSecondsTracked; }
            set { totalSecondsTracked = value; }
        }

        public Success SuccessStatus
        {
            get { return successStatus; }
            set { successStatus = value; }
        }

        public Completion CompletionStatus
        {
            get { return completionStatus; }
            set { completionStatus = value; }
        }

        public double Score
        {
            get { return score; }
            set { score = value; }
        }

        /// <summary>
        /// Gates Score in both parameter builders. When false, GetSPParams sends 0.0 for the score
        /// and GetUpdatedSPParams leaves out both score parameters.
        /// </summary>
        public bool ScoreIsKnown
        {
            get { return scoreIsKnown; }
            set { scoreIsKnown = value; }
        }

        public CompletionStatus CompletionStatOfFailedSuccessStat
        {
            get { return completionStatOfFailedSuccessStat; }
            set { completionStatOfFailedSuccessStat = value;  }
        }

        public string XAPIRegistrationId { get; set; }
    }
}
