using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportAdHocReferenceRequestSchema: IEquatable<ImportAdHocReferenceRequestSchema> {		
		public string LearningStandard { get; set; }

		public string Title { get; set; }

		public string LaunchUrl { get; set; }

		public string XapiActivityId { get; set; }

		public string Cmi5PublisherId { get; set; }

		public string WebPathToCourse { get; set; }

		public ImportAdHocReferenceRequestSchema() {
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
		public bool Equals(ImportAdHocReferenceRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportAdHocReferenceRequestSchema left, ImportAdHocReferenceRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportAdHocReferenceRequestSchema left, ImportAdHocReferenceRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
