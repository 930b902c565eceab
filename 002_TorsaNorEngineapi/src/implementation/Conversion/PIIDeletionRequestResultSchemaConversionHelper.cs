/*
 * Converts the result of a PII deletion request, which holds only a job id, between v1 and v2 in
 * both directions. Null input yields null.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	class PIIDeletionRequestResultSchemaConversionHelper
	{
		public static v2Models.PIIDeletionRequestResultSchema ToV2(model.PIIDeletionRequestResultSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.PIIDeletionRequestResultSchema();

			dest.JobId = src.JobId;

			return dest;
		}

		public static model.PIIDeletionRequestResultSchema ToV1(v2Models.PIIDeletionRequestResultSchema src) {
			if (src == null) {
				return null;
			}
			var dest = new model.PIIDeletionRequestResultSchema();

			dest.JobId = src.JobId;

			return dest;
		}
	}
}
