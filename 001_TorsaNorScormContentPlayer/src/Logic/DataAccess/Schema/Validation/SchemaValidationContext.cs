using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation {
	/// <summary>
	/// Walks a schema object and its children, reporting each error to the action with the scope it was found
	/// in (the names from the outermost object down, joined by '.'). When the outermost Validate returns, the
	/// action's OnPostValidation runs (which may throw).
	/// </summary>
	public class SchemaValidationContext {
		private readonly ISchemaValidationAction _action;
		private readonly List<string> _scope = new List<string>();

		public SchemaValidationContext(ISchemaValidationAction action) {
			_action = action;
		}

		public void Validate(ISchemaObject schemaObject) {
			_scope.Add(schemaObject.Name);
			try {
				schemaObject.ValidateSelfAndChildren(this);
			}
			finally {
				_scope.RemoveAt(_scope.Count - 1);
			}
			if (_scope.Count == 0) {
				_action.OnPostValidation();
			}
		}

		public void AddError(string message) {
			_action.OnError(string.Join(".", _scope), message);
		}

		public void AddError(string scope, string message) {
			var fullScope = new List<string>(_scope);
			fullScope.Add(scope);
			_action.OnError(string.Join(".", fullScope), message);
		}
	}
}
