// Stand-in for an LMS's on-demand id callback, which the engine's xAPI on-demand registrations connector posts
// {"idType": "registration|course|learner", "generated": "..."} to and which answers {"Id": "...", "ExpiresInSeconds": n}.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LocalServices
{
    public class XapiIdCallback
    {
        private static readonly string[] IdTypeNames = { "registration", "course", "learner" };
        private readonly Dictionary<string, string> assigned = new Dictionary<string, string>();
        private readonly Dictionary<string, int> counters = new Dictionary<string, int>();
        private readonly object sync = new object();

        public XapiIdCallback()
        {
            ExpiresInSeconds = 3600;
            Requests = new List<Request>();
        }

        /// <summary>The lifetime each answer gives its id.</summary>
        public int ExpiresInSeconds { get; set; }

        /// <summary>When set, a request must carry this value in its Authorization header.</summary>
        public string RequiredAuthorization { get; set; }

        /// <summary>Every request answered, in order.</summary>
        public List<Request> Requests { get; private set; }

        public class Request
        {
            public string IdType { get; set; }
            public string Generated { get; set; }
            public string AssignedId { get; set; }
            public IDictionary<string, string> Headers { get; set; }
        }

        /// <summary>Gives a chosen id to a generated one; otherwise ids are numbered per type ("learner-1", ...).</summary>
        public void Assign(string idType, string generated, string id)
        {
            lock (sync)
            {
                assigned[idType + "|" + generated] = id;
            }
        }

        public StandInResponse Answer(string body, IDictionary<string, string> headers)
        {
            if (RequiredAuthorization != null)
            {
                string auth;
                if (!headers.TryGetValue("Authorization", out auth) || auth != RequiredAuthorization)
                {
                    return StandInResponse.Error(401, "unauthorized", "Missing or wrong Authorization header");
                }
            }
            if (string.IsNullOrEmpty(body))
            {
                return StandInResponse.Error(400, "required", "Expected a JSON body");
            }

            JObject request = JObject.Parse(body);
            string idType = ReadIdType(request["idType"]);
            string generated = (string)request["generated"];
            if (idType == null || string.IsNullOrEmpty(generated))
            {
                return StandInResponse.Error(400, "invalidParameter", "idType must be registration, course or learner and generated must be given");
            }

            string id;
            lock (sync)
            {
                // The same generated id of a type always gets the same answer.
                string key = idType + "|" + generated;
                if (!assigned.TryGetValue(key, out id))
                {
                    int n;
                    counters.TryGetValue(idType, out n);
                    counters[idType] = ++n;
                    id = idType + "-" + n;
                    assigned[key] = id;
                }
                Requests.Add(new Request { IdType = idType, Generated = generated, AssignedId = id, Headers = headers });
            }
            return StandInResponse.Ok(new Dictionary<string, object> { { "Id", id }, { "ExpiresInSeconds", ExpiresInSeconds } });
        }

        /// <summary>The type may come as its name or as its number in registration, course, learner.</summary>
        private static string ReadIdType(JToken token)
        {
            if (token == null)
            {
                return null;
            }
            if (token.Type == JTokenType.Integer)
            {
                int i = (int)token;
                return i >= 0 && i < IdTypeNames.Length ? IdTypeNames[i] : null;
            }
            string name = ((string)token ?? "").ToLowerInvariant();
            return Array.IndexOf(IdTypeNames, name) >= 0 ? name : null;
        }
    }
}
