/*
 * Converts individual setting entries between the v1 model and the v2 schema, either one at a time
 * or as whole lists. ToV2 and ToV1 copy SettingId, Value and Explicit into a new object. The list
 * methods call them on each element in input order, so a null entry stays null at the same index
 * in the output. The settings post helper reuses these list methods for its Settings field.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class SettingsIndividualSchemaConversionHelper
    {
        public static SettingsIndividualSchema ToV2(
            model.SettingsIndividualSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new SettingsIndividualSchema
            {
                SettingId = src.SettingId,
                Value = src.Value,
                Explicit = src.Explicit
            };

        }

        public static model.SettingsIndividualSchema ToV1(
            SettingsIndividualSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // Explicit is not copied directly in this direction: the v2 value goes through
            // NullableHelper.GetValue, along with its field name and the HasDefault reason, before
            // it reaches the v1 model.
            return new model.SettingsIndividualSchema
            {
                SettingId = src.SettingId,
                Value = src.Value,
                Explicit = NullableHelper.GetValue(src.Explicit, "Explicit", api.NonNullReason.HasDefault)
            };

        }

        public static List<model.SettingsIndividualSchema> ToV1List(
            IList<SettingsIndividualSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // An empty input list yields an empty list, not null.
            var p = new List<model.SettingsIndividualSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<SettingsIndividualSchema> ToV2List(
            IList<model.SettingsIndividualSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            var p = new List<SettingsIndividualSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }
    }
}
