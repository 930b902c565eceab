using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	/// <summary>
	/// An object representing a destination. This is functionally the same as a DestinationSchema object, but with an
	/// Id and object type to keep it consistent with other list schemas
	/// </summary>
	public sealed class DestinationIdSchema: IEquatable<DestinationIdSchema> {		
		/// <summary>
		/// Id of this destination
		/// </summary>
		public string Id { get; set; }

		public DestinationSchema Data { get; set; }

		public DestinationIdSchema() {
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
		public bool Equals(DestinationIdSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DestinationIdSchema left, DestinationIdSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DestinationIdSchema left, DestinationIdSchema right) {
			return !Equals(left, right);
		}
	}
}
