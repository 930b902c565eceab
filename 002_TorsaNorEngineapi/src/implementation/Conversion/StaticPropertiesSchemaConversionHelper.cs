/*
 * Maps static launch properties between the v1 and v2 models field by field. ToV2 copies all six
 * fields straight across. ToV1 also copies them, but settles the two scoring fields that v2 may
 * leave empty.
 */
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class StaticPropertiesSchemaConversionHelper
    {
        public static StaticPropertiesSchema ToV2(
            model.StaticPropertiesSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new StaticPropertiesSchema
            {
                CompletionThreshold = src.CompletionThreshold,
                LaunchData = src.LaunchData,
                MaxTimeAllowed = src.MaxTimeAllowed,
                ScaledPassingScore = src.ScaledPassingScore,
                ScaledPassingScoreUsed = src.ScaledPassingScoreUsed,
                TimeLimitAction = src.TimeLimitAction
            };

        }

        public static model.StaticPropertiesSchema ToV1(
            StaticPropertiesSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // ScaledPassingScore falls back to 0 when v2 gives no value, so an absent score and a
            // score of 0 look the same in v1. ScaledPassingScoreUsed is passed through
            // NullableHelper.GetValue marked IsRequired.
            return new model.StaticPropertiesSchema
            {
                CompletionThreshold = src.CompletionThreshold,
                LaunchData = src.LaunchData,
                MaxTimeAllowed = src.MaxTimeAllowed,
                ScaledPassingScore = src.ScaledPassingScore.HasValue ? src.ScaledPassingScore.Value : 0,
                ScaledPassingScoreUsed = NullableHelper.GetValue(src.ScaledPassingScoreUsed, "ScaledPassingScoreUsed", api.NonNullReason.IsRequired),
                TimeLimitAction = src.TimeLimitAction
            };

        }
    }
}
