using System;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	/// <summary>
	/// A launch destination is an LMS (eg Moodle, Sakai, Schoology, OpenLMS etc) that will gain the ability to launch the
	/// course with this destination, including keeping track of security to
	/// ensure that only the expected students and staff may launch the course.
	/// This schema describes such a destination, using the LTI 1.3 standard in an
	/// interoperable way. The destination returned is the LTI 1.3 platform information that the LMS is expecting and knows
	/// how to deal with. In order to launch the course via this destination, configure the Moodle (or other LMS) tool to
	/// reference the clientId, PlatformId and DeploymentId in order to make use of this connection. The returned JWKS should
	/// be consumed by the LTI 1.3 tool.
	/// </summary>
	public sealed class DestinationSchema: IEquatable<DestinationSchema> {		
		/// <summary>
		/// A free-text name for the destination. Must not be empty. Any non-empty string is acceptable.
		/// </summary>
		public string Name { get; set; }

		public Lti13PlatformConfigurationSchema Lti13Data { get; set; }

		public DestinationSchema() {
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
		public bool Equals(DestinationSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(DestinationSchema left, DestinationSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DestinationSchema left, DestinationSchema right) {
			return !Equals(left, right);
		}
	}
}
