/*
 * Converts the user count summary between v1 and v2. The ByTenant list is rebuilt entry by entry,
 * and CombinedTenants is converted on its own; both go through the detail helper.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    class UserCountSummarySchemaConversionHelper
    {
        public static UserCountSummarySchema ToV2(
            model.UserCountSummarySchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new UserCountSummarySchema();
            var byTenants = new List<UserCountDetailSchema>();
            // ByTenant is enumerated without a null check, so the source must carry a list,
            // possibly empty. An empty list gives an empty list, and a null entry becomes a null
            // entry.
            foreach (var byTenant in src.ByTenant)
            {
                byTenants.Add(UserCountDetailSchemaConversionHelper.ToV2(byTenant));
            }
            retVal.ByTenant = byTenants;
            retVal.CombinedTenants = UserCountDetailSchemaConversionHelper.ToV2(src.CombinedTenants);
            return retVal;
        }

        public static model.UserCountSummarySchema ToV1(
            UserCountSummarySchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new model.UserCountSummarySchema();
            var byTenants = new List<model.UserCountDetailSchema>();
            // The v1 direction follows the same rule: ByTenant must be a list, and its order and
            // nulls carry over.
            foreach (var byTenant in src.ByTenant)
            {
                byTenants.Add(UserCountDetailSchemaConversionHelper.ToV1(byTenant));
            }
            retVal.ByTenant = byTenants;
            retVal.CombinedTenants = UserCountDetailSchemaConversionHelper.ToV1(src.CombinedTenants);
            return retVal;
        }
    }
}
