using System;
using NodaTime;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class DispatchSchema: IEquatable<DispatchSchema> {		
		public string DestinationId { get; set; }

		public string CourseId { get; set; }

		public bool? AllowNewRegistrations { get; set; }

		public bool? Instanced { get; set; }

		public int? RegistrationCap { get; set; }

		public ZonedDateTime? ExpirationDate { get; set; }

		public bool? Enabled { get; set; }

		public int? RegistrationCount { get; set; }

		public ZonedDateTime? RegistrationResetDate { get; set; }

		public DispatchSchema() {
			SetupDefaults();
		}

		private void SetupDefaults() {
			AllowNewRegistrations = false;
			Instanced = false;
			RegistrationCap = 0;
			Enabled = false;
			RegistrationCount = 0;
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
		public bool Equals(DispatchSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DispatchSchema left, DispatchSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DispatchSchema left, DispatchSchema right) {
			return !Equals(left, right);
		}
	}
}
