/*
 * Holds a launch token's ID, its expiry time, and the external registration and configuration it
 * belongs to. These are plain read-write properties with no validation, so any expiry check must
 * be made by code that reads Expiry.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
	public class LaunchToken
	{
		private string tokenId;
		private DateTime expiry;
		private ExternalRegistrationId externalRegistrationId;
		private ExternalConfiguration externalConfiguration;

		public string TokenId
		{
			get { return tokenId; }
			set { this.tokenId = value; }
		}

		public DateTime Expiry
		{
			get { return expiry; }
			set { this.expiry = value; }
		}

		public ExternalRegistrationId ExternalRegistrationId
		{
			get { return this.externalRegistrationId; }
			set { this.externalRegistrationId = value; }
		}

		public ExternalConfiguration ExternalConfiguration
		{
			get { return this.externalConfiguration; }
			set { this.externalConfiguration = value; }
		}
	}

}
