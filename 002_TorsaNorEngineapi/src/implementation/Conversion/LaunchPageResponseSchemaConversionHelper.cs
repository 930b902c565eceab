/*
 * Converts a v2 launch page response to v1 by copying its LaunchUrl, and returns null for null
 * input.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	class LaunchPageResponseSchemaConversionHelper
	{
		public static LaunchPageResponseSchema ToV1(v2Models.LaunchPageResponseSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new LaunchPageResponseSchema();

			dest.LaunchUrl = src.LaunchUrl;

			return dest;
		}
	}
}
