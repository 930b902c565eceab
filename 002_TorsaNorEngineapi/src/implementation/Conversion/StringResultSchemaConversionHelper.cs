/*
 * Wraps a single Result value between the v1 and v2 result models. Both directions return null for
 * null input and otherwise copy Result into a new object.
 */
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class StringResultSchemaConversionHelper
    {
        public static StringResultSchema ToV2(
            model.StringResultSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new StringResultSchema
            {
                Result = src.Result
            };

        }

        public static model.StringResultSchema ToV1(
            StringResultSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // This direction needs no special handling for Result; it is copied whatever its
            // value.
            return new model.StringResultSchema
            {
                Result = src.Result
            };

        }
    }
}
