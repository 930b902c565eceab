using System;
using System.Collections.Generic;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class IdListSchema: IEquatable<IdListSchema> {		
		public List<string> Ids { get; set; }	

		public IdListSchema() {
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
		public bool Equals(IdListSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(IdListSchema left, IdListSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(IdListSchema left, IdListSchema right) {
			return !Equals(left, right);
		}
	}
}
