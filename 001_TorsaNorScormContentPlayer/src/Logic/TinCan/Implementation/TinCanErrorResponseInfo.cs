/*
 * Carries the request, response, URL, status code and message for building a TinCan error reply.
 * Context, exception, HTTP method and statements text are optional and are set after construction.
 */
using System;

using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
    public class TinCanErrorResponseInfo {
        public TinCanErrorResponseInfo(HttpRequest request, HttpResponse response, string requestUrl,
            int statusCode, string errorMessage) {
            if (request == null)
                throw new ArgumentNullException("request");
            Request = request;

            if (response == null)
                throw new ArgumentNullException("response");
            Response = response;

            // An empty URL is rejected too, with the same ArgumentNullException as a null one.
            if (string.IsNullOrEmpty(requestUrl))
                throw new ArgumentNullException("requestUrl");
            RequestUrl = requestUrl;
                        
            StatusCode = statusCode;

            ErrorMessage = errorMessage;
        }

        public HttpRequest Request { get; private set; }
        public HttpResponse Response { get; private set; }
        public string RequestUrl { get; private set; }

        /// <summary>
        /// Unlike the request fields, the status and message can still be changed after
        /// construction.
        /// </summary>
        public int StatusCode { get; set; }
        public string ErrorMessage { get; set; }

        public TCAPIContext Context { get; set; }
        public Exception Exception { get; set; }


        public string HttpMethod { get; set; }
        public string StatementsText { get; set; }
    }
}
