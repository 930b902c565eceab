using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportLti13LinkReferenceRequestSchema: IEquatable<ImportLti13LinkReferenceRequestSchema> {		
		public string Url { get; set; }

		public string Title { get; set; }

		public LtiLinkMetadataSchema LtiLinkMetadata { get; set; }

		public ImportLti13LinkReferenceRequestSchema() {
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
		public bool Equals(ImportLti13LinkReferenceRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportLti13LinkReferenceRequestSchema left, ImportLti13LinkReferenceRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportLti13LinkReferenceRequestSchema left, ImportLti13LinkReferenceRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
