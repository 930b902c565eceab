using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class DispatchLti13InfoSchema: IEquatable<DispatchLti13InfoSchema> {		
		public string TargetLinkUri { get; set; }

		public DispatchLti13InfoSchema() {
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
		public bool Equals(DispatchLti13InfoSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DispatchLti13InfoSchema left, DispatchLti13InfoSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DispatchLti13InfoSchema left, DispatchLti13InfoSchema right) {
			return !Equals(left, right);
		}
	}
}
