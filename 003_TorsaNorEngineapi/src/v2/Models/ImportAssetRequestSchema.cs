using System;
using System.Linq;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportAssetRequestSchema: IEquatable<ImportAssetRequestSchema> {		
		/// <summary>
		/// URI to fetch the asset from
		/// </summary>
		public string FetchUrl { get; set; }

		public string Destination { get; set; }

		public ImportAssetRequestSchema() {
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
		public bool Equals(ImportAssetRequestSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportAssetRequestSchema left, ImportAssetRequestSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportAssetRequestSchema left, ImportAssetRequestSchema right) {
			return !Equals(left, right);
		}
	}
}
