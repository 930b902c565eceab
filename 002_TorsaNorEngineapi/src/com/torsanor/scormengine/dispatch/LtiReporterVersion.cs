namespace com.torsanor.scormengine.dispatch
{
	/// <summary>
	/// An enumeration of accepted LTI reporter versions
	/// </summary>
	public enum LtiReporterVersion
	{
		/// <summary>
		/// The first member is the enum default, so an unset version reads as Lti10Extension.
		/// </summary>
		Lti10Extension,

		Lti11
	}
}
