/*
 * Holds the cmi5 and xAPI URI strings used as context category ids, activity type ids, and result
 * or context extension keys, plus one state key name.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Cmi5 {
  public class Constants {
    public const string URI_CATEGORY_ACTIVITY_CMI5 = "https://w3id.org/xapi/cmi5/context/categories/cmi5";
    public const string URI_CATEGORY_ACTIVITY_MOVEON = "https://w3id.org/xapi/cmi5/context/categories/moveon";
    public const string URI_ACTIVITY_TYPE_COURSE = "https://w3id.org/xapi/cmi5/activitytype/course" ;
    public const string URI_ACTIVITY_TYPE_BLOCK = "https://w3id.org/xapi/cmi5/activitytype/block";
    /// <summary>
    /// Objectives use the ADL activity type URI, while course and block use cmi5 URIs.
    /// </summary>
    public const string URI_ACTIVITY_TYPE_OBJECTIVE = "http://adlnet.gov/expapi/activities/objective";

    // extension keys
    public const string EXTENSION_KEY_WAIVED_REASON = "https://w3id.org/xapi/cmi5/result/extensions/reason";
    /// <summary>
    /// Result extension keys. The keys below are context extension keys.
    /// </summary>
    public const string EXTENSION_KEY_PROGRESS = "https://w3id.org/xapi/cmi5/result/extensions/progress";
    
    public const string EXTENSION_KEY_SESSION_ID = "https://w3id.org/xapi/cmi5/context/extensions/sessionid";
    public const string EXTENSION_KEY_LAUNCH_URL = "https://w3id.org/xapi/cmi5/context/extensions/launchurl";
    public const string EXTENSION_KEY_LAUNCH_MODE = "https://w3id.org/xapi/cmi5/context/extensions/launchmode";
    public const string EXTENSION_KEY_LAUNCH_PARAMETERS = "https://w3id.org/xapi/cmi5/context/extensions/launchparameters";
    public const string EXTENSION_KEY_MOVE_ON = "https://w3id.org/xapi/cmi5/context/extensions/moveon";
    public const string EXTENSION_KEY_MASTERY_SCORE = "https://w3id.org/xapi/cmi5/context/extensions/masteryscore";
    /// <summary>
    /// This key sits in the tincanapi.com namespace rather than the cmi5 one, unlike the other
    /// context keys.
    /// </summary>
    public const string EXTENSION_KEY_CMI_INTERACTION_WEIGHTING = "http://id.tincanapi.com/extension/cmi-interaction-weighting";

    public const string STATE_LMS_LAUNCHDATA = "LMS.LaunchData";
  }
}
