/*
 * Converts whole setting lists between V1 ConfigListSchema and V2 SettingListSchema. Each item
 * keeps its Id, and its value moves between V1 Value and V2 EffectiveValue. Empty item lists leave
 * the target collection unset rather than empty. The list helpers convert each schema in turn and
 * keep source order.
 */
using System.Collections.Generic;
using V1=TorsaNor.Engine.api.model;
using V2=TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class SettingListSchemaConversionHelper
	{
        public static V2.SettingListSchema ToV2(V1.ConfigListSchema src)
        {
            if (src == null) { return null; }
            V2.SettingListSchema v2 = new V2.SettingListSchema();

            // With zero configuration items, SettingItems is left unassigned rather than set to an
            // empty list.
            if (src.ConfigurationItems.Count > 0)
            {
                v2.SettingItems = new List<V2.SettingItem>(); 
                for (int i = 0; i < src.ConfigurationItems.Count; ++i)
                {
                    V1.ConfigurationItem sourceItem = src.ConfigurationItems[i];
                    V2.SettingItem item = new V2.SettingItem();
                    item.Id = sourceItem.Id;

                    // The V1 Value becomes EffectiveValue on the V2 item.
                    item.EffectiveValue = sourceItem.Value;
                    v2.SettingItems.Add(item);
                }
            }
            return v2;
        }

        public static V1.ConfigListSchema ToV1(V2.SettingListSchema src)
        {
            if (src == null) { return null; }
            V1.ConfigListSchema v1 = new V1.ConfigListSchema();

            // With null or zero SettingItems, ConfigurationItems stays null.
            if (src.SettingItems != null && src.SettingItems.Count > 0)
            {
                v1.ConfigurationItems = new List<V1.ConfigurationItem>(); 
                for (int i = 0; i < src.SettingItems.Count; ++i)
                {
                    // The V2 EffectiveValue becomes Value in V1.
                    v1.ConfigurationItems.Add(new V1.ConfigurationItem() { Id = src.SettingItems[i].Id, Value = src.SettingItems[i].EffectiveValue });
                }
            }

            return v1;
        }

        /// <summary>
        /// Each schema goes through ToV1, so a schema with no settings yields an entry whose
        /// ConfigurationItems is null.
        /// </summary>
        public static List<V1.ConfigListSchema> ToV1List(IList<V2.SettingListSchema> src)
        {
            if (src == null) { return null; }
            List<V1.ConfigListSchema> v1 = new List<V1.ConfigListSchema>();
            foreach (V2.SettingListSchema s in src) { v1.Add(ToV1(s)); }
            return v1;
        }

        /// <summary>
        /// Each schema goes through ToV2 in source order; a null schema becomes a null entry.
        /// </summary>
        public static List<V2.SettingListSchema> ToV2List(IList<V1.ConfigListSchema> src)
        {
            if (src == null) { return null; }
            List<V2.SettingListSchema> v2 = new List<V2.SettingListSchema>();
            foreach (V1.ConfigListSchema s in src) { v2.Add(ToV2(s)); }
            return v2;
        }
	}
}
