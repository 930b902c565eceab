/*
 * Converts comments between the v1 and v2 models singly or as lists, copying Value, Location and
 * DateTime as strings. The list methods call the single-item converter for each element in order.
 * So a null list gives null, an empty list gives an empty list, and a null element becomes a null
 * entry in the result.
 */
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class CommentSchemaConversionHelper
    {
        public static TorsaNor.Engine.api.v2.Models.CommentSchema ToV2(TorsaNor.Engine.api.model.CommentSchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.v2.Models.CommentSchema dst = new TorsaNor.Engine.api.v2.Models.CommentSchema();
            dst.Value = src.Value;
            dst.Location = src.Location;
            dst.DateTime = src.DateTime;
            return dst;
        }

        public static TorsaNor.Engine.api.model.CommentSchema ToV1(TorsaNor.Engine.api.v2.Models.CommentSchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.model.CommentSchema dst = new TorsaNor.Engine.api.model.CommentSchema();
            string value = src.Value;
            string location = src.Location;
            string dateTime = src.DateTime;
            dst.Value = value;
            dst.Location = location;
            dst.DateTime = dateTime;
            return dst;
        }

        /// <summary>
        /// Returns a new list, so adding to or removing from the result leaves the source list
        /// unchanged.
        /// </summary>
        public static List<TorsaNor.Engine.api.model.CommentSchema> ToV1List(IList<TorsaNor.Engine.api.v2.Models.CommentSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            List<TorsaNor.Engine.api.model.CommentSchema> dst = new List<TorsaNor.Engine.api.model.CommentSchema>();
            foreach (var element in src)
            {
                dst.Add(ToV1(element));
            }
            return dst;
        }

        public static List<TorsaNor.Engine.api.v2.Models.CommentSchema> ToV2List(IList<TorsaNor.Engine.api.model.CommentSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            List<TorsaNor.Engine.api.v2.Models.CommentSchema> dst = new List<TorsaNor.Engine.api.v2.Models.CommentSchema>();
            foreach (var element in src)
            {
                dst.Add(ToV2(element));
            }
            return dst;
        }
    }
}
