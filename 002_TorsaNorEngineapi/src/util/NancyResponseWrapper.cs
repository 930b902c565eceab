/*
 * Exposes a Nancy response to the logging layer through IResponseWrapper, so that layer can add
 * headers and read the status code.
 */
using Nancy;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.Engine.api.util
{
    public class NancyResponseWrapper : IResponseWrapper
    {
        public Response Response { get; private set; }

        private NancyResponseWrapper() { }

        /// <summary>
        /// The constructor is private, so this is the only way to create the wrapper, and it
        /// returns null when the context has no response yet; callers must check for null.
        /// </summary>
        public static NancyResponseWrapper Build(NancyContext ctx)
        {
            return ctx.Response == null? null
                    : new NancyResponseWrapper()
                    {
                        Response = ctx.Response,
                    };
        }

        public void SetHeader(string headerName, string headerValue)
        {
            Response.Headers.Add(headerName, headerValue);
        }

        public int StatusCode { get { return (int) Response.StatusCode; } }
    }
}
