/*
 * Collects schema validation errors into one numbered message. If validation ends with at least
 * one error, it resets itself and throws a SchemaValidationException carrying that message.
 */
using System.Linq;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation {
	public class ExceptionSchemaValidationAction : ISchemaValidationAction {
		private int _errorCount;
		private readonly StringBuilder _message;

		public ExceptionSchemaValidationAction() {
			_message = new StringBuilder();
			Initialize();
		}

		private void Initialize() {
			_message.Clear();
			_message.AppendLine("Errors were encountered while validating the schema:");
			_errorCount = 0;
		}

		public void OnError(string scope, string message) {
			// The pre-increment numbers errors from 1, so the second error reads "2. scope:
			// message".
			_message.Append(++_errorCount);
			_message.Append(". ");
			_message.Append(scope);
			_message.Append(": ");
			_message.AppendLine(message);
		}

		public void OnPostValidation() {
			if (_errorCount > 0) {
				// Reset before the exception bubbles out in case multiple validations use the same instance
				var message = _message.ToString();
				Initialize();

				throw new SchemaValidationException(message);
			}
		}
	}
}
