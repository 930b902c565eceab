/*
 * Converts title objects between the v1 and v2 models, singly or as lists, copying only the Title
 * field. ToV2 is an extension method on the v1 model, while ToV1 has to be called through the
 * class name.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public static class TitleSchemaConversionHelper
    {
        public static TitleSchema ToV2(
            this model.TitleSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new TitleSchema
            {
                Title = src.Title
            };

        }

        public static model.TitleSchema ToV1(
            TitleSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new model.TitleSchema
            {
                Title = src.Title
            };

        }

        public static List<model.TitleSchema> ToV1List(IList<TitleSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // Each element is converted through ToV1, so a null entry becomes a null entry at the
            // same position; for example, [t1, null] gives [t1', null].
            var p = new List<model.TitleSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<TitleSchema> ToV2List(IList<model.TitleSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // Follows the same rule as ToV1List, in the other direction.
            var p = new List<TitleSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }
    }
}
