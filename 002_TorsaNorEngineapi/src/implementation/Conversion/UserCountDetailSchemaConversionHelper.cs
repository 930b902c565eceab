/*
 * Converts a per-tenant user count between v1 and v2. The class is internal to the assembly, and
 * the summary helper uses it for each tenant row and for the combined row.
 */
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    class UserCountDetailSchemaConversionHelper
    {
        public static UserCountDetailSchema ToV2(
            model.UserCountDetailSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new UserCountDetailSchema
            {
                TenantName = src.TenantName,
                Total = src.Total,
                Dispatched = src.Dispatched,
                NonDispatched = src.NonDispatched
            };

        }

        public static model.UserCountDetailSchema ToV1(
            UserCountDetailSchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new model.UserCountDetailSchema();
            retVal.TenantName = src.TenantName;
            // Total goes through NullableHelper.GetValue marked IsRequired, while the two dispatch
            // counts below are optional.
            retVal.Total = NullableHelper.GetValue(src.Total, "Total", api.NonNullReason.IsRequired);
            // When a count is null, the v1 field is left at whatever value the new model starts
            // with.
            if (src.Dispatched != null)
            {
                retVal.Dispatched = src.Dispatched.Value;
            }
            if (src.NonDispatched != null)
            {
                retVal.NonDispatched = src.NonDispatched.Value;
            }
            return retVal;

        }
    }
}
