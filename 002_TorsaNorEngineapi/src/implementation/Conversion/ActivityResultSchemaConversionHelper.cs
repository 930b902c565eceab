/*
 * Converts activity results between the v1 and v2 models, walking the activity tree recursively
 * through Children. Scalars are copied directly, enum fields are set by property name through
 * EnumUtilities.SetEnum, and nested parts (score, completion amount, objectives, static
 * properties, runtime) go through their own conversion helpers. Null input yields null at every
 * level, and a null Children or Objectives list stays null rather than becoming empty.
 */
using TorsaNor.Engine.api.v2;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class ActivityResultSchemaConversionHelper
    {
        public static TorsaNor.Engine.api.v2.Models.ActivityResultSchema ToV2(TorsaNor.Engine.api.model.ActivityResultSchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.v2.Models.ActivityResultSchema dst = new TorsaNor.Engine.api.v2.Models.ActivityResultSchema();
            dst.Id = src.Id;
            dst.Title = src.Title;
            dst.Attempts = src.Attempts;
            // The strings "ActivityCompletion" and "ActivitySuccess" name the destination
            // properties that SetEnum sets, so they must match the property names on that type.
            EnumUtilities.SetEnum(dst, "ActivityCompletion", src.ActivityCompletion);
            EnumUtilities.SetEnum(dst, "ActivitySuccess", src.ActivitySuccess);
            dst.Score = ScoreSchemaConversionHelper.ToV2(src.Score);
            dst.TimeTracked = src.TimeTracked;
            dst.CompletionAmount = CompletionAmountSchemaConversionHelper.ToV2(src.CompletionAmount);
            dst.Suspended = src.Suspended;
            // Children keep their order, and each child goes through this same method, so the
            // whole subtree is converted.
            if (src.Children != null)
            {
                dst.Children = new List<TorsaNor.Engine.api.v2.Models.ActivityResultSchema>();
                foreach (TorsaNor.Engine.api.model.ActivityResultSchema schema in src.Children)
                {
                    dst.Children.Add(ToV2(schema));
                }
            }
            if (src.Objectives != null)
            {
                dst.Objectives = ObjectiveSchemaConversionHelper.ToV2List(src.Objectives);
            }
            dst.StaticProperties = StaticPropertiesSchemaConversionHelper.ToV2(src.StaticProperties);
            dst.Runtime = RuntimeSchemaConversionHelper.ToV2(src.Runtime);
            return dst;
        }

        public static TorsaNor.Engine.api.model.ActivityResultSchema ToV1(ExternalConfiguration configuration, ExternalPackageId package, TorsaNor.Engine.api.v2.Models.ActivityResultSchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.model.ActivityResultSchema dst = new TorsaNor.Engine.api.model.ActivityResultSchema();
            dst.Id = src.Id;
            dst.Title = src.Title;
            dst.TimeTracked = src.TimeTracked;
            // Attempts is required in v1, so a null v2 value is passed to NullableHelper.GetValue
            // with IsRequired.
            dst.Attempts = NullableHelper.GetValue(src.Attempts, "attempts", NonNullReason.IsRequired);
            dst.Score = ScoreSchemaConversionHelper.ToV1(src.Score);
            dst.StaticProperties = StaticPropertiesSchemaConversionHelper.ToV1(src.StaticProperties);
            dst.Runtime = RuntimeSchemaConversionHelper.ToV1(src.Runtime);
            dst.CompletionAmount = CompletionAmountSchemaConversionHelper.ToV1(src.CompletionAmount);
            EnumUtilities.SetEnum(dst, "ActivityCompletion", src.ActivityCompletion);
            EnumUtilities.SetEnum(dst, "ActivitySuccess", src.ActivitySuccess);
            // A null Suspended leaves the v1 field at its default value.
            if (src.Suspended != null)
            {
                dst.Suspended = src.Suspended.Value;
            }
            if (src.Children != null)
            {
                dst.Children = new List<TorsaNor.Engine.api.model.ActivityResultSchema>();
                foreach (TorsaNor.Engine.api.v2.Models.ActivityResultSchema schema in src.Children)
                {
                    // configuration and package are passed unchanged to each child conversion.
                    dst.Children.Add(ToV1(configuration, package, schema));
                }
            }
            if (src.Objectives != null)
            {
                dst.Objectives = ObjectiveSchemaConversionHelper.ToV1List(src.Objectives);
            }
            dst.StaticProperties = StaticPropertiesSchemaConversionHelper.ToV1(src.StaticProperties);
            dst.Runtime = RuntimeSchemaConversionHelper.ToV1(src.Runtime);
            return dst;
        }
    }
}
