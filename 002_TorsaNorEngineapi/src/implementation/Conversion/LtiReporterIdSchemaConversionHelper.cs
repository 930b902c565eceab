/*
 * Converts a v2 LTI reporter id result to v1 by copying LtiReporterId, and returns null for null
 * input.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	class LtiReporterIdSchemaConversionHelper
	{
		public static LtiReporterIdSchema ToV1(v2Models.LtiReporterIdSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new LtiReporterIdSchema();

			dest.LtiReporterId = src.LtiReporterId;

			return dest;
		}
	}
}
