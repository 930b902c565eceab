// Stand-in for a remote xAPI store (LRS) that the engine's statement pipes forward to: POST /xapi/statements takes a
// statement or an array, as JSON or as multipart/mixed (statements first, attachments after); GET lists what it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LocalServices
{
    public class XapiStatementStore
    {
        private readonly List<JObject> statements = new List<JObject>();
        private readonly object sync = new object();

        /// <summary>When set, a request must carry this value in its Authorization header.</summary>
        public string RequiredAuthorization { get; set; }

        /// <summary>The statements stored so far, in the order they came.</summary>
        public IList<JObject> Statements
        {
            get { lock (sync) { return statements.ToList(); } }
        }

        public StandInResponse Answer(string method, string body, IDictionary<string, string> headers)
        {
            string auth;
            if (RequiredAuthorization != null && (!headers.TryGetValue("Authorization", out auth) || auth != RequiredAuthorization))
            {
                return StandInResponse.Error(401, "unauthorized", "Missing or wrong Authorization header");
            }
            if (method == "GET")
            {
                return StandInResponse.Ok(new { statements = Statements, more = "" });
            }
            string contentType;
            headers.TryGetValue("Content-Type", out contentType);
            string json = (contentType ?? "").StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) ? FirstPart(body, contentType) : body;
            JToken parsed;
            try
            {
                parsed = JToken.Parse(json ?? "");
            }
            catch (Exception e)
            {
                return StandInResponse.Error(400, "invalid", "Statements are not JSON: " + e.Message);
            }
            var batch = parsed is JArray ? parsed.Children<JObject>().ToList() : new List<JObject> { (JObject)parsed };
            var ids = new List<string>();
            lock (sync)
            {
                foreach (JObject statement in batch)
                {
                    if (statement["id"] == null)
                    {
                        statement["id"] = Guid.NewGuid().ToString();
                    }
                    statements.Add(statement);
                    ids.Add((string)statement["id"]);
                }
            }
            return StandInResponse.Ok(ids);
        }

        /// <summary>The body of the first part of a multipart message (the statements).</summary>
        private static string FirstPart(string body, string contentType)
        {
            string boundary = contentType.Split(';').Select(p => p.Trim()).Where(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Substring("boundary=".Length).Trim('"')).FirstOrDefault();
            if (boundary == null || body == null)
            {
                return null;
            }
            string[] parts = body.Split(new[] { "--" + boundary }, StringSplitOptions.None);
            if (parts.Length < 2)
            {
                return null;
            }
            string part = parts[1];
            int start = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            return start < 0 ? null : part.Substring(start + 4).TrimEnd('\r', '\n');
        }
    }
}
