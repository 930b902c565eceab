/*
 * Copies a learner's id, first name and last name between the v1 and v2 models in either
 * direction, and returns null for null input.
 */
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class LearnerSchemaConversionHelper
	{
		public static v2.Models.LearnerSchema ToV2(model.LearnerSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.LearnerSchema()
			{
				Id = src.Id,
				FirstName = src.FirstName,
				LastName = src.LastName
			};
		}
		public static model.LearnerSchema ToV1(v2.Models.LearnerSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new model.LearnerSchema()
			{
				Id = src.Id,
				FirstName = src.FirstName,
				LastName = src.LastName
			};
		}
	}
}
