/*
 * Serializable enums for interaction results and types, browser compatibility modes, invalid menu
 * item handling, launch types, and LTI 1.1 and 1.3 privacy choices. Further enums cover metadata
 * levels, modes, PDF scaling, SCORM item types and learning standards; Scope, SequencingDataOrigin
 * and Success carry no Serializable attribute.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
    [System.Serializable]
    public enum InteractionResultValue
    {
        Undefined = 0,
        Correct = 1,
        Incorrect = 2,
        Unanticipated = 3,
        Neutral = 4,
        Real = 5,
    }
    [System.Serializable]
    public enum InteractionTypeValue
    {
        Undefined = 0,
        TrueFalse = 1,
        Choice = 2,
        FillIn = 3,
        LongFillIn = 4,
        Likert = 5,
        Matching = 6,
        Performance = 7,
        Sequencing = 8,
        Numeric = 9,
        Other = 10,
    }
    [System.Serializable]
    public enum InternetExplorerCompatibilityModeValue
    {
        UNDEFINED = 0,
        NONE = 1,
        EMULATE_IE7 = 2,
        IE7 = 3,
        EMULATE_IE8 = 4,
        IE8 = 5,
        EMULATE_IE9 = 6,
        IE9 = 7,
        EDGE = 8,
        /// <summary>
        /// IE10 follows EDGE = 8, so it takes 9 though it is listed last.
        /// </summary>
        IE10
    }
    [System.Serializable]
    public enum InvalidMenuItemActionValue
    {
        UNDEFINED = 0,
        SHOW = 1,
        HIDE,
        DISABLE,
    }
    [System.Serializable]
    public enum LaunchTypeValue
    {
        UNDEFINED = 0,
        FRAMESET = 1,
        NEW_WINDOW,
        NEW_WINDOW_AFTER_CLICK,
        NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR,
        NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR,
    }
    [System.Serializable]
    public enum Lti11PrivacySettingValue
    {
        UNDEFINED = 0,
        LEARNER_NAME_ONLY,
        LEARNER_NAME_AND_EMAIL,
        NO_LEARNER_INFO,
    }
    [System.Serializable]
    public enum Lti13PrivacySettingValue
    {
        UNDEFINED = 0,
        LEARNER_NAME_ONLY,
        NO_LEARNER_INFO
    }
    [System.Serializable]
    public enum MetaDataLevelValue
    {
        /// <summary>
        /// Starts at 1, so 0 is no named level; ModeValue and Success also begin at 1.
        /// </summary>
        PACKAGE = 1,
        ITEM,
        RESOURCE,
        FILE,
    }
    [System.Serializable]
    public enum ModeValue
    {
        Normal = 1,
        Browse,
        Review,
    }
    [System.Serializable]
    public enum PDFContentScalingValue
    {
        UNDEFINED = 0,
        /// <summary>
        /// Page_Actual is pinned at 1, and Auto follows as 5.
        /// </summary>
        Page_Actual = 1,
        Page_Width,
        Page_Height,
        Page_Fit,
        Auto
    }
    public enum Scope
    {
        LATEST = 0,
        ALL,
        SPECIFIED_ON_EXTERNAL_ID
    }
    [System.Serializable]
    public enum ScormTypeValue
    {
        UNKNOWN = 0,
        AGGREGATION,
        SCO,
        ASSET,
        OBJECTIVE,
    }
    public enum SequencingDataOrigin
    {
        UNSPECIFIED = 0,
        SEQUENCING_COLLECTION,
        CLUSTER_NODE,
        LEAF_NODE
    }
    public enum Success
    {
        UNKNOWN = 1,
        PASSED = 2,
        FAILED = 3,
    }
    [System.Serializable]
    public enum LearningStandardValue
    {
        /// <summary>
        /// SCORM_11 through SCORM_2004_4TH_EDITION number implicitly from 1 to 6; TINCAN is pinned
        /// at 8, leaving 7 unnamed, and CMI5 through LTI_13 take 9 to 11.
        /// </summary>
        UNKNOWN = 0,
        SCORM_11,
        SCORM_12,
        SCORM_2004_2ND_EDITION,
        AICC,
        SCORM_2004_3RD_EDITION,
        SCORM_2004_4TH_EDITION,
        TINCAN = 8,
        CMI5 = 9,
        LTI_11 = 10,
        LTI_13 = 11,
    }
}
