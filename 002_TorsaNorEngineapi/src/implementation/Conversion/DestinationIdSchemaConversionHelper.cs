/*
 * Maps a destination together with its id between the v1 and v2 models, one at a time or as lists.
 * The nested Data part is handed to DestinationSchemaConversionHelper, and every method here
 * returns null for null input.
 */
using System.Collections.Generic;
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class DestinationIdSchemaConversionHelper
	{
		public static v2.Models.DestinationIdSchema ToV2(model.DestinationIdSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new v2.Models.DestinationIdSchema()
			{
				Id = src.Id,
				Data = DestinationSchemaConversionHelper.ToV2(src.Data)
			};
		}

		public static model.DestinationIdSchema ToV1(v2.Models.DestinationIdSchema src)
		{
			if (src == null)
			{
				return null;
			}
			return new model.DestinationIdSchema()
			{
				Id = src.Id,
				Data = DestinationSchemaConversionHelper.ToV1(src.Data)
			};
		}

		/// <summary>
		/// Keeps the source order. A null element is converted to a null entry, since ToV2 returns
		/// null for it.
		/// </summary>
		public static List<v2.Models.DestinationIdSchema> ToV2List(IList<model.DestinationIdSchema> src)
		{
			if (src == null)
			{
				return null;
			}
			var list = new List<v2.Models.DestinationIdSchema>();
			foreach (var srcItem in src)
			{
				list.Add(ToV2(srcItem));
			}
			return list;
		}

		public static List<model.DestinationIdSchema> ToV1List(IList<v2.Models.DestinationIdSchema> src)
		{
			if (src == null)
			{
				return null;
			}
			var list = new List<model.DestinationIdSchema>();
			foreach (var srcItem in src)
			{
				list.Add(ToV1(srcItem));
			}
			return list;
		}
	}
}
