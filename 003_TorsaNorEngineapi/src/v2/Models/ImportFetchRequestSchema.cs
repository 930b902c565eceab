using System;
using System.Linq;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportFetchRequestSchema: IEquatable<ImportFetchRequestSchema> {		
		/// <summary>
		/// URI to fetch the course from
		/// </summary>
		public string Url { get; set; }

		public string ContentType { get; set; }

		public MediaFileMetadataSchema MediaFileMetadata { get; set; }

		public ImportFetchRequestSchema() {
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
		public bool Equals(ImportFetchRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportFetchRequestSchema left, ImportFetchRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportFetchRequestSchema left, ImportFetchRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
