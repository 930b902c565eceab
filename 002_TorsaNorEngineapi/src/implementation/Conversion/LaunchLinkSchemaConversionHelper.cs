/*
 * Converts a v2 launch link to v1 as an extension method, copying only the LaunchLink value. Null
 * input yields null.
 */
using v2VityModels = TorsaNor.Engine.api.v2.Models;
using v1VityModels = TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public static class LaunchLinkSchemaConversionHelper
    {
        public static v1VityModels.LaunchLinkSchema ToV1(this v2VityModels.LaunchLinkSchema src)
        {
            if (src == null)
            {
                return null;
            }
            var dest = new v1VityModels.LaunchLinkSchema();

            dest.LaunchLink = src.LaunchLink;

            return dest;
        }
    }
}
