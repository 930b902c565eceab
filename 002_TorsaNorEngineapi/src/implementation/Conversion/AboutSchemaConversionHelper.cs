/*
 * Converts about information between the v1 and v2 models, each direction returning null for null
 * input and otherwise building a new object. ToV2 carries Platform and Version, while ToV1 carries
 * Distribution as well.
 */
namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class AboutSchemaConversionHelper
    {
        public static TorsaNor.Engine.api.v2.Models.AboutSchema ToV2(TorsaNor.Engine.api.model.AboutSchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.v2.Models.AboutSchema dst = new TorsaNor.Engine.api.v2.Models.AboutSchema();
            dst.Platform = src.Platform;
            dst.Version = src.Version;
            return dst;
        }

        public static TorsaNor.Engine.api.model.AboutSchema ToV1(TorsaNor.Engine.api.v2.Models.AboutSchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.model.AboutSchema dst = new TorsaNor.Engine.api.model.AboutSchema();
            dst.Platform = src.Platform;
            dst.Version = src.Version;
            dst.Distribution = src.Distribution;
            return dst;
        }
    }
}
