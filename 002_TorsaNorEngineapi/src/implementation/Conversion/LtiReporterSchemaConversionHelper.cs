/*
 * Converts a v1 LTI reporter to v2 by copying the outcome URL, sourced id and version. The
 * credentials are passed to OauthCredentialsSchemaConversionHelper.ToV2, which gives null when
 * there are no credentials.
 */
using System;
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	class LtiReporterSchemaConversionHelper
	{
		public static v2Models.LtiReporterSchema ToV2(LtiReporterSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.LtiReporterSchema();

			dest.Credentials = OauthCredentialsSchemaConversionHelper.ToV2(src.Credentials);
			dest.OutcomeUrl = src.OutcomeUrl;
			dest.SourcedId = src.SourcedId;
			dest.Version = src.Version;

			return dest;
		}
	}
}
