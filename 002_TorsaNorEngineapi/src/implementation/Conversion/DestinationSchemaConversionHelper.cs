/*
 * Converts a destination's name between the v1 and v2 models and returns null for null input. A
 * list form exists only for the v1-to-v2 direction.
 */
using System.Collections.Generic;
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class DestinationSchemaConversionHelper
	{
		public static v2.Models.DestinationSchema ToV2(model.DestinationSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.DestinationSchema()
			{
				Name = src.Name
			};
		}
		public static model.DestinationSchema ToV1(v2.Models.DestinationSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new model.DestinationSchema()
			{
				Name = src.Name
			};
		}
		
		/// <summary>
		/// Takes a concrete List rather than an IList. Elements keep their order, and null elements
		/// come out as null.
		/// </summary>
		public static List<v2.Models.DestinationSchema> ToV2List(List<model.DestinationSchema> src) {
			if (src == null)
			{
				return null;
			}
			var list = new List<v2.Models.DestinationSchema>();
			foreach (var srcItem in src)
			{
				list.Add(ToV2(srcItem));
			}
			return list;
		}
		
	}
}
