/*
 * Converts the settings post body between v1 and v2 by handing its Settings list to the individual
 * setting helper. ToV2 and ToV1 are extension methods, so a caller can write src.ToV2() or
 * src.ToV1() on either model. The list variants apply them to each element in input order and keep
 * null inputs null.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public static class SettingsPostSchemaConversionHelper
    {
        public static SettingsPostSchema ToV2(
            this model.SettingsPostSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // A null Settings list stays null rather than becoming empty, because ToV2List returns
            // null for null input.
            return new SettingsPostSchema
            {
                Settings = SettingsIndividualSchemaConversionHelper.ToV2List(src.Settings)
            };

        }

        public static model.SettingsPostSchema ToV1(
            this SettingsPostSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new model.SettingsPostSchema
            {
                Settings = SettingsIndividualSchemaConversionHelper.ToV1List(src.Settings)
            };

        }

        public static List<model.SettingsPostSchema> ToV1List(
            IList<SettingsPostSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // An empty input gives an empty list, and a null entry gives a null entry at the same
            // position.
            var p = new List<model.SettingsPostSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<SettingsPostSchema> ToV2List(
            IList<model.SettingsPostSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            var p = new List<SettingsPostSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }
    }
}
