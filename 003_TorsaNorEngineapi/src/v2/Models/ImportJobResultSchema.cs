using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportJobResultSchema: IEquatable<ImportJobResultSchema> {		
		public string JobId { get; set; }

		public StatusEnum? Status { get; set; }

		public string Message { get; set; }

		public ImportResultSchema ImportResult { get; set; }

		public ImportJobResultSchema() {
			SetupDefaults();
		}

		private void SetupDefaults() {
		}	

		/// <inheritdoc />
		public override string ToString() {
			return this.PropertiesToString();
		}

		/// <inheritdoc />
		public override bool Equals(object obj) {
			return this.EqualsByProperties(obj);
		}

		/// <inheritdoc />
		public bool Equals(ImportJobResultSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportJobResultSchema left, ImportJobResultSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportJobResultSchema left, ImportJobResultSchema right) {
			return !Equals(left, right);
		}
	}
}
