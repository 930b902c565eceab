/*
 * Holds the xAPI activity type identifiers published by ADL. Each one is a single shared prefix
 * with a type name appended, so the course type is the prefix followed by "course".
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Contains the ADL activity type values
    /// </summary>
    public class ADLActivityTypes
    {
        /// <summary>
        /// This is declared above the type fields because static initializers run in text order.
        /// The fields are built only once, so changing this value later does not change them.
        /// </summary>
        public static string URI_PREFIX = "http://adlnet.gov/expapi/activities/";

        public static string Course = URI_PREFIX + "course";
        public static string Module = URI_PREFIX + "module";
        public static string Meeting = URI_PREFIX + "meeting";
        public static string Media = URI_PREFIX + "media";
        public static string Performance = URI_PREFIX + "performance";
        public static string Simulation = URI_PREFIX + "simulation";
        public static string Assessment = URI_PREFIX + "assessment";
        public static string Interaction = URI_PREFIX + "interaction";
        public static string CMI_Interaction = URI_PREFIX + "cmi.interaction";
        public static string Question = URI_PREFIX + "question";
        public static string Objective = URI_PREFIX + "objective";
        public static string Link = URI_PREFIX + "link";

    }
}
