using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class IntegerResultSchema: IEquatable<IntegerResultSchema> {		
		public int? Result { get; set; }

		public IntegerResultSchema() {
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
		public bool Equals(IntegerResultSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(IntegerResultSchema left, IntegerResultSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(IntegerResultSchema left, IntegerResultSchema right) {
			return !Equals(left, right);
		}
	}
}
