/*
 * Logs how each API request ends. LogRequest with Before stamps the start time on the request
 * context. LogRequest with After adds query-time headers, logs status and elapsed milliseconds,
 * and counts the response by status code. LogError logs a failed request at a level chosen by the
 * HTTP code the exception maps to.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;

namespace TorsaNor.Engine.api.implementation
{
	public class ApiRequestLogger
	{
		private ILogger _logger = LoggingFacade.GetLogger(typeof(ApiRequestLogger));

		public enum RequestPhase
		{
			Before,
			After
		}

		public void LogRequest(IContextWrapper ctx, RequestPhase phase)
		{
			switch (phase)
			{
				case RequestPhase.Before:
					ctx.SetProperty("startTimeStamp", DateTime.UtcNow);
					break;
				case RequestPhase.After:
					foreach (var p in LoggingDataHelperWrapper.GetQueryTimeTotalHeaders())
					{
						ctx.Response.SetHeader(p.Key, p.Value);
					}

					// After relies on Before having stored startTimeStamp on the same context;
					// without it the unboxing cast fails.
					var start = (DateTime)ctx.GetProperty("startTimeStamp");
					var elapse = DateTime.UtcNow.Subtract(start);

					_logger.InfoFormat("Finished processing request to {0}. Returned with HTTP status code of {1}, and took {2} ms to respond. {3}",
						GetRequestDescription(ctx.Request), ctx.Response.StatusCode,
						elapse.TotalMilliseconds, LoggingDataHelperWrapper.GetQueryTimeTotalsForLogging() ?? "");

					MetricsHelper.MarkMeter("api_responses_total", "statusCode", ctx.Response.StatusCode.ToString());
					break;
				default:
					throw new NotImplementedException("Unimplemented phase: " + phase);
			}
		}

		public void LogError(IContextWrapper ctx, Exception ex)
		{
			var exHttpCode = HttpUtilities.GetExceptionHTTPCode(ex);
			var requestDesc = GetRequestDescription(ctx.Request);
			// A 404 is logged at debug only. A 409 goes to info with just the message, plus the
			// full exception at debug. Any code outside 400–499 goes to error with the exception.
			if (exHttpCode == 404)
			{
				//these happen a lot and are ok.  So, don't log unless debugging
				if (_logger.IsDebugEnabled)
				{
					_logger.Debug("API Object not found -- " + requestDesc);
				}
			}
			else if (exHttpCode >= 400 && exHttpCode < 500)
			{
				//otherwise log all 400 level only if INFO logging is enabled...
				if (_logger.IsInfoEnabled)
				{
					_logger.InfoFormat("Bad API Request ({0}) {1}: {2}",
						exHttpCode, requestDesc, ex.Message);
					if (_logger.IsDebugEnabled)
						_logger.Debug(string.Format("Bad API Request ({0}) {1}", exHttpCode, requestDesc), ex);
				}
			}
			else // Log all 500 level and non-HTTP exceptions with an error message
			{
				_logger.Error("Error processing API Request -- " + requestDesc, ex);
			}
		}

		private string GetRequestDescription(IRequestWrapper request)
		{
			return request.HttpMethod + " : " + request.Path;
		}
	}
}
