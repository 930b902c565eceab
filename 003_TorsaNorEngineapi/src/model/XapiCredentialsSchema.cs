using System;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	/// <summary>
	/// An xAPI credential as API v1 reads and writes it; the post schema without the id.
	/// </summary>
	public class XapiCredentialsSchema
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public string Info { get; set; }

		public string Secret { get; set; }

		public Boolean IsEnabled { get; set; }

		public XapiCredentialsAuthTypeSchema Auth { get; set; }

		public XapiCredentialsPermissionsLevelSchema PermissionsLevel { get; set; }
	}
}
