/*
 * Sends form-encoded HTTP POST requests and returns the response body as text, and turns a mailto
 * URL into a MailMessage. The POST overloads funnel into the Uri-and-string version. That version
 * writes the body, closes the request stream, then reads the whole response. ParseMailto stands
 * apart from the POST path.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Collections.Specialized;

namespace TorsaNor.ScormContentPlayer.Util {
	public class Communications {

		/// <summary>
		/// new Uri throws UriFormatException for a malformed or relative address before any request
		/// is made.
		/// </summary>
		public static string MakeHttpPostRequest(string postTo, NameValueCollection valuesToPost) {
			return MakeHttpPostRequest(new Uri(postTo), valuesToPost);
		}

		public static string MakeHttpPostRequest(Uri postTo, NameValueCollection valuesToPost) {
			// The body sent is exactly what the collection's ToString returns, and no further
			// encoding is applied here.
			return MakeHttpPostRequest(postTo, valuesToPost.ToString());
		}

		public static string MakeHttpPostRequest(Uri postTo, string valuesToPost) {
	
			string respText = "";
			
			WebRequest req = WebRequest.Create(postTo);
			req.Method = "POST";
			req.ContentLength = valuesToPost.Length;
			req.ContentType="application/x-www-form-urlencoded";
	
			StreamWriter stOut = null; 
	
			// Open a connection and stream the data out.
			stOut = new StreamWriter(req.GetRequestStream());
			stOut.Write(valuesToPost);
			// Closing the writer flushes the body and ends the request stream, which must happen
			// before GetResponse is called.
			stOut.Close();
	
			// Get the response
			WebResponse resp = req.GetResponse();
			using (StreamReader responseStream = new StreamReader(resp.GetResponseStream())) {
				respText = responseStream.ReadToEnd();
				responseStream.Close();
			}

			return respText;

		}

		
        public static MailMessage ParseMailto(string url)
        {
            Uri mailto = new Uri(url);
            if ((mailto.GetComponents(UriComponents.Scheme, UriFormat.Unescaped).ToLowerInvariant() != "mailto"))
            {
                throw new ArgumentException("Not a mailto URL");
            }
            string fullName = mailto.GetComponents(UriComponents.AbsoluteUri, UriFormat.Unescaped).Split(':')[1];
            string to = fullName.Split('?')[0];
            string query = mailto.GetComponents(UriComponents.Query, UriFormat.Unescaped);
            MailMessage msg = new MailMessage();
            if (!string.IsNullOrEmpty(query))
            {
                System.Collections.IDictionary querystrings = HttpUtil.ParseQueryString(query);
                foreach (string key in querystrings.Keys)
                {
                    // Keys match case-insensitively, and any key other than to, cc, subject or
                    // body is ignored.
                    switch (key.ToLowerInvariant())
                    {
                        case "to":
                            to = to + ((to.Length == 0) ? "" : ",") + querystrings[key];
                            break;
                        case "cc":
                            msg.CC.Add((string)querystrings[key]);
                            break;
						case "subject":
                            msg.Subject = (string)querystrings[key];
                            break;
                        case "body":
                            msg.Body = (string)querystrings[key];
                            break;
                    }
                }
            }
            // Add splits the comma-separated list into separate addresses, and an empty to throws
            // ArgumentException.
            msg.To.Add(to);
            return msg;
        }

	}
	

}
