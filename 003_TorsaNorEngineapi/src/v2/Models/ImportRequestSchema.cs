using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportRequestSchema: IEquatable<ImportRequestSchema> {		
		public ImportFetchRequestSchema FetchRequest { get; set; }

		public ImportReferenceRequestSchema ReferenceRequest { get; set; }

		public ImportMediaFileReferenceRequestSchema MediaFileReferenceRequest { get; set; }

		public ImportConnectorRequestSchema ConnectorReferenceRequest { get; set; }

		public ImportAdHocReferenceRequestSchema AdHocReferenceRequest { get; set; }

		public ImportLti11LinkReferenceRequestSchema Lti11LinkReferenceRequest { get; set; }

		public ImportRequestSchema() {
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
		public bool Equals(ImportRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportRequestSchema left, ImportRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportRequestSchema left, ImportRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
