/*
 * Converts the completion amount between the v1 model and the v2 model in both directions and
 * returns null for null input. Only the Scaled value is carried, and on the way to v1 it passes
 * through NullableHelper.GetEngineDouble.
 */
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class CompletionAmountSchemaConversionHelper
	{
		public static v2.Models.CompletionAmountSchema ToV2(model.CompletionAmountSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.CompletionAmountSchema()
			{
				Scaled = src.Scaled
			};
		}
		public static model.CompletionAmountSchema ToV1(v2.Models.CompletionAmountSchema src)
		{
			if(src == null)
			{
				return null;
			}
			return new model.CompletionAmountSchema()
			{
				Scaled = NullableHelper.GetEngineDouble(src.Scaled)
			};
		}
	}
}
