/*
 * Converts course metadata between the v1 Metadata type and the v2 MetadataSchema, copying the
 * title, the description and their language values. ToV1 is an extension method and ToV2 is not;
 * both return null for null.
 */
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public static class MetadataSchemaConversionHelper
	{
		public static MetadataSchema ToV2(model.Metadata src)
		{
			if (src == null)
			{
				return null;
			}
			return new MetadataSchema()
			{
				Title = src.Title,
				TitleLanguage = src.TitleLanguage,
				Description = src.Description,
				DescriptionLanguage = src.DescriptionLanguage
			};
		}
		public static model.Metadata ToV1(this MetadataSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new model.Metadata()
			{
				Title = src.Title,
				TitleLanguage = src.TitleLanguage,
				Description = src.Description,
				DescriptionLanguage = src.DescriptionLanguage
			};
		}
	}
}
