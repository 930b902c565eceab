using System;

namespace TorsaNor.Engine.api.v2.Models {
	/// <summary>
	/// One value a setting accepts, with its description (see GeneratedEnumInformation).
	/// </summary>
	public sealed class SettingValidValue {
		public string Value { get; set; }

		public string ValueDescription { get; set; }

		/// <inheritdoc />
		public override string ToString() {
			return Value + ": " + ValueDescription;
		}
	}
}
