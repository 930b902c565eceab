/*
 * Converts v2 course activity trees to the v1 model, with ToV1 also usable as an extension method
 * on a v2 activity. ToV1 copies the scalar fields and hands Children to ToV1List, which calls ToV1
 * for each element, so the two methods recurse through the whole tree. Null input at either level
 * yields null.
 */
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public static class CourseActivitySchemaConversionHelper
    {
        public static TorsaNor.Engine.api.model.CourseActivitySchema ToV1(this TorsaNor.Engine.api.v2.Models.CourseActivitySchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.model.CourseActivitySchema dst = new TorsaNor.Engine.api.model.CourseActivitySchema();
            dst.ExternalIdentifier = src.ExternalIdentifier;
            dst.ItemIdentifier = src.ItemIdentifier;
            dst.ResourceIdentifier = src.ResourceIdentifier;
            // ActivityType crosses between the two enum types as its string name and is set on the
            // v1 object by property name through EnumUtilities.SetEnum.
            EnumUtilities.SetEnum(dst, "ActivityType", src.ActivityType.ToString());
            dst.Href = src.Href;
            dst.ScaledPassingScore = src.ScaledPassingScore;
            dst.Title = src.Title;
            dst.Children = ToV1List(src.Children);
            return dst;
        }

        public static List<TorsaNor.Engine.api.model.CourseActivitySchema> ToV1List(IList<TorsaNor.Engine.api.v2.Models.CourseActivitySchema> src)
        {
            if (src == null)
            {
                return null;
            }
            List<TorsaNor.Engine.api.model.CourseActivitySchema> dst = new List<TorsaNor.Engine.api.model.CourseActivitySchema>();
            foreach (var element in src)
            {
                dst.Add(ToV1(element));
            }
            return dst;
        }
    }
}
