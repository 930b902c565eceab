/*
 * Base for HTTP handlers that pass each request to a fresh TCAPIProcessor from the subclass, then
 * log the method, the URL and the elapsed time. The URL is read from context.Items["RequestUrl"],
 * so it must be stored there before ProcessRequest runs. IRequiresSessionState gives the handler
 * access to the session.
 */
using System;
using System.Web;
using System.Web.SessionState;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Util {
    public abstract class AbstractTCAPIHandler : IHttpHandler, IRequiresSessionState {
        private static readonly ILogger Logger = LoggingFacade.GetLogger( typeof( AbstractTCAPIHandler ) );

        protected abstract TCAPIProcessor GetNewProcessor();
        protected abstract string HandlerName { get; }

        /// <summary>
        /// Implimentation method for IHttpHandler.ProcessRequest
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest( HttpContext context ) {
            
            // The start time is taken before processing, so the logged duration covers the
            // processor's work.
            var handlerStart =  DateTime.Now.Ticks;

            // setup request Processor and process request
            var processor = GetNewProcessor();
            processor.ProcessRequest((string)context.Items["RequestUrl"], context.Request, context.Response );

            if (Logger.IsInfoEnabled) {
                var requestUrl = (string)context.Items["RequestUrl"];
                if (requestUrl.Contains("agent=")) {
                    // The agent query value is redacted before the URL reaches the log.
                    requestUrl = LogRedactor.Redact(requestUrl, "agent");
                }

                // A tick is 100 ns, so 25,000,000 elapsed ticks log as 2500 milliseconds.
                var handlerComplete = (DateTime.Now.Ticks - handlerStart) / TimeSpan.TicksPerMillisecond;
                Logger.InfoFormat("TCAPI {0} Handler processed method {1} for URL {2} in {3} milliseconds", HandlerName, context.Request.HttpMethod,
                    requestUrl, handlerComplete);
            }
        }

        /// <summary>
        /// This is implimentation method required by IHttpHandler 
        /// </summary>
        public bool IsReusable {
            // Returning false keeps ASP.NET from reusing one handler instance for later requests.
            get { return false; }
        }
    }
}
