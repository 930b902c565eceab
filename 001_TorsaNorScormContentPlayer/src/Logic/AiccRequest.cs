/*
 * Turns an incoming AICC form post into the objects the player needs: the normalized command,
 * version and raw AICC data, plus the session, registration, activity and external configuration
 * the post refers to. The constructor splits on the session_id: a preview id carries the package
 * id, SCORM object id and configuration inline, while any other id is looked up as a stored
 * AiccSession whose registration is loaded through Delivery. The shared externalConfig is filled
 * in step by step along either path, so later lookups see what earlier parsing put there. Learner
 * details are fetched lazily, and the AICC data text is re-parsed into sorted name/value pairs on
 * each read.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class AiccRequest
    {
        public AiccRequest() { }

        /// <summary>
        /// Resolves everything from the form fields at once and throws
        /// ScormContentPlayerApplicationException when no activity matches, so a constructed
        /// instance always has a non-null Activity.
        /// </summary>
        public AiccRequest(HttpRequest request) : this()
        {
            Request = request;
			// Command is trimmed and upper-cased, so callers can compare it against upper-case
			// command names regardless of how the content sent it.
			string command = HttpUtil.GetFormValue(Request, "command").Trim()
				.ToUpperInvariant();
            this.Command = command;
			// Version is trimmed, upper-cased and then HTML-encoded, so the stored value is
			// already encoded.
			string version = HttpUtility.HtmlEncode(HttpUtil.GetFormValue(Request, "version").Trim()
				.ToUpperInvariant());
            this.Version = version;
            // The AICC data is kept exactly as posted; it is only split into pairs when
            // AiccDataNameValuePairs is read.
            string _AiccData = HttpUtil.GetFormValue(Request, "AICC_Data");
            this.AiccData = _AiccData;
            
			string session_id = HttpUtil.GetFormValue(Request, "session_id").Trim();

			// Build out all activity related pieces of AICC request.  
            externalConfig = Integration.Implementation.GetExternalConfigurationObject();

			string truncatedAiccSessionId = null; 	

			// Preview session ids start with a fixed prefix
			bool isPreview = session_id.StartsWith("PREVIEW");
            
            // A preview id is "PREVIEW", a two-digit length, that many characters of package id,
            // another two-digit length, the SCORM object id, then serialized configuration; for
            // example "PREVIEW03abc02xyREST" gives package "abc", object "xy" and "REST" for
            // ParseFromString.
            if (isPreview)
            {
                string scratch = session_id.Substring("PREVIEW".Length);
                string delimLenString = scratch.Substring(0, 2);
                Int32 delimLen = Convert.ToInt32(delimLenString);
                scratch = scratch.Substring(delimLenString.Length);
                string packageId = scratch.Substring(0, delimLen);
                scratch = scratch.Substring(packageId.Length);
                delimLenString = scratch.Substring(0, 2);
                delimLen = Convert.ToInt32(delimLenString);
                scratch = scratch.Substring(delimLenString.Length);
                string scormId = scratch.Substring(0, delimLen);
                scratch = scratch.Substring(scormId.Length);
                externalConfig.ParseFromString(scratch);

                // Preview runs have no stored session or registration, so tracking is off and the
                // registration id stays null.
                aiccSession = new AiccSession();
                aiccSession.IsTracking = false;
                aiccSession.ScormRegistrationId = null;

                externalPackageId = Integration.Implementation.GetExternalPackageIdFromScormPackageId(packageId, externalConfig);
                Package package = Retrieve.Implementation.GetPackageInfo(packageId, externalConfig);
                // The registration is built only to reach the package's activities; the activity
                // whose DatabaseIdentifier equals the object id from the session id is chosen.
                reg = new Registration("", package, false, false);
                foreach (Activity act in reg.Activities)
                {
                    if (act.ScormObject.DatabaseIdentifier == scormId)
                    {
						activity = act;
                        // Previewed activities always run in review mode with no credit.
                        activity.RunTime.Mode = new Mode(ModeValue.Review);
                        activity.RunTime.Credit = new Credit(CreditTypeValue.NoCredit);
                        break;
                    }
                }
				if (activity == null)
				{
					throw new ScormContentPlayerApplicationException("SCORM Object Id does not match any SCORM Object Id on the  previewed package. Looking for packageId/scormObjectId: " + packageId + "/" + scormId);
				}
                learnerInfo = new Learner("preview", "Learner", "Preview");
            }
            else
            {
				// An id counts as tilde-delimited only when it holds a tilde and splits into
				// exactly five parts.
				bool containsTildes = (session_id.Contains("~") && session_id.Split(new char[] { '~' }).Length == 5);
                // Check for GUID type session ids
                if (!containsTildes && session_id.Length > 36)
                {
                    // Any other id longer than 36 characters is read as a 36-character session key
                    // followed by serialized configuration; a 50-character id yields a
                    // 36-character key and a 14-character configuration string.
                    truncatedAiccSessionId = session_id.Substring(0, 36);
                    string tempExternalConfig = session_id.Substring(36);
                    externalConfig.ParseFromString(tempExternalConfig);

                } else
                {
                    truncatedAiccSessionId = session_id;
                }

                // The session is fetched with the configuration parsed so far, and that
                // configuration is then parsed again from the copy stored with the session.
                this.AiccSession = Retrieve.Implementation.GetAiccSession(truncatedAiccSessionId, externalConfig);
                externalConfig.ParseFromString(AiccSession.SerExternalConfiguration, true, false);

                externalRegId = Integration.Implementation.GetExternalRegistrationIdObject();
                externalRegId.ParseFromString(AiccSession.SerExternalRegistrationId, true, false);

				this.reg = Delivery.Implementation.GetRegistration(externalRegId, externalConfig);

                // The activity is matched on its AICC session id, ignoring case on both sides.
                foreach (Activity act in RegistrationInfo.Activities)
                {
                    if (act.AiccSessionId != null && act.AiccSessionId.ToLowerInvariant() == AiccSession.AiccSessionId.ToLowerInvariant())
                    {
                        this.activity = act;
                        // A true forceReview parameter switches the matched activity to review
                        // mode with no credit.
                        string flag = HttpUtil.GetParamValue(request, "forceReview");
                        if (flag != null && CommonFunctions.ConvertStringToBoolean(flag))
                        {
                            this.activity.RunTime.Mode = new Mode(ModeValue.Review);
                            this.activity.RunTime.Credit = new Credit(CreditTypeValue.NoCredit);
                        }

                        break;
                    }
                }

				if (activity == null)
				{
					throw new ScormContentPlayerApplicationException("Unable to locate the activity with id-" + this.ActivityId);
				}

                // Tracking is switched on only when the tracking parameter is present and converts
                // to true; absent or false values turn it off.
                string tracking = HttpUtil.GetParamValue(request, "tracking");
                if (tracking != null && CommonFunctions.ConvertStringToBoolean(tracking))
                {
                    this.AiccSession.IsTracking = true;
                }
                else
                {
                    this.AiccSession.IsTracking = false;
                }
            }
        }

        public HttpRequest Request { get; private set; }


        public string Command
        {
            get { return command; }
            set { command = value; }
        }
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string AiccData
        {
            get { return data; }
            set { data = value; }
        }

        public string ActivityId
        {
            get { return activityId; }
            set { activityId = value; }
        }

        public ExternalRegistrationId ExternalRegId
        {
            get { return externalRegId; }
            set { externalRegId = value; }
        }

        public ExternalConfiguration ExternalConfig
        {
            get { return externalConfig; }
            set { externalConfig = value; }
        }

        public ExternalPackageId ExternalPackageId
        {
            get { return externalPackageId; }
            set { externalPackageId = value; }
        }        

        public Activity Activity
        {
            get { return activity; }
            set { activity = value; }
        }

        public Registration RegistrationInfo
        {
            get { return reg; }
            set { reg = value; }
        }

        public Learner LearnerInfo
        {
            get
            {
                // In preview the constructor has already set a placeholder learner; otherwise the
                // learner is fetched from the external registration id on first read and cached.
                if (learnerInfo != null)
                {
                    return learnerInfo;
                }
                else
                {
                    learnerInfo = externalRegId.GetLearnerInformation(externalConfig);
                    return learnerInfo;
                }
            }
            set { learnerInfo = value; }
        }

        public AiccSession AiccSession
        {
            get { return aiccSession; }
            set { aiccSession = value; }
        }

        public SortedList AiccDataNameValuePairs
        {
            get
            {
                // The AICC data is parsed afresh on every read, so changes to AiccData show up at
                // once.
                SortedList pairs = ParseAiccNameValuePairs(this.AiccData);
                return pairs;
            }
        }


        /// <summary>
        /// Splits AICC data into a SortedList keyed by lower-case names; a null string throws, and
        /// a repeated name throws from SortedList.Add.
        /// </summary>
        public static SortedList ParseAiccNameValuePairs(string aiccData)
        {
            SortedList pairs = new SortedList();            

            // Carriage returns are removed first, so the split effectively breaks on line feeds
            // only.
            string[] aiccDataLines = aiccData.Replace("\r", "").Split("\r\n".ToCharArray());

            for (int i = 0; i < aiccDataLines.Length; i++)
            {
                if (ParsingFunctions.IsLineBlock(aiccDataLines[i]))
                {
                    // The [core] and [objectives_status] headers are skipped, since their contents
                    // are ordinary name=value lines; other headers not listed here are ignored.
                    switch (aiccDataLines[i].ToLowerInvariant())
                    {
                        case "[core]":
                            continue;
                            
                        case "[objectives_status]":
                            continue;

                        // Every line up to the next block header is gathered, each with "\r\n"
                        // appended, and stored as one value; the loop index is advanced past the
                        // gathered lines.
                        case "[core_lesson]":
                            // concat next line until we hit a block statement
                            StringBuilder lesson_location = new StringBuilder();
                            while (i + 1 < aiccDataLines.Length
                                && !ParsingFunctions.IsLineBlock(aiccDataLines[i + 1]))
                            {
                                lesson_location.Append(aiccDataLines[i + 1] + "\r\n");
                                i++;
                            }
                            pairs.Add("core_lesson", lesson_location.ToString());
                            break;

                        case "[comments]":
                            StringBuilder comments = new StringBuilder();
                            while (i + 1 < aiccDataLines.Length
                                && !ParsingFunctions.IsLineBlock(aiccDataLines[i + 1]))
                            {
                                comments.Append(aiccDataLines[i + 1] + "\r\n");
                                i++;
                            }
                            pairs.Add("comments", comments.ToString());
                            break;
                    }
                }
                else if (ParsingFunctions.IsNameValuePair(aiccDataLines[i]))
                {
                    // The line is split at its first '=' and the name is lower-cased and trimmed;
                    // "Lesson_Status = passed" is stored as "lesson_status" with value "passed".
                    pairs.Add(aiccDataLines[i].Substring(0, aiccDataLines[i].IndexOf("=")).ToLowerInvariant().Trim(),
                        aiccDataLines[i].Substring(aiccDataLines[i].IndexOf("=") + 1).Trim());
                }
            }
            return pairs;
        }

		
        /// <summary>
        /// Builds the registration id text, a tilde, the configuration text, the activity id and a
        /// closing tilde; registration "R", configuration "C" and activity 7 give "R~C7~".
        /// </summary>
        public static String CreateSessionId(Int32 activityId, ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            return externalReg.ToString() + "~" + externalConfig.ToString() +
				   activityId + "~";
        }
        
        private string command;
        private string sessionId;
        private string version;
        private string data;
        private string activityId;

        private AiccSession aiccSession;
        private ExternalRegistrationId externalRegId;
        private ExternalConfiguration externalConfig;
        private ExternalPackageId externalPackageId;
        private Learner learnerInfo;

        private Registration reg;
        private Activity activity;


    }
}
