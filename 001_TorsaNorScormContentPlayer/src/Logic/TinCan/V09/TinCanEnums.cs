/*
 * Defines the 0.9 statement verbs and activity types. Each is serialized through a
 * JsonEnumConverter built for its own enum type.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{

    /// <summary>
    /// Undefined comes first, so it has the value 0 and is what an unset verb field holds by
    /// default.
    /// </summary>
    [JsonConverter(typeof(JsonEnumConverter<StatementVerb>))]
    public enum StatementVerb
    {
        Undefined,
        Experienced,
        Attended,
        Attempted,
        Completed,
        Passed,
        Failed,
        Answered,
        Interacted,
        Imported,
        Created,
        Shared,
        Voided,
        Error
    }

    /// <summary>
    /// Undefined is likewise 0 here, so an unset activity type reads as Undefined.
    /// </summary>
    [JsonConverter(typeof(JsonEnumConverter<TinCanActivityType>))]
    public enum TinCanActivityType
    {
        Undefined,
        Course,
        Module,
        Meeting,
        Media,
        Performance,
        Simulation,
        Assessment,
        Interaction,
        CMI_Interaction,
        Question,
        Objective,
        Link
    }



}
