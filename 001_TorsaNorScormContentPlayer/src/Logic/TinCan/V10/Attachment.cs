using System;
using System.Net.Mime;
using Newtonsoft.Json;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10 {
	/// <summary>
	/// Describes a statement attachment. Validate checks the fields in declaration order and stops
	/// at the first failure.
	/// </summary>
	public class Attachment : IValidatable {

		private string usageType;

		private LangDictionary display;

		/// <summary>
		/// The description of an attachment associated with this statement.
		//Indicates the  purpose for including this attachment.
	    /// </summary>
		private LangDictionary description;

		private string contentType;

		private int length;

		private string sha2;

		private string fileUrl;

		public string UsageType {
			get { return usageType; }
			set { usageType = value; }
		}

		public LangDictionary Display {
			get { return display; }
			set { display = value; }
		}

		public LangDictionary Description {
			get { return description; }
			set { description = value; }
		}

		public string ContentType {
			get { return contentType; }
			set { contentType = value; }
		}

		public int Length {
			get { return length; }
			set { length = value; }
		}

		public string Sha2 {
			get { return sha2; }
			set { sha2 = value; }
		}

		public string FileUrl {
			get { return fileUrl; }
			set { fileUrl = value; }
		}

		public void Validate() {
			ValidationHelper.EnsureNotNull("usageType", UsageType);
			if (!AbsoluteUri.IsValid(UsageType, true)) {
				throw new ValidationException("usageType must be an absolute URI");
			}

			// Display is required. ApplyLanguagePreferences can null it, after which this check
			// fails.
			ValidationHelper.EnsureNotNull("display", Display);
			Display.Validate();

			if (Description != null) {
				Description.Validate();
			}

			try {
				// Constructed only to parse the value; null, empty and malformed values all
				// surface as ValidationException.
				new System.Net.Mime.ContentType(ContentType);
			} catch(Exception) {
				throw new ValidationException("contentType must be a valid Internet Media Type.");
			}

			// This failure throws InvalidArgumentException, not ValidationException, so callers
			// catching only the latter miss it.
			if (length <= 0) {
				throw new InvalidArgumentException("Attachment length property must be greater than zero.");
			}

			// sha2 is required; only its length is checked below.
			ValidationHelper.EnsureNotNull("sha2", Sha2);
			// Per TC Spec (source/TinCan/Spec/versions/1.0.0/Spec.md#sha2):
			//   Producing systems must generate an SHA256, SHA384 or SHA512 hash of attachment content. Consuming systems
			//   should evaluate the sha2 property to determine how to evaluate the attachment for changes. sha2 values
			//   must be 64, 96 or 128 characters in lenth respectively, lowercase, and must not use padding (.i.e., no
			//   "=" characters at the end). This enables lenth based type checks when handling the value.
			if (Sha2.Length != 64 && Sha2.Length != 96 && Sha2.Length != 128) {
				throw new ValidationException("Unexpected key length for sha2 field: " + Sha2.Length + "." +
											  "Valid lengths are 64, 96, and 128, corresponding to SHA-256, SHA-384, and SHA-512");
			}

			// fileUrl is optional. When present it is checked with the single-argument IsValid,
			// unlike usageType.
			if (FileUrl != null && !AbsoluteUri.IsValid(FileUrl)) {
				throw new ValidationException("fileUrl must be an absolute URL");
			}
		}

		/// <summary>
		/// Maps left empty by the filtering become null. If Display drops out this way, Validate
		/// then fails.
		/// </summary>
		public void ApplyLanguagePreferences(string[] languagePreferences) {
			if(Display != null) {
				Display.ApplyLanguagePreferences(languagePreferences);
				if (Display.Count == 0) {
					Display = null;
				}
			}
			if(Description != null) {
				Description.ApplyLanguagePreferences(languagePreferences);
				if (Description.Count == 0) {
					Description = null;
				}
			}
		}

	}
}
