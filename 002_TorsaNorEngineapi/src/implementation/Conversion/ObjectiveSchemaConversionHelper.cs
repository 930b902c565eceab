/*
 * Each direction copies the id, the nested score through ScoreSchemaConversionHelper, the flat
 * score and progress fields, and three status enums. The list methods apply the single converters
 * index by index, and null input gives null throughout.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	/// <summary>
	/// Converts learning objectives, carrying the score and history fields in both directions.
	/// </summary>
	public class ObjectiveSchemaConversionHelper
	{
		public static v2Models.ObjectiveSchema ToV2(model.ObjectiveSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.ObjectiveSchema();

			dest.Id = src.Id;
			// Primary is copied directly to v2, whereas ToV1 requires it to be present.
			dest.Primary = src.Primary;

			// The nested score, the flat score fields and the status fields of v1 all go to v2.
			dest.Score = ScoreSchemaConversionHelper.ToV2(src.Score);
			dest.ScoreMax = src.ScoreMax;
			dest.ScoreMin = src.ScoreMin;
			dest.ScoreRaw = src.ScoreRaw;
			dest.PreviousScoreScaled = src.PreviousScoreScaled;
			dest.FirstScoreScaled = src.FirstScoreScaled;
			dest.ProgressMeasure = src.ProgressMeasure;
			dest.FirstSuccessTimeStamp = src.FirstSuccessTimeStamp;

			// The status enums are named by string literals, so renaming these members means these
			// strings must be changed as well.
			dest.SetEnum("ObjectiveCompletion", src.ObjectiveCompletion);
			dest.SetEnum("ObjectiveSuccess", src.ObjectiveSuccess);
			dest.SetEnum("PreviousObjectiveSuccess", src.PreviousObjectiveSuccess);

			return dest;
		}
		public static model.ObjectiveSchema ToV1(v2Models.ObjectiveSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new model.ObjectiveSchema();

			dest.Id = src.Id;
			// Primary must be present in the v2 object. It is read through GetValue with
			// NonNullReason.IsRequired, so a missing value is treated as a required-field failure
			// rather than given a default.
			dest.Primary = src.Primary.GetValue("Primary", NonNullReason.IsRequired);

			dest.Score = ScoreSchemaConversionHelper.ToV1(src.Score);
			dest.ScoreMax = src.ScoreMax;
			dest.ScoreMin = src.ScoreMin;
			dest.ScoreRaw = src.ScoreRaw;
			dest.PreviousScoreScaled = src.PreviousScoreScaled;
			dest.FirstScoreScaled = src.FirstScoreScaled;
			dest.ProgressMeasure = src.ProgressMeasure;
			dest.FirstSuccessTimeStamp = src.FirstSuccessTimeStamp;

			// Completion and previous success are set here and in ToV2 alike.
			dest.SetEnum("ObjectiveCompletion", src.ObjectiveCompletion);
			dest.SetEnum("ObjectiveSuccess", src.ObjectiveSuccess);
			dest.SetEnum("PreviousObjectiveSuccess", src.PreviousObjectiveSuccess);

			return dest;
		}
		/// <summary>
		/// Walks src by index and keeps its order. A null element becomes a null entry, since ToV2
		/// returns null for it.
		/// </summary>
		public static List<v2Models.ObjectiveSchema> ToV2List(IList<model.ObjectiveSchema> src)
		{
			if (src == null) {
				return null;
			}
			var dest = new List<v2Models.ObjectiveSchema>();
			for (int i=0; i < src.Count; ++i) {
				dest.Add(ToV2(src[i]));
			}
			return dest;
		}

		/// <summary>
		/// Has the same shape as ToV2List but calls ToV1 for each element.
		/// </summary>
		public static List<model.ObjectiveSchema> ToV1List(IList<v2Models.ObjectiveSchema> src)
		{
			if (src == null) {
				return null;
			}
			var dest = new List<model.ObjectiveSchema>();
			for (int i=0; i < src.Count; ++i) {
				dest.Add(ToV1(src[i]));
			}
			return dest;
		}
	}
}
