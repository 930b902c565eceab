using Nancy;
using Nancy.Bootstrapper;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.Engine.api.util
{
    // This file is used to configure error handling and hooks.
    // More info can be found at: https://github.com/NancyFx/Nancy/wiki/Register-code-to-execute-before-and-after-a-request by inserting hooks into Nancy's request pipeline.
    // Authentication is handled in another file.
    public class ApiConfiguration : IApplicationStartup
    {
        /// <summary>
        /// One logger instance is shared by every hook, and so by all requests.
        /// </summary>
        private ApiRequestLogger logger = new ApiRequestLogger();

        public void Initialize(IPipelines pipelines)
        {
            /* Register this callback to be called whenever a request generates an error (after going through the error handlers, if any). 
             * Uses ErrorHandler.OnError.
             */
            pipelines.OnError += (ctx, ex) =>
            {
                // The error is logged before the JSON reply is built, so it is recorded even if
                // building the reply fails.
                logger.LogError(new NancyContextWrapper(ctx), ex);
                return ErrorHandler.OnError(ctx, ex);
            };


            /* Register this callback to be called before any request is handled. 
             * It's to handle all Nancy-bound requests (including Dashboard ones), which doesn't include anything else accessed through http on the Nancy server. */
            pipelines.BeforeRequest += (ctx) =>
            {
                logger.LogRequest(new NancyContextWrapper(ctx), ApiRequestLogger.RequestPhase.Before);
                // Returning null lets the request carry on to its route; returning a response here
                // would cut it short.
                return null;
            };


            // Register this callback to be called after all other request hooks and after the response is generated.
            // Uses the above method to print details about the request.
            pipelines.AfterRequest += (ctx) =>
            {
                // The root path and dashboard requests are left out of the after-request log,
                // though they are still logged before the request.
                if (ctx.Request.Path.Equals("/") || ctx.Request.Path.StartsWith(ApiBootstrapper.NancyDashboardPath))
                    return;
                logger.LogRequest(new NancyContextWrapper(ctx), ApiRequestLogger.RequestPhase.After);
            };
        }
    }
}
