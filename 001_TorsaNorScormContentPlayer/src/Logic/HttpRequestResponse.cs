/*
 * Carries the result of an outgoing HTTP request: the body stream and content type, plus the
 * status code and headers in the derived type.
 */
#region

using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Streaming;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic {
	public class HttpRequestBasicResponse {
		
		private string _bodyString;

		public InputStream Body { get; set; }

		public string ContentType { get; set; }

		/// <summary>
		/// Reads Body once, caches the text and closes the stream even if reading fails, so
		/// afterwards only this property gives the content. ToString goes through here, so
		/// formatting a response consumes its body.
		/// </summary>
		public string BodyString {
			get {
				if (Body == null) {
					return null;
				}
				if (_bodyString == null) {
					try {
						_bodyString = StreamUtil.ReadAsString(Body);
					}
					finally {
						Body.Close();
					}
				}
				return _bodyString;
			}
		}

		public override String ToString() {
			return String.Format("ContentType: {0}, Body: {1}", ContentType, new ToStringWrapper(BodyString));
		}
	}

	public class HttpRequestResponse : HttpRequestBasicResponse {
		public HttpRequestResponse() {
			// Header names match case-insensitively, and each name maps to all of its values.
			Headers = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);
		}

		public int StatusCode { get; set; }
		public IDictionary<string, IList<string>> Headers { get; private set; }

		public override String ToString() {
			return String.Format("StatusCode: {0}, {1}", StatusCode, base.ToString());
		}
	}
}
