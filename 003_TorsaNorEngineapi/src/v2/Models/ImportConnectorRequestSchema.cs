using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportConnectorRequestSchema: IEquatable<ImportConnectorRequestSchema> {		
		public string ConnectorId { get; set; }

		public string ConnectorIdForContent { get; set; }

		public object MetadataForConnector { get; set; }

		public ImportConnectorRequestSchema() {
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
		public bool Equals(ImportConnectorRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportConnectorRequestSchema left, ImportConnectorRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportConnectorRequestSchema left, ImportConnectorRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
