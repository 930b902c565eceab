using System;
using NodaTime;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	/// <summary>
	/// An object representing a dispatch's registration count
	/// </summary>
	public sealed class DispatchRegistrationCountSchema: IEquatable<DispatchRegistrationCountSchema> {		
		/// <summary>
		/// The registration count of the given dispatch
		/// </summary>
		public int? RegistrationCount { get; set; }

		/// <summary>
		/// The date the registration count was last reset
		/// </summary>
		public ZonedDateTime? LastResetDate { get; set; }

		public DispatchRegistrationCountSchema() {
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
		public bool Equals(DispatchRegistrationCountSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DispatchRegistrationCountSchema left, DispatchRegistrationCountSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DispatchRegistrationCountSchema left, DispatchRegistrationCountSchema right) {
			return !Equals(left, right);
		}
	}
}
