/*
 * Converts learner interaction records between the V1 and V2 RuntimeInteractionSchema, one at a
 * time or as lists. Every field is assigned directly except Type, which is set through
 * EnumUtilities.SetEnum by property name. Null input gives null, and the list helpers keep source
 * order and turn null entries into null entries.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using V1 = TorsaNor.Engine.api.model;
using V2 = TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class RuntimeInteractionSchemaConversionHelper
    {
        /// <summary>
        /// The V1 Type is handed to SetEnum as it is, with no null check.
        /// </summary>
        public static V2.RuntimeInteractionSchema ToV2(V1.RuntimeInteractionSchema src)
        {
            if (src == null) { return null; }
            V2.RuntimeInteractionSchema v2 = new V2.RuntimeInteractionSchema();
            
            v2.Id = src.Id;
            EnumUtilities.SetEnum(v2, "Type", src.Type);
            v2.Objectives = src.Objectives;
            v2.Timestamp = src.Timestamp;
            v2.TimestampUtc = src.TimestampUtc;
            v2.CorrectResponses = src.CorrectResponses;
            v2.Weighting = src.Weighting;
            v2.LearnerResponse = src.LearnerResponse;
            v2.Result = src.Result;
            v2.Latency = src.Latency;
            v2.Description = src.Description;

            return v2;
        }

        public static V1.RuntimeInteractionSchema ToV1(V2.RuntimeInteractionSchema src)
        {
            if (src == null) { return null; }
            V1.RuntimeInteractionSchema v1 = new V1.RuntimeInteractionSchema();
            
            v1.Id = src.Id;
            // A missing V2 Type is written as the value named Undefined rather than passed on as
            // null.
            if (src.Type == null)
            {
                EnumUtilities.SetEnum(v1, "Type", "Undefined");
            }
            else
            {
                EnumUtilities.SetEnum(v1, "Type", src.Type);
            }
            v1.Objectives = src.Objectives;
            v1.Timestamp = src.Timestamp;
            v1.TimestampUtc = src.TimestampUtc;
            v1.CorrectResponses = src.CorrectResponses;
            v1.Weighting = src.Weighting;
            v1.LearnerResponse = src.LearnerResponse;
            v1.Result = src.Result;
            v1.Latency = src.Latency;
            v1.Description = src.Description;
            
            return v1;
        }

        /// <summary>
        /// Each entry goes through ToV1, so the Undefined rule for a missing Type applies to every
        /// item.
        /// </summary>
        public static List<V1.RuntimeInteractionSchema> ToV1List(IList<V2.RuntimeInteractionSchema> src)
        {
            if (src == null) { return null; }
            List<V1.RuntimeInteractionSchema> v1 = new List<V1.RuntimeInteractionSchema>();
            foreach (V2.RuntimeInteractionSchema s in src) { v1.Add(ToV1(s)); }
            return v1;
        }

        public static List<V2.RuntimeInteractionSchema> ToV2List(IList<V1.RuntimeInteractionSchema> src)
        {
            if (src == null) { return null; }
            List<V2.RuntimeInteractionSchema> v2 = new List<V2.RuntimeInteractionSchema>();
            foreach (V1.RuntimeInteractionSchema s in src) { v2.Add(ToV2(s)); }
            return v2;
        }


    }
}
