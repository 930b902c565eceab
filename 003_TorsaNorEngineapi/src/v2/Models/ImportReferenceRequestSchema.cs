using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportReferenceRequestSchema: IEquatable<ImportReferenceRequestSchema> {		
		/// <summary>
		/// URI to access the course
		/// </summary>
		public string Url { get; set; }

		public string WebPathToCourse { get; set; }

		public MediaFileMetadataSchema MediaFileMetadata { get; set; }

		public ImportReferenceRequestSchema() {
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
		public bool Equals(ImportReferenceRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportReferenceRequestSchema left, ImportReferenceRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportReferenceRequestSchema left, ImportReferenceRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
