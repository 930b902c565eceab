/*
 * Converts runtime objective records between the V1 and V2 RuntimeObjectiveSchema, one at a time
 * or as lists. Scores, progress measure, description and Id are copied directly. The two status
 * enums go through EnumUtilities.SetEnum, and their property names differ between the versions.
 * Null input returns null, and the list helpers keep source order.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using V1 = TorsaNor.Engine.api.model;
using V2 = TorsaNor.Engine.api.v2.Models;
namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class RuntimeObjectiveSchemaConversionHelper
    {
        public static V2.RuntimeObjectiveSchema ToV2(V1.RuntimeObjectiveSchema src)
        {
            if (src == null) { return null; }
            V2.RuntimeObjectiveSchema v2 = new V2.RuntimeObjectiveSchema();

            v2.Id = src.Id;
            v2.ScoreScaled = src.ScoreScaled;
            v2.ScoreMin = src.ScoreMin;
            v2.ScoreMax = src.ScoreMax;
            v2.ScoreRaw = src.ScoreRaw;
            // V1 SuccessStatus and CompletionStatus map to V2 properties prefixed with
            // RuntimeObjective; the string names the target property.
            EnumUtilities.SetEnum(v2, "RuntimeObjectiveSuccessStatus", src.SuccessStatus);
            EnumUtilities.SetEnum(v2, "RuntimeObjectiveCompletionStatus", src.CompletionStatus);
            v2.ProgressMeasure = src.ProgressMeasure;
            v2.Description = src.Description;

            return v2;
        }

        public static V1.RuntimeObjectiveSchema ToV1(V2.RuntimeObjectiveSchema src)
        {
            if (src == null) { return null; }
            V1.RuntimeObjectiveSchema v1 = new V1.RuntimeObjectiveSchema();

            v1.Id = src.Id;
            v1.ScoreScaled = src.ScoreScaled;
            v1.ScoreMin = src.ScoreMin;
            v1.ScoreMax = src.ScoreMax;
            v1.ScoreRaw = src.ScoreRaw;
            // The reverse mapping drops the RuntimeObjective prefix, so these strings must match
            // the V1 property names.
            EnumUtilities.SetEnum(v1, "SuccessStatus", src.RuntimeObjectiveSuccessStatus);
            EnumUtilities.SetEnum(v1, "CompletionStatus", src.RuntimeObjectiveCompletionStatus);
            v1.ProgressMeasure = src.ProgressMeasure;
            v1.Description = src.Description;
            
            return v1;
        }

        /// <summary>
        /// Null entries in the list become null entries, because ToV1 returns null for null.
        /// </summary>
        public static List<V1.RuntimeObjectiveSchema> ToV1List(IList<V2.RuntimeObjectiveSchema> src)
        {
            if (src == null) { return null; }
            List<V1.RuntimeObjectiveSchema> v1 = new List<V1.RuntimeObjectiveSchema>();
            foreach (V2.RuntimeObjectiveSchema s in src) { v1.Add(ToV1(s)); }
            return v1;
        }

        public static List<V2.RuntimeObjectiveSchema> ToV2List(IList<V1.RuntimeObjectiveSchema> src)
        {  
            if (src == null) { return null; }
            List<V2.RuntimeObjectiveSchema> v2 = new List<V2.RuntimeObjectiveSchema>();
            foreach (V1.RuntimeObjectiveSchema s in src) { v2.Add(ToV2(s)); }
            return v2;
        }
	}
}
