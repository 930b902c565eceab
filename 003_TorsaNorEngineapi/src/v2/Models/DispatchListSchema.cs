using System;
using System.Collections.Generic;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	/// <summary>
	/// A list of dispatches
	/// </summary>
	public sealed class DispatchListSchema: IEquatable<DispatchListSchema> {		
		/// <summary>
		/// Dispatches previously defined
		/// </summary>
		public List<DispatchIdSchema> Dispatches { get; set; }	

		/// <summary>
		/// URL to the next page of results
		/// </summary>
		public string More { get; set; }

		public DispatchListSchema() {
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
		public bool Equals(DispatchListSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DispatchListSchema left, DispatchListSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DispatchListSchema left, DispatchListSchema right) {
			return !Equals(left, right);
		}
	}
}
