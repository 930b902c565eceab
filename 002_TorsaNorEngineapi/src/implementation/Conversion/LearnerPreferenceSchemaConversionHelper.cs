/*
 * Converts learner preferences between v1 and v2. Language is copied as is. Audio level, delivery
 * speed and audio captioning go through FromEngineDouble and FromEngineInt toward v2, and through
 * GetEngineDouble and GetEngineInt toward v1, so the two directions use matching helper pairs.
 */
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class LearnerPreferenceSchemaConversionHelper
	{
		public static v2.Models.LearnerPreferenceSchema ToV2(model.LearnerPreferenceSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.LearnerPreferenceSchema()
			{
				AudioLevel = src.AudioLevel.FromEngineDouble(),
				Language = src.Language,
				DeliverySpeed = src.DeliverySpeed.FromEngineDouble(),
				AudioCaptioning = src.AudioCaptioning.FromEngineInt()
			};
		}

		public static model.LearnerPreferenceSchema ToV1(v2.Models.LearnerPreferenceSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new model.LearnerPreferenceSchema()
			{
				AudioLevel = src.AudioLevel.GetEngineDouble(),
				Language = src.Language,
				DeliverySpeed = src.DeliverySpeed.GetEngineDouble(),
				AudioCaptioning = src.AudioCaptioning.GetEngineInt()
			};
		}
	}
}
