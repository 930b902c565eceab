/*
 * Carries the settings for one content launch attempt: learner, registration, cosmetics, debug and
 * storage options, and cookies. The package launch address is read and written through one
 * learning object, the first launchable one in the registration's package.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;
    using Configuration;
    using System.Net;

    [Serializable]
	public class AttemptInfo 
	{
		/// <summary>
		/// Leaves the settings-derived flags at their field defaults, which means prompting and
		/// send beacon are off and intermediate page load is on.
		/// </summary>
		[Obsolete]
        public AttemptInfo() {}
		
		/// <summary>
		/// Constructor that takes an IRegistrationSettings object to initialize based on our configuration.
		/// </summary>
		/// <param name="settings"></param>
		public AttemptInfo(IRegistrationSettings settings) {
			ShouldPromptOnClose = settings.PromptOnPlayerClose;
            PreferSendBeacon = settings.PreferSendBeacon;
			IntermediatePageLoadAtStart = settings.IntermediatePageLoadAtStart;
		}

		public string GetPackageLaunchHref() 
		{
			return GetFirstLaunchableLearningObject().Href;
		}

		public void SetPackageLaunchHref(string newPath) 
		{
			GetFirstLaunchableLearningObject().Href = newPath;
        }

        public string PathToCourse = string.Empty;
		public Learner LearnerInfo = new Learner();
		public Registration Reg;
		public Cosmetics CosmeticInfo;
		public string RedirectOnExitUrl = string.Empty;
		public DebugToCapture DebugInfoToCapture = new DebugToCapture();
		public bool ShouldSaveClientDebugLogs;
		public bool StoreDebugLogsInFileSystem;
		public bool ShouldPromptOnClose;
        public bool PreferSendBeacon;
		public NameValue[] GetQuerystringAdditions = new NameValue[0];
		public int MaxSSPStorage;
		public string CultureCode;
		public bool IntermediatePageLoadAtStart = true;
        public Cookie[] ContentAuthCookies = new Cookie[0];
        public string LaunchHistoryId;

		/// <summary>
		/// Reg must be set before this runs. An object qualifies if it is a SCO, and for a TinCan
		/// package the first object enumerated qualifies whatever its type; the exception is thrown
		/// when none qualifies.
		/// </summary>
		private LearningObject GetFirstLaunchableLearningObject() 
		{
			Package toReturn = Reg.Package;
			foreach (LearningObject obj in toReturn.AllLearningObjects.Values) 
			{
				if (obj.Type.Value.Equals(ScormTypeValue.SCO) || toReturn.LearningStandard.IsTinCan()) 
				{
					return obj;
				} 
			}
			throw new InvalidOperationException("No launchable activity found for package with id " + toReturn.Id);
		}
	}
}
