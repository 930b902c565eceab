using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class EnabledSchema: IEquatable<EnabledSchema> {		
		public bool? Enabled { get; set; }

		public EnabledSchema() {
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
		public bool Equals(EnabledSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(EnabledSchema left, EnabledSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(EnabledSchema left, EnabledSchema right) {
			return !Equals(left, right);
		}
	}
}
