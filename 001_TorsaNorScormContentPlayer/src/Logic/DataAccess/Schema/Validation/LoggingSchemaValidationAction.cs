using System;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation {
	/// <summary>
	/// Logging implementation of <see cref="ISchemaValidationAction"/>.
	/// </summary>
	/// <remarks>
	/// Errors found during schema validation are logged. Attempting to validate with a schema object that is
	/// not valid will not prevent usage of the schema object.
	/// </remarks>
	public class LoggingSchemaValidationAction : ISchemaValidationAction {
		private const string MessageFormat = "A schema validation error was detected for {0}: {1}";
		private readonly ILogger logger;
		private readonly bool debugMode;

		/// <summary>
		/// Uses the logger for this class. Passing a null logger to the other constructor throws.
		/// </summary>
		public LoggingSchemaValidationAction(bool debugMode) : this(LoggingFacade.GetLogger(typeof(LoggingSchemaValidationAction)), debugMode) { }

		public LoggingSchemaValidationAction(ILogger logger, bool debugMode) {
			if(logger == null) {
				throw new ArgumentNullException("logger");
			}

			this.logger = logger;
			this.debugMode = debugMode;
		}

		public void OnError(string scope, string message) {
			// In debug mode errors are logged at debug level to reduce noise; otherwise they are logged as warnings.
			if (debugMode) {
				logger.DebugFormat(MessageFormat, scope, message);
			}
			else {
				logger.WarningFormat(MessageFormat, scope, message);
			}
		}

		/// <summary>
		/// Errors are already logged as they arrive, so nothing is raised at the end and the schema
		/// object stays usable.
		/// </summary>
		public void OnPostValidation() {
			// Nothing to do
		}
	}
}
