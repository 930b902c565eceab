/*
 * Builds a v1 import result from a v2 import job result as an extension method. Job id, status and
 * message are copied every time. The course title, web path, parser warnings, languages and course
 * summary are filled only when ImportResult is present.
 */
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

using ImportResultSchema = TorsaNor.Engine.api.model.ImportResultSchema;
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public static class ImportResultSchemaConversionHelper
	{
		public static ImportResultSchema ToV1(this ImportJobResultSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new ImportResultSchema();

			dest.JobId = src.JobId;
			dest.SetEnum("Status", src.Status);
			dest.Message = src.Message;

			// ImportResult is only present once the import has finished.
			if (src.ImportResult != null)
			{
				// A null Course leaves CourseTitle null instead of throwing, and
				// CourseSummarySchemaConversionHelper.ToV1 below likewise returns null for it.
				dest.CourseTitle = (src.ImportResult.Course == null) ? null : src.ImportResult.Course.Title;
				dest.WebPathToCourse = src.ImportResult.WebPathToCourse;
				dest.ParserWarnings = src.ImportResult.ParserWarnings;
				dest.CourseLanguages = src.ImportResult.CourseLanguages;

				dest.Course = CourseSummarySchemaConversionHelper.ToV1(src.ImportResult.Course);
			}

			return dest;
		}
	}
}
