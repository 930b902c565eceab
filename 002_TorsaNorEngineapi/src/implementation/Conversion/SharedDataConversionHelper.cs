/*
 * Copies shared data entries, each an Id and a Value, between the v1 and v2 models, and works only
 * on whole lists. ToV2 and ToV1 mirror each other: a null list returns null. Otherwise each entry
 * is copied into a new object in the same order, so two entries in give two entries out.
 */
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
// ReSharper disable RedundantNameQualifier

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class SharedDataConversionHelper
    {
        public static List<SharedDataEntrySchema> ToV2(IList<model.SharedDataEntrySchema> src)
        {
            if (src == null)
            {
                return null;
            }

            var items = new List<SharedDataEntrySchema>();
            for (var i = 0; i < src.Count; i++)
            {
                // Each entry is read without a null check, so the list must not contain null
                // items.
                var item = src[i];

                var newItem = new SharedDataEntrySchema();
                newItem.Id = item.Id;
                newItem.Value = item.Value;
                items.Add(newItem);
            }

            return items;
        }

        public static List<model.SharedDataEntrySchema> ToV1(IList<SharedDataEntrySchema> src)
        {
            if (src == null)
            {
                return null;
            }

            var items = new List<model.SharedDataEntrySchema>();
            for (var i = 0; i < src.Count; i++)
            {
                var item = src[i];

                var newItem = new model.SharedDataEntrySchema();
                newItem.Id = item.Id;
                newItem.Value = item.Value;
                items.Add(newItem);
            }

            return items;
        }
    }
}
