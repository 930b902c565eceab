/*
 * Validates a schema object with a fresh SchemaValidationContext in one of two ways: one logs each
 * error at debug or warning level, the other throws once validation finishes with errors.
 */
namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation {
	public static class SchemaValidation {
		public static void ValidateAndLog(ISchemaObject schemaObject, bool logToDebug) {
			SchemaValidationContext context = new SchemaValidationContext(new LoggingSchemaValidationAction(logToDebug));
			context.Validate(schemaObject);
		}

		public static void ValidateAndThrow(ISchemaObject schemaObject) {
			SchemaValidationContext context = new SchemaValidationContext(new ExceptionSchemaValidationAction());
			context.Validate(schemaObject);
		}
	}
}
