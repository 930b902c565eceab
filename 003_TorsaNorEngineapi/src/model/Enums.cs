/*
 * Declares the model namespace's enumerations: completion and success states for activities,
 * objectives and registrations, authentication types, course learning standards, job and delete
 * statuses, result formats, interaction types and xAPI credential settings. No member is given an
 * explicit value, so each member's underlying int is its zero-based position in the declaration. A
 * field of any of these types that is never assigned holds the first member.
 */
namespace TorsaNor.Engine.api.model
{
    public enum ActivityCompletion
    {
        UNKNOWN,
        COMPLETED,
        INCOMPLETE
    }

    public enum ActivitySuccess
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    public enum ActivityType
    {
        UNKNOWN,
        AGGREGATION,
        SCO,
        ASSET,
        OBJECTIVE
    }

    /// <summary>
    /// FORM is first, so default(AuthType) is FORM, not UNDEFINED; the v2 AuthTypeEnum puts
    /// UNDEFINED first, so the integer 0 names different members in the two types.
    /// </summary>
    public enum AuthType
    {
        FORM,
        HTTPBASIC,
        UNDEFINED
    }

    /// <summary>
    /// Unlike the three-member completion enums, this one adds Not_Attempted (3) and Browsed (4).
    /// </summary>
    public enum CompletionStatus
    {
        Unknown,
        Completed,
        Incomplete,
        Not_Attempted,
        Browsed
    }

    public enum CourseLearningStandard
    {
        SCORM_11,
        SCORM_12,
        SCORM_2004_2ND_EDITION,
        SCORM_2004_3RD_EDITION,
        SCORM_2004_4TH_EDITION,
        AICC,
        XAPI,
        CMI5,
        LTI_11,
        LTI_13
    }

    /// <summary>
    /// The trailing comma after ERROR adds no member; the three values are 0 to 2, the same
    /// positions as Status.
    /// </summary>
    public enum DeleteStatus
    {
        RUNNING,
        COMPLETE,
        ERROR,
    }

    public enum Exit
    {
        Unknown,
        TimeOut,
        Suspend,
        Logout,
        Normal
    }

    public enum Mode
    {
        Normal,
        Browse,
        Review
    }

    public enum ObjectiveCompletion
    {
        Unknown,
        Completed,
        Incomplete
    }

    public enum ObjectiveSuccess
    {
        UNKNOWN,
        PASSED,
        FAILED
    }

    public enum PreviousAttemptCompletion
    {
        Unknown,
        Completed,
        Incomplete,
    }

    public enum PreviousObjectiveSuccess
    {
        Unknown,
        Passed,
        Failed,
    }

    public enum RegistrationCompletion
    {
        UNKNOWN,
        COMPLETED,
        INCOMPLETE
    }

    public enum RegistrationSuccess
    {
        Unknown,
        Passed,
        Failed
    }

    /// <summary>
    /// UNDEFINED is 3 here but 0 in ResultsFormatEnum, so converting between the two by integer
    /// would turn COURSE (0) into UNDEFINED.
    /// </summary>
    public enum ResultsFormat
    {
        COURSE,
        ACTIVITY,
        FULL,
        UNDEFINED,
    }

    public enum Status
    {
        RUNNING,
        COMPLETE,
        ERROR,
    }

    public enum SuccessStatus
    {
        Unknown,
        Passed,
        Failed
    }

    /// <summary>
    /// Undefined takes 0, which shifts TrueFalse to 1 and Other to 10; TypeEnum has no such member,
    /// so its TrueFalse is 0.
    /// </summary>
    public enum Type
    {
        Undefined,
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

    public enum XapiCredentialsAuthType
    {
        BASICAUTH,
        OAUTH
    }

    public enum XapiCredentialsPermissionsLevel
    {
        USER,
        ROOT,
        READONLY,
        WRITEONLY
    }
}
