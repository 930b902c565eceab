// Stand-in for outside servers (YouTube Data API v3, an xAPI id callback, a remote xAPI store): a small HTTP host on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace LocalServices
{
    /// <summary>One HTTP listener on 127.0.0.1 that hands each request to the stand-in serving its path.</summary>
    public class LocalServiceHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public LocalServiceHost(int port)
        {
            Port = port;
            YouTube = new YouTubeDataApi();
            XapiIds = new XapiIdCallback();
            Statements = new XapiStatementStore();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "LocalServiceHost" };
            thread.Start();
        }

        public int Port { get; private set; }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Answers under /youtube/v3/.</summary>
        public YouTubeDataApi YouTube { get; private set; }

        /// <summary>Answers POST /xapi/ids.</summary>
        public XapiIdCallback XapiIds { get; private set; }

        /// <summary>Answers POST and GET /xapi/statements.</summary>
        public XapiStatementStore Statements { get; private set; }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            StandInResponse answer;
            try
            {
                string path = request.Url.AbsolutePath.TrimEnd('/');
                string body = null;
                if (request.HasEntityBody)
                {
                    using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                }
                if (path.StartsWith("/youtube/v3/", StringComparison.OrdinalIgnoreCase) && request.HttpMethod == "GET")
                {
                    answer = YouTube.Answer(path.Substring("/youtube/v3/".Length), request.QueryString);
                }
                else if (path.Equals("/xapi/ids", StringComparison.OrdinalIgnoreCase) && request.HttpMethod == "POST")
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string name in request.Headers.AllKeys)
                    {
                        headers[name] = request.Headers[name];
                    }
                    answer = XapiIds.Answer(body, headers);
                }
                else if (path.Equals("/xapi/statements", StringComparison.OrdinalIgnoreCase) && (request.HttpMethod == "POST" || request.HttpMethod == "GET"))
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string name in request.Headers.AllKeys)
                    {
                        headers[name] = request.Headers[name];
                    }
                    answer = Statements.Answer(request.HttpMethod, body, headers);
                }
                else
                {
                    answer = StandInResponse.Error(404, "notFound", "No stand-in serves " + request.HttpMethod + " " + path);
                }
            }
            catch (Exception e)
            {
                answer = StandInResponse.Error(500, "backendError", e.Message);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer.Body));
            context.Response.StatusCode = answer.StatusCode;
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }

        /// <summary>
        /// Runs the stand-ins until the process is stopped:
        /// LocalServices.exe [port] [youtube-key] [videos.json] [statements-authorization], where videos.json is an array of
        /// YouTubeDataApi.Video and statements-authorization the Authorization header the statement store asks for.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            using (var host = new LocalServiceHost(port))
            {
                if (args.Length > 1)
                {
                    host.YouTube.ApiKey = args[1];
                }
                if (args.Length > 2)
                {
                    host.YouTube.Videos.AddRange(JsonConvert.DeserializeObject<List<YouTubeDataApi.Video>>(File.ReadAllText(args[2])));
                }
                if (args.Length > 3)
                {
                    host.Statements.RequiredAuthorization = args[3];
                }
                Console.WriteLine("Local stand-ins listening at " + host.BaseUrl + " (youtube/v3/, xapi/ids, xapi/statements)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    public class StandInResponse
    {
        public int StatusCode { get; set; }
        public object Body { get; set; }

        public static StandInResponse Ok(object body)
        {
            return new StandInResponse { StatusCode = 200, Body = body };
        }

        /// <summary>The error shape Google APIs answer with.</summary>
        public static StandInResponse Error(int code, string reason, string message)
        {
            return new StandInResponse
            {
                StatusCode = code,
                Body = new { error = new { code = code, message = message, errors = new[] { new { message = message, domain = "global", reason = reason } } } }
            };
        }
    }
}
