using System;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation {
	/// <summary>
	/// Thrown when a schema definition fails validation; the message lists every error found.
	/// </summary>
	public class SchemaValidationException : Exception {
		public SchemaValidationException(string message) : base(message) {
		}
	}
}
