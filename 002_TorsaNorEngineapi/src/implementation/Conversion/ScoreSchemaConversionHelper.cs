/*
 * Converts a score between the V1 and V2 ScoreSchema. Only Scaled is carried, through
 * NullableHelper: FromEngineDouble toward V2 and GetEngineDouble toward V1. Null input returns
 * null.
 */
using TorsaNor.Engine.api.model;
using V1=TorsaNor.Engine.api.model;
using V2=TorsaNor.Engine.api.v2.Models;
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class ScoreSchemaConversionHelper
	{
        public static V2.ScoreSchema ToV2(ScoreSchema src)
        {
            if (src == null) { return null; }
            return new V2.ScoreSchema()
            {
                Scaled = NullableHelper.FromEngineDouble(src.Scaled),
            };
        }

        public static V1.ScoreSchema ToV1(V2.ScoreSchema src)
        {
            if (src == null) { return null; }
            return new V1.ScoreSchema()
            {
                Scaled = NullableHelper.GetEngineDouble(src.Scaled)
            };
        }
	}
}
