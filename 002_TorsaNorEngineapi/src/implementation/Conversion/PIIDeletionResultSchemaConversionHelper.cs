/*
 * Converts the outcome of a PII deletion job between v1 and v2. Job id and message are copied, and
 * the status enum is carried across between members with different names.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	class PIIDeletionResultSchemaConversionHelper
	{
		public static v2Models.PIIDeletionResultSchema ToV2(model.PIIDeletionResultSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.PIIDeletionResultSchema();


			dest.JobId = src.JobId;
			dest.Message = src.Message;
			// The v1 DeleteStatus becomes the v2 JobStatus here, and ToV1 maps it back into
			// DeleteStatus, so both names must be changed together.
			dest.SetEnum("JobStatus", src.DeleteStatus);


			return dest;
		}
		public static model.PIIDeletionResultSchema ToV1(v2Models.PIIDeletionResultSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new model.PIIDeletionResultSchema();


			dest.JobId = src.JobId;
			dest.Message = src.Message;
			dest.SetEnum("DeleteStatus", src.JobStatus);


			return dest;
		}
	}
}
