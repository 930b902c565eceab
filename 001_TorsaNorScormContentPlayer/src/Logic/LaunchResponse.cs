/*
 * Carries the messages, URLs, flags and cosmetic settings for a course launch response as plain
 * get/set properties that store and return values unchanged. A caller either fills the individual
 * pieces or passes a finished response string to the one-argument constructor. Nothing here links
 * the two forms.
 */
using System;
namespace TorsaNor.ScormContentPlayer.Logic {
	public class LaunchResponse {
		private string scpRequiredCode;
		private string courseLaunchedMessage;
		private string exitUrl;
		private string clickToLaunch;
		private string returnToLmsMessage;
		private string popupBlockedHeaderMessage;
		private string popupBlockedMessage;
		private string possiblePopupBlockerMessage;
		private string launchCourseText;
		private bool isMobile;
		private Cosmetics cosmeticInfo;
		private bool includeDispatchServerScript;
		private string privacyPolicyUrl;
		private string privacyPolicyAnchorText;
		
		/// <summary>
		/// The other string fields start as null, but this one starts empty, so
		/// RenderedLaunchResponse reads as "" on an instance made with the parameterless
		/// constructor.
		/// </summary>
		private String renderedLaunchResponse = "";

		/// <summary>
		/// Leaves every string except RenderedLaunchResponse null, both flags false and
		/// CosmeticInfo null until they are set.
		/// </summary>
		public LaunchResponse() {
		}

		/// <summary>
		/// Assigns through the property setter, so passing null replaces the empty default with
		/// null while every other field keeps its default.
		/// </summary>
		public LaunchResponse(String renderedLaunchResponse) {
			RenderedLaunchResponse = renderedLaunchResponse;
		}

		public string ScpRequiredCode {
			get {
				return scpRequiredCode;
			}
			set {
				scpRequiredCode = value;
			}
		}

		public string CourseLaunchedMessage {
			get {
				return courseLaunchedMessage;
			}
			set {
				courseLaunchedMessage = value;
			}
		}

		public string ExitUrl {
			get {
				return exitUrl;
			}
			set {
				exitUrl = value;
			}
		}

		public string ClickToLaunch {
			get {
				return clickToLaunch;
			}
			set {
				clickToLaunch = value;
			}
		}

		public string ReturnToLmsMessage {
			get {
				return returnToLmsMessage;
			}
			set {
				returnToLmsMessage = value;
			}
		}

		public string PopupBlockedHeaderMessage {
			get {
				return popupBlockedHeaderMessage;
			}
			set {
				popupBlockedHeaderMessage = value;
			}
		}

		public string PopupBlockedMessage {
			get {
				return popupBlockedMessage;
			}
			set {
				popupBlockedMessage = value;
			}
		}

		public string PossiblePopupBlockerMessage {
			get {
				return possiblePopupBlockerMessage;
			}
			set {
				possiblePopupBlockerMessage = value;
			}
		}

		public string LaunchCourseText {
			get {
				return launchCourseText;
			}
			set {
				launchCourseText = value;
			}
		}

		public Cosmetics CosmeticInfo {
			get {
                return cosmeticInfo;
			}
			set {
				cosmeticInfo = value;
			}
		}

		public bool IsMobile {
			get {
				return isMobile;
			}
			set {
				isMobile = value;
			}
		}

		/// <summary>
		/// The setter accepts null, so callers cannot rely on the empty default once a value has
		/// been assigned.
		/// </summary>
		public string RenderedLaunchResponse {
			get {
				return renderedLaunchResponse;
			}	
			set {
				renderedLaunchResponse = value;
			}
		}
		
		public bool IncludeDispatchServerScript {
			get {
				return includeDispatchServerScript;
			}	
			set {
				includeDispatchServerScript = value;
			}
		}
		
		public string PrivacyPolicyUrl {
			get {
				return privacyPolicyUrl;
			}	
			set {
				privacyPolicyUrl = value;
			}
		}

		public string PrivacyPolicyAnchorText {
			get {
				return privacyPolicyAnchorText;
			}	
			set {
				privacyPolicyAnchorText = value;
			}
		}
	}
}
