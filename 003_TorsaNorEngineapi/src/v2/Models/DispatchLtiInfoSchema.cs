using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class DispatchLtiInfoSchema: IEquatable<DispatchLtiInfoSchema> {		
		public string Url { get; set; }

		public string ConsumerKey { get; set; }

		public string SharedSecret { get; set; }

		public DispatchLtiInfoSchema() {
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
		public bool Equals(DispatchLtiInfoSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DispatchLtiInfoSchema left, DispatchLtiInfoSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DispatchLtiInfoSchema left, DispatchLtiInfoSchema right) {
			return !Equals(left, right);
		}
	}
}
