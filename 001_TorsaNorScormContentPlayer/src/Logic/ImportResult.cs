/*
 * Carries the outcome of one import: manifest path, title, success flag, message, serialized
 * package id and parsed manifest. Warnings are derived from that manifest on each read. A new
 * result counts as successful with empty strings.
 */
using System;
using System.Net;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic {
	[Serializable]
	public class ImportResult {

		//Whole path to the manifest in the import
		private string manifestFilePath = "";
		private string title = "";
		private bool wasSuccessful = true;
		private string message = "";
		private Manifest manifest;
		/// <summary>
		/// Left null by default, unlike the string fields above.
		/// </summary>
		private string serializedExternalPackageId;

		public string ManifestFilePath {
			get {
				return manifestFilePath;
			}
			set {
				manifestFilePath = value;
			}
		}

		public string Title {
			get {
				return title;
			}
			set {
				title = value;
			}
		}

		public bool WasSuccessful {
			get {
				return wasSuccessful;
			}
			set {
				wasSuccessful = value;
			}
		}

		/// <summary>
		/// Persist failures come before parser warnings when both exist; with no manifest or both
		/// lists empty an empty array is returned.
		/// </summary>
		public string[] ParserWarnings {
			get {
				if (manifest == null) {
					return new string[0];
				}

				var manifestParserWarnings = manifest.ParserWarnings;
				var manifestPersistFailures = manifest.GetPersistFailures();

				if (manifestParserWarnings.Count > 0 && manifestPersistFailures.Count > 0) {
					var combinedArrayList = new System.Collections.ArrayList(manifestParserWarnings.Count + manifestPersistFailures.Count);
					combinedArrayList.AddRange(manifestPersistFailures);
					combinedArrayList.AddRange(manifestParserWarnings);

					return combinedArrayList.ToArray(typeof (string)) as string[];
				}
				if (manifestParserWarnings.Count > 0) {
					return manifestParserWarnings.ToArray(typeof (string)) as string[];
				}
				if (manifestPersistFailures.Count > 0) {
					return manifestPersistFailures.ToArray(typeof (string)) as string[];
				}
				return new string[0];
			}
		}

		/// <summary>
		/// Each warning is HTML-encoded into a list item; with no warnings the result is an empty
		/// styled list.
		/// </summary>
		public string FormattedParserWarnings {
			get {
				var warningString = new StringBuilder();
				warningString.Append("<ul style='margin-left: 20px'>");
				foreach (string warning in ParserWarnings) {
					warningString.Append("<li>" + WebUtility.HtmlEncode(warning) + "</li>");
				}
				warningString.Append("</ul>");
				return warningString.ToString();
			}
		}

		public string SerializedExternalPackageId {
			get {
				return serializedExternalPackageId;
			}
			set {
				serializedExternalPackageId = value;
			}
		}

		public string Message {
			get {
				return message;
			}
			set {
				message = value;
			}
		}

		public Manifest Manifest {
			get {
				return manifest;
			}
			set {
				manifest = value;
			}
		}
	}
}
