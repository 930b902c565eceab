/*
 * Holds the settings for one outgoing HTTP request, which callers fill in and pass to
 * HttpUtil.MakeWebRequest. Only the Uri constructors set GET, a 5000 ms timeout and redirect
 * following; the parameterless one leaves Method, Url and TimeoutMS unset. The nested ClientCert
 * names a certificate file and keeps a loaded certificate in a cache shared by every instance.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Caching;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic {
	public class HttpRequestParameters {
		public HttpRequestParameters() {
			RaiseExceptionOnErrorStatusCode = true;
			Headers = new Dictionary<string, string>();
		}

		public HttpRequestParameters(Uri url)
			: this(url, false) {
		}

		public HttpRequestParameters(Uri url, bool parseCredentialsFromUrl)
			: this() {
			Headers = new Dictionary<string, string>();
			Method = "GET";
			TimeoutMS = 5000;
			Url = url;
			AutoFollowRedirects = true;
			
			// Credentials come from the URL only when asked for: user info "u:p" gives Username
			// "u" and Password "p", and any text after a second colon is dropped.
			if (parseCredentialsFromUrl && !string.IsNullOrEmpty(url.UserInfo)) {
					// A user info with no colon leaves the Password empty.
					string[] userInfo = url.UserInfo.Split(new[] {':'});
					Username = userInfo[0];
					Password = userInfo.Length > 1 ? userInfo[1] : string.Empty;
				}
			
		}

		/// <summary>
		/// Chains through the Uri constructor with credential parsing off, so credentials come only
		/// from the arguments. Every header key and value must be a string or the casts throw.
		/// </summary>
		public HttpRequestParameters(string url, int timeOutMs, IDictionary headers, string username, string password)
			: this(new Uri(url)) {
			TimeoutMS = timeOutMs;
			foreach (object key in headers.Keys) {
				this.Headers.Add((string) key, (string) headers[key]);
			}
			this.Username = username;
			this.Password = password;
		}

		public string Method { get; set; }
		public Uri Url { get; set; }
		public bool RaiseExceptionOnErrorStatusCode { get; set; }
		public int TimeoutMS { get; set; }
		public Dictionary<string, string> Headers { get; private set; }
		public bool AutoFollowRedirects { get; set; }
		public string Accept { get; set; }
		public string ContentType { get; set; }

		public string Username { get; set; }
		public string Password { get; set; }

		public byte[] Body { get; set; }

		public ClientCert ClientCertificate { get; set; }

		public void AddQSParameters(IDictionary<string, string> parameters) {
			string urlString = Url.AbsoluteUri;

			foreach (string key in parameters.Keys) {
				urlString += (urlString.Contains("?") ? "&" : "?") + key + "=" + HttpUtility.UrlEncode(parameters[key]);
			}

			Url = new Uri(urlString);
		}

		public class ClientCert {
			/// <summary>
			/// Static, so every ClientCert with the same Filename shares one entry, whatever its
			/// Password.
			/// </summary>
			private static readonly ICache<string, object> certCache;

			static ClientCert() {
				certCache = new SizeTriggeredResetCache<string, object>(10, 5000);
			}

			public ClientCert(string filename, string password) {
				Filename = filename;
				Password = password;
			}

			public string Filename { get; private set; }

			public string Password { get; private set; }

			public object CachedCertificate {
				get { return certCache[Filename]; }
				set { certCache[Filename] = value; }
			}
		}
	}
}
