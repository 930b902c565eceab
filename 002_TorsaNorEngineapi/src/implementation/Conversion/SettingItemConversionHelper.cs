/*
 * Converts single configuration entries between V1 ConfigurationItem and V2 SettingItem, one at a
 * time or as lists. Only Id is carried across; no setting value is copied. Null input gives null,
 * and the list helpers keep source order.
 */
using System.Collections.Generic;
using V1=TorsaNor.Engine.api.model;
using V2=TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class SettingItemConversionHelper
    {
        /// <summary>
        /// Of the source entry, only Id is copied to the new SettingItem.
        /// </summary>
        public static V2.SettingItem ToV2(V1.ConfigurationItem src)
        {
            if (src == null) { return null; }
            return new V2.SettingItem()
            {
                Id = src.Id
            };
        }

        public static V1.ConfigurationItem ToV1(V2.SettingItem src)
        {
            if (src == null) { return null; }
            return new V1.ConfigurationItem()
            {
                Id = src.Id
            };
        }
        
        /// <summary>
        /// A null entry becomes a null entry, and an empty list gives an empty list.
        /// </summary>
        public static List<V1.ConfigurationItem> ToV1List(IList<V2.SettingItem> src)
        {
            if (src == null) { return null; }
            List<V1.ConfigurationItem> v1 = new List<V1.ConfigurationItem>();
            foreach (V2.SettingItem s in src) { v1.Add(ToV1(s)); }
            return v1;
        }

        public static List<V2.SettingItem> ToV2List(IList<V1.ConfigurationItem> src)
        {
            if (src == null) { return null; }
            List<V2.SettingItem> v2 = new List<V2.SettingItem>();
            foreach (V1.ConfigurationItem s in src) { v2.Add(ToV2(s)); }
            return v2;
        }
    }
}
