/*
 * Holds the identifiers and tracking flag of one AICC session; each new instance gets a fresh GUID
 * string as its session id, the external ids start empty and tracking starts on.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;

	[Serializable]
	public class AiccSession
	{
        /// <summary>
        /// 36 is the length of a GUID in its default hyphenated text form, which is the form the
        /// session id field is set from.
        /// </summary>
        public const int GUID_LENGTH = 36;

		public string AiccSessionId
		{
			get { return aiccSessionId; }
			set { aiccSessionId = value; }
		}

        public string LegacyAiccSessionId
        {
            get { return legacyAiccSessionId; }
            set { legacyAiccSessionId = value; }
        }

		public string SerExternalRegistrationId
		{
			get { return serExternalRegistrationId; }
			set { serExternalRegistrationId = value; }
		}

		public string SerExternalConfiguration
		{
			get { return serExternalConfiguration; }
			set { serExternalConfiguration = value; }
		}

		public string ScormRegistrationId
		{
			get { return scormRegistrationId; }
			set { scormRegistrationId = value; }
		}

		public bool IsTracking
		{
			get { return isTracking; }
			set { isTracking = value; }
		}

		public string LaunchHistoryId 
		{
			get { return launchHistoryId; }
			set { launchHistoryId = value; }
		}

		public AiccSession() {}

		private string aiccSessionId = Guid.NewGuid().ToString();
        /// <summary>
        /// Unlike the other ids, the legacy session id and the launch history id start as null.
        /// </summary>
        private string legacyAiccSessionId;
		private string serExternalRegistrationId = string.Empty;
		private string serExternalConfiguration = string.Empty;
		private string scormRegistrationId = string.Empty;
		private bool isTracking = true;
		private string launchHistoryId;
	}
}
