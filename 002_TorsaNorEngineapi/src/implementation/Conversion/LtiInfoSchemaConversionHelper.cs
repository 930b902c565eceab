/*
 * Converts LTI information between the v1 LtiInfoSchema and the v2 DispatchLtiInfoSchema in both
 * directions. Consumer key, shared secret and URL are copied field by field, and null input gives
 * null.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class LtiInfoSchemaConversionHelper
	{
		public static v2Models.DispatchLtiInfoSchema ToV2(LtiInfoSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.DispatchLtiInfoSchema();

			dest.ConsumerKey = src.ConsumerKey;
			dest.SharedSecret = src.SharedSecret;
			dest.Url = src.Url;

			return dest;
		}
		public static LtiInfoSchema ToV1(v2Models.DispatchLtiInfoSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new LtiInfoSchema();

			dest.ConsumerKey = src.ConsumerKey;
			dest.SharedSecret = src.SharedSecret;
			dest.Url = src.Url;

			return dest;
		}
	}
}
