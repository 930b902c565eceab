using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportMediaFileReferenceRequestSchema: IEquatable<ImportMediaFileReferenceRequestSchema> {		
		public string Url { get; set; }

		public string ContentType { get; set; }

		public MediaFileMetadataSchema MediaFileMetadata { get; set; }

		public ImportMediaFileReferenceRequestSchema() {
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
		public bool Equals(ImportMediaFileReferenceRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportMediaFileReferenceRequestSchema left, ImportMediaFileReferenceRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportMediaFileReferenceRequestSchema left, ImportMediaFileReferenceRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
