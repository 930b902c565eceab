using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportLti11LinkReferenceRequestSchema: IEquatable<ImportLti11LinkReferenceRequestSchema> {		
		/// <summary>
		/// URI to access the LTI11 course
		/// </summary>
		public string Url { get; set; }

		public string Key { get; set; }

		public string SharedSecret { get; set; }

		public string Title { get; set; }

		public LtiLinkMetadataSchema LtiLinkMetadata { get; set; }

		public ImportLti11LinkReferenceRequestSchema() {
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
		public bool Equals(ImportLti11LinkReferenceRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportLti11LinkReferenceRequestSchema left, ImportLti11LinkReferenceRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportLti11LinkReferenceRequestSchema left, ImportLti11LinkReferenceRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
