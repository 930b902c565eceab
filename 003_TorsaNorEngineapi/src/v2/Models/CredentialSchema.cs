using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class CredentialSchema: IEquatable<CredentialSchema> {		
		public string Id { get; set; }

		public string Name { get; set; }

		public PermissionsSchema Permissions { get; set; }

		public CredentialSchema() {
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
		public bool Equals(CredentialSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(CredentialSchema left, CredentialSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(CredentialSchema left, CredentialSchema right) {
			return !Equals(left, right);
		}
	}
}
