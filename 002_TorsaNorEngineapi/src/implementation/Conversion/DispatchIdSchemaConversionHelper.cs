/*
 * Converts dispatches with their ids from v1 to v2, singly or as a list, and passes the nested
 * Data to DispatchSchemaConversionHelper.ToV2. Null input gives null, and a null list element
 * gives a null entry.
 */
using System.Collections.Generic;
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class DispatchIdSchemaConversionHelper
	{
		public static v2.Models.DispatchIdSchema ToV2(model.DispatchIdSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.DispatchIdSchema()
			{
				Id = src.Id,
				Data = DispatchSchemaConversionHelper.ToV2(src.Data)
			};
		}

		public static List<v2.Models.DispatchIdSchema> ToV2List(IList<model.DispatchIdSchema> src)
		{
			if (src == null)
			{
				return null;
			}
			var list = new List<v2.Models.DispatchIdSchema>();
			foreach (var srcItem in src)
			{
				list.Add(ToV2(srcItem));
			}
			return list;
		}
	}
}
