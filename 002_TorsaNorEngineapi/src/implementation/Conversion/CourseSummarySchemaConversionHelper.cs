/*
 * Builds a v1 course summary from a v2 course schema, either singly or as a list. Required values
 * are pulled out with GetValue, and an absent registration count becomes -1. The update time is
 * turned into an ISO string, metadata goes through MetadataSchemaConversionHelper, and the
 * learning standard is mapped by name before it is set as an enum.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class CourseSummarySchemaConversionHelper
	{

		public static CourseSummarySchema ToV1(CourseSchema src)
		{
			if (src == null)
			{
				return null;
			}
			
			var dest = new CourseSummarySchema();

			// required fields just use GetX, fails if missing
			dest.Id = src.Id;
			dest.Version = src.Version.GetValue("Version", NonNullReason.IsRequired);

			dest.Title = src.Title;
			if (src.RegistrationCount.HasValue) {
				dest.RegistrationCount = src.RegistrationCount.GetEngineInt();
			} else {
				// -1 marks a count the v2 source did not supply. For example, a null
				// RegistrationCount yields -1, while a count of 3 yields 3 after GetEngineInt.
				dest.RegistrationCount = -1;
			}
	
			dest.Updated = SwaggerDateHelper.GetIsoDateTime(src.Updated);

			dest.Metadata = MetadataSchemaConversionHelper.ToV1(src.Metadata);

			if (src.CourseLearningStandard != null)
			{
				// The enum value is cast to Enum and turned into its name string, and
				// CourseSchemaFactory.convertStandardToV1 then maps that name. A null standard
				// leaves the field unset.
				dest.SetEnum(
					"CourseLearningStandard",
					CourseSchemaFactory.convertStandardToV1(((Enum)src.CourseLearningStandard).ToString())
				);
			}

			return dest;
		}

		/// <summary>
		/// Null input gives null. Each item is converted in order, and a null item becomes a null
		/// entry because ToV1 returns null for it.
		/// </summary>
		public static List<CourseSummarySchema> ToV1List(IList<CourseSchema> src) {
            if (src == null) {
                return null;
            }
            var retVal = new List<CourseSummarySchema>();
            foreach(var srcItem in src) {
                retVal.Add (ToV1 (srcItem));
            }
            return retVal;
        }
	}
}
