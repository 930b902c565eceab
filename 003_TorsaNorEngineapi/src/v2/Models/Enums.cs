/*
 * Declares the v2 model enumerations under Enum-suffixed names, mostly spelled in upper case. They
 * cover the same kinds of states as the model namespace, plus effective-value sources, xAPI actor
 * object types, refresh statuses and runtime objective and success states. Members carry no
 * explicit values, so each underlying int is the declaration position starting at 0. A
 * default-initialised field holds the first member.
 */
namespace TorsaNor.Engine.api.v2.Models
{
    public enum ActivityCompletionEnum
    {
        UNKNOWN,
        COMPLETED,
        INCOMPLETE
    }

    public enum ActivitySuccessEnum
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    public enum ActivityTypeEnum
    {
        UNKNOWN,
        AGGREGATION,
        SCO,
        ASSET,
        OBJECTIVE
    }

    /// <summary>
    /// UNDEFINED is first, so an unset field reads as UNDEFINED (0), with FORM as 1 and HTTPBASIC
    /// as 2.
    /// </summary>
    public enum AuthTypeEnum
    {
        UNDEFINED,
        FORM,
        HTTPBASIC
    }

    /// <summary>
    /// Only three members; the not-attempted and browsed states appear in
    /// RuntimeObjectiveCompletionStatusEnum and the model CompletionStatus instead.
    /// </summary>
    public enum CompletionStatusEnum
    {
        UNKNOWN,
        COMPLETED,
        INCOMPLETE
    }

    public enum CourseLearningStandardEnum
    {
        SCORM11,
        SCORM12,
        SCORM20042NDEDITION,
        SCORM20043RDEDITION,
        SCORM20044THEDITION,
        AICC,
        XAPI,
        CMI5,
        LTI11,
        LTI13
    }

    /// <summary>
    /// Positions run from Default (0) to Registration (10), and a field of this type that is never
    /// set holds Default.
    /// </summary>
    public enum EffectiveValueSourceEnum
    {
        Default,
        Fallback,
        Base,
        System,
        LearningStandard,
        Tenant,
        LearningStandardForTenant,
        DispatchDestination,
        Course,
        DispatchDestinationForCourse,
        Registration
    }

    public enum JobStatusEnum
    {
        RUNNING,
        COMPLETE,
        ERROR,
    }

    public enum ObjectTypeEnum
    {
        Agent,
        Group
    }

    public enum ObjectiveCompletionEnum
    {
        UNKNOWN,
        COMPLETED,
        INCOMPLETE
    }

    public enum ObjectiveSuccessEnum
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    public enum PreviousObjectiveSuccessEnum
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    /// <summary>
    /// SUBMITTED takes 0, so RUNNING is 1 here while it is 0 in JobStatusEnum and StatusEnum, and
    /// ERROR is 3 rather than 2.
    /// </summary>
    public enum RefreshStatusEnum
    {
        SUBMITTED,
        RUNNING,
        COMPLETE,
        ERROR
    }

    public enum RegistrationCompletionEnum
    {
        UNKNOWN,
        COMPLETED,
        INCOMPLETE
    }

    public enum RegistrationSuccessEnum
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    /// <summary>
    /// UNDEFINED is first, which makes it both 0 and the default; the trailing comma after FULL
    /// adds no member.
    /// </summary>
    public enum ResultsFormatEnum
    {
        UNDEFINED,
        COURSE,
        ACTIVITY,
        FULL,
    }

    /// <summary>
    /// NOTATTEMPTED (3) and BROWSED (4) extend the three states that the other completion enums
    /// share.
    /// </summary>
    public enum RuntimeObjectiveCompletionStatusEnum
    {
        UNKNOWN,
        COMPLETED,
        INCOMPLETE,
        NOTATTEMPTED,
        BROWSED
    }

    public enum RuntimeObjectiveSuccessStatusEnum
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    public enum RuntimeSuccessStatusEnum
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    public enum StatusEnum
    {
        RUNNING,
        COMPLETE,
        ERROR,
    }

    public enum SuccessStatusEnum
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    /// <summary>
    /// With no undefined member, TrueFalse is both 0 and the default, so an unset field reads as
    /// TrueFalse and Other is 9.
    /// </summary>
    public enum TypeEnum
    {
        TrueFalse,
        Choice,
        FillIn,
        LongFillIn,
        Likert,
        Matching,
        Performance,
        Sequencing,
        Numeric,
        Other

    }

    public enum XapiCredentialAuthTypeEnum
    {
        BASICAUTH,
        OAUTH
    }

    public enum XapiCredentialPermissionsLevelEnum
    {
        USER,
        ROOT,
        READONLY,
        WRITEONLY
    }
}
