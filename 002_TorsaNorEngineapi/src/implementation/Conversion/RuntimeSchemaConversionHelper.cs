/*
 * Converts a learner's runtime state between the V1 and V2 RuntimeSchema. Scalar fields are copied
 * directly, and enum-like fields are turned into strings toward V2 and set by name toward V1.
 * Nested comments, interactions, objectives and learner preferences are delegated to their own
 * conversion helpers, so their null and list rules apply here.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using V1 = TorsaNor.Engine.api.model;
using RuntimeSchema = TorsaNor.Engine.api.v2.Models.RuntimeSchema;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class RuntimeSchemaConversionHelper
	{
        public static RuntimeSchema ToV2(V1.RuntimeSchema src)
        {
            if (src == null) { return null; }
            RuntimeSchema v2 = new RuntimeSchema();

            // Most scalar fields keep the same name and type in both versions; the exceptions are
            // Exit, Mode and the success status.
            v2.CompletionStatus = src.CompletionStatus;
            v2.Credit = src.Credit;
            v2.Entry = src.Entry;
            // Exit is boxed and turned into its string form with ToString; ToV1 sets it back
            // through EnumUtilities.SetEnum.
            v2.Exit = ((object)src.Exit).ToString();
            v2.LearnerPreference = LearnerPreferenceSchemaConversionHelper.ToV2(src.LearnerPreference);
            v2.Location = src.Location;
            // Mode goes to V2 as its string form; ToV1 sets it back through SetEnum.
            v2.Mode = src.Mode.ToString();
            v2.ProgressMeasure = src.ProgressMeasure;
            v2.ScoreScaled = src.ScoreScaled;
            v2.ScoreRaw = src.ScoreRaw;
            v2.ScoreMin = src.ScoreMin;
            v2.ScoreMax = src.ScoreMax;
            v2.TotalTime = src.TotalTime;
            v2.TimeTracked = src.TimeTracked;
            // V1 SuccessStatus is named RuntimeSuccessStatus in V2.
            EnumUtilities.SetEnum(v2, "RuntimeSuccessStatus", src.SuccessStatus);
            v2.SuspendData = src.SuspendData;
            v2.LearnerComments = CommentSchemaConversionHelper.ToV2List(src.LearnerComments);
            v2.LmsComments = CommentSchemaConversionHelper.ToV2List(src.LmsComments);
            // A null interaction or objective list stays null, because these helpers return null
            // for null.
            v2.RuntimeInteractions = RuntimeInteractionSchemaConversionHelper.ToV2List(src.RuntimeInteractions);
            v2.RuntimeObjectives = RuntimeObjectiveSchemaConversionHelper.ToV2List(src.RuntimeObjectives);

            return v2;
        }
        
        public static V1.RuntimeSchema ToV1(RuntimeSchema src)
        {
            if (src == null) { return null; }
            V1.RuntimeSchema v1 = new V1.RuntimeSchema();

            v1.CompletionStatus = src.CompletionStatus;
            v1.Credit = src.Credit;
            v1.Entry = src.Entry;
            // The V2 Exit string is applied to the V1 Exit property by name.
            EnumUtilities.SetEnum(v1, "Exit", src.Exit);
            v1.LearnerPreference = LearnerPreferenceSchemaConversionHelper.ToV1(src.LearnerPreference);
            v1.Location = src.Location;
            EnumUtilities.SetEnum(v1, "Mode", src.Mode);
            v1.ProgressMeasure = src.ProgressMeasure;
            v1.ScoreScaled = src.ScoreScaled;
            v1.ScoreRaw = src.ScoreRaw;
            v1.ScoreMin = src.ScoreMin;
            v1.ScoreMax = src.ScoreMax;
            v1.TotalTime = src.TotalTime;
            v1.TimeTracked = src.TimeTracked;
            // This maps RuntimeSuccessStatus back onto SuccessStatus, reversing the renaming in
            // ToV2.
            EnumUtilities.SetEnum(v1, "SuccessStatus", src.RuntimeSuccessStatus);
            v1.SuspendData = src.SuspendData;
            v1.LearnerComments = CommentSchemaConversionHelper.ToV1List(src.LearnerComments);
            v1.LmsComments = CommentSchemaConversionHelper.ToV1List(src.LmsComments);
            v1.RuntimeInteractions = RuntimeInteractionSchemaConversionHelper.ToV1List(src.RuntimeInteractions);
            v1.RuntimeObjectives = RuntimeObjectiveSchemaConversionHelper.ToV1List(src.RuntimeObjectives);
            
            return v1;
        }

	}
}
