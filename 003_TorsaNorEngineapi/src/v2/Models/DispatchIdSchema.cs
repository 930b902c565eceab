using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	/// <summary>
	/// An object representing a dispatch. This is functionally the same as a DispatchSchema object, but with an
	/// Id and object type to keep it consistent with other list schemas
	/// </summary>
	public sealed class DispatchIdSchema: IEquatable<DispatchIdSchema> {		
		/// <summary>
		/// Id of this dispatch
		/// </summary>
		public string Id { get; set; }

		public DispatchSchema Data { get; set; }

		public DispatchIdSchema() {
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
		public bool Equals(DispatchIdSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DispatchIdSchema left, DispatchIdSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DispatchIdSchema left, DispatchIdSchema right) {
			return !Equals(left, right);
		}
	}
}
