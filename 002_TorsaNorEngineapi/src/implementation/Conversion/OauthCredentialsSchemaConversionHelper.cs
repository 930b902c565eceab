/*
 * Converts v1 OAuth credentials to the v2 schema by copying the consumer key and shared secret,
 * and returns null for null input.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	class OauthCredentialsSchemaConversionHelper
	{
		public static v2Models.OAuthCredentialsSchema ToV2(model.OauthCredentialsSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.OAuthCredentialsSchema();

			dest.ConsumerKey = src.ConsumerKey;
			dest.SharedSecret = src.SharedSecret;

			return dest;
		}
	}
}
