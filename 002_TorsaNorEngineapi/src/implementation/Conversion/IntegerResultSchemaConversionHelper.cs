/*
 * Converts integer result wrappers between v1 and v2, singly or as lists. Null input returns null,
 * and lists keep their order.
 */
using System.Collections.Generic;
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class IntegerResultSchemaConversionHelper
	{
		public static v2.Models.IntegerResultSchema ToV2(model.IntegerResultSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.IntegerResultSchema()
			{
				Result = src.Result
			};
		}

		public static model.IntegerResultSchema ToV1(v2.Models.IntegerResultSchema src)
		{
			if (src == null)
			{
				return null;
			}
			// Result is required on the way to v1. Instead of being copied, it is read with
			// GetValue and NonNullReason.IsRequired under the name "Result", whereas ToV2 assigns
			// it directly.
			return new model.IntegerResultSchema()
			{
				Result = src.Result.GetValue("Result", NonNullReason.IsRequired)
			};
		}

		public static List<model.IntegerResultSchema> ToV1List(IList<v2.Models.IntegerResultSchema> src)
		{
			if (src == null)
			{
				return null;
			}
			var list = new List<model.IntegerResultSchema>();
			foreach (var srcItem in src)
			{
				list.Add(ToV1(srcItem));
			}
			return list;
		}

		public static List<v2.Models.IntegerResultSchema> ToV2List(IList<model.IntegerResultSchema> src)
		{
			if (src == null)
			{
				return null;
			}
			var list = new List<v2.Models.IntegerResultSchema>();
			foreach (var srcItem in src)
			{
				list.Add(ToV2(srcItem));
			}
			return list;
		}
	}
}
