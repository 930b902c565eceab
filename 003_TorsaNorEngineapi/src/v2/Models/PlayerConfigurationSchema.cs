using System;

namespace TorsaNor.Engine.api.v2.Models {
	/// <summary>
	/// Asks for the player's start-up configuration: a registration (and instance), or a course for a preview.
	/// </summary>
	public sealed class PlayerConfigurationSchema {
		public string RegistrationId { get; set; }

		public int? Instance { get; set; }

		public string CourseId { get; set; }
	}
}
