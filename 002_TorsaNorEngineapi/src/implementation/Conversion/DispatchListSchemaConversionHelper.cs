/*
 * Converts a v1 dispatch list page to v2 by copying More and converting Dispatches through
 * DispatchIdSchemaConversionHelper.ToV2List.
 */
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class DispatchListSchemaConversionHelper
	{
		public static v2.Models.DispatchListSchema ToV2(model.DispatchListSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.DispatchListSchema()
			{
				More = src.More,
				Dispatches = DispatchIdSchemaConversionHelper.ToV2List(src.Dispatches)
			};
		}
	}
}
