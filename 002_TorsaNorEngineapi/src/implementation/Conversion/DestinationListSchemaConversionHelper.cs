/*
 * Converts a destination list page between v1 and v2 and returns null for null input. The More
 * value is copied unchanged, and the Destinations list is converted through
 * DestinationIdSchemaConversionHelper.
 */
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class DestinationListSchemaConversionHelper
	{
		public static v2.Models.DestinationListSchema ToV2(model.DestinationListSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.DestinationListSchema()
			{
				More = src.More,
				Destinations = DestinationIdSchemaConversionHelper.ToV2List(src.Destinations)
			};
		}

		public static model.DestinationListSchema ToV1(v2.Models.DestinationListSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new model.DestinationListSchema()
			{
				More = src.More,
				Destinations = DestinationIdSchemaConversionHelper.ToV1List(src.Destinations)
			};
		}
	}
}
