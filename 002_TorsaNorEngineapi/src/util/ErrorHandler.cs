using System;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.Engine.api.util
{
    public class ErrorHandler
    {
        // This error handler takes any uncaught errors and returns a human-readable JSON error message, as well as setting the appropriate status code.
        // Must implement Func<NancyContext, Exception, dynamic>, hence why it takes ex as a parameter since that can't be gotten from the NancyContext object alone.
        public static Response OnError(NancyContext ctx, Exception ex)
        {
            // An empty inner exception falls through to the general case below.
            if (ex is ModelBindingException && ex.InnerException != null)
            {
                // ModelBinding exception's inner exception is a more accurate representation of the underlying problem
                return new MessageResponse(ex.InnerException.Message, 400);
            }
            // The status code comes from the type of the exception; the message is sent to the
            // client unchanged.
            return new MessageResponse(ex.Message, HttpUtilities.GetExceptionHTTPCode(ex));
        }
    }
}
