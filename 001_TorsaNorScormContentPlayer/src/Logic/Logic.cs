/*
 * Enums for lookahead sequencing, message-queue events, PENS duplicate handling, steps, messages
 * and retries, registration instance timing and reports, plus rollup, sequencing rules, status
 * display, time limits, secure method ids, xAPI validation options and yes/no values. Most put an
 * UNDEFINED or UNKNOWN member at 0, so a default-initialized field reads as unset. Where a value
 * is pinned it keeps its number when members are reordered; implicitly numbered members shift if
 * one is inserted before them.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
    [System.Serializable]
    public enum LookaheadSequencerModeValue
    {
        UNDEFINED = 0,
        DISABLED,
        ENABLED,
        REALTIME,
    }
    public enum MessageQueueEventType
    {
        Queued = 0,
        BeganProcessing,
        ProcessedSuccessfully,
        ProcessedUnsuccessfully,
    }
    public enum PensDuplicateAction
    {
        REJECT = 0,
        OVERWRITE_ASSETS,
        VERSION,
        IMPORT_NEW,
    }
    public enum PensInternalStep
    {
        DOWNLOAD = 0,
        RECEIPT,
        IMPORT,
        DONE,
        DELETED,
        /// <summary>
        /// DOWNLOAD through DELETED run 0 to 4 and UNKNOWN is pinned at 100, so steps added after
        /// DELETED take 5 onward without colliding.
        /// </summary>
        UNKNOWN = 100,
    }
    public enum PensMessageProtocol
    {
        EMAIL = 0,
        URL,
    }
    public enum PensMessageType
    {
        RECEIPT = 0,
        ALERT,
        ALERT_ERROR,
    }
    public enum PensShouldRetryAction
    {
        /// <summary>
        /// Members are lower case, unlike the other PENS enums; fail is 0 and so the default.
        /// </summary>
        fail = 0,
        retry,
        ignore,
    }
    [System.Serializable]
    public enum RegistrationInstanceIncrementTimingValue
    {
        UNDEFINED = 0,
        /// <summary>
        /// NEVER is 1 and the conditions follow in declaration order up to 9, so adding a member
        /// anywhere but the end shifts existing numbers.
        /// </summary>
        NEVER,
        WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS,
        WHEN_NEWER_PACKAGE_VERSION_EXISTS,
        WHEN_EXISTING_REG_IS_COMPLETE,
        WHEN_EXISTING_REG_IS_SATISFIED,
        WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS,
        WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS,
        WHEN_EXISTING_REG_IS_FAILED,
        WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS
    }
    [System.Serializable]
    public enum ReportFormatValue
    {
        UNDEFINED = 0,
        COURSE_SUMMARY,
        ACTIVITY_SUMMARY,
        FULL_DETAIL,
    }
    [System.Serializable]
    public enum RequiredForValue
    {
        UNDEFINED = 0,
        ALWAYS,
        IF_ATTEMPTED,
        IF_NOT_SKIPPED,
        IF_NOT_SUSPENDED,
    }
    [System.Serializable]
    public enum ResetRunTimeDataTimingValue
    {
        UNDEFINED = 0,
        NEVER,
        WHEN_EXIT_IS_NOT_SUSPEND,
        ON_EACH_NEW_SEQUENCING_ATTEMPT,
    }
    [System.Serializable]
    public enum ReturnToLmsActionValue
    {
        UNDEFINED = 0,
        /// <summary>
        /// Legacy is pinned at 1, the value it would take implicitly anyway; SuspendAll to
        /// Selectable follow as 2 to 4.
        /// </summary>
        Legacy = 1,
        SuspendAll,
        ExitAll,
        Selectable,
    }
    [System.Serializable]
    public enum RollupActionValue
    {
        UNDEFINED = 0,
        SATISFIED,
        NOT_SATISFIED,
        COMPLETED,
        INCOMPLETE,
    }
    [System.Serializable]
    public enum RollupConditionValue
    {
        UNDEFINED = 0,
        SATISFIED,
        OBJECTIVE_STATUS_KNOWN,
        OBJECTIVE_MEASURE_KNOWN,
        COMPLETED,
        ACTIVITY_PROGRESS_KNOWN,
        ATTEMPTED,
        ATTEMPT_LIMIT_EXCEEDED,
        TIME_LIMIT_EXCEEDED,
        OUTSIDE_AVAILABLE_TIME_RANGE,
        NEVER,
    }
    [System.Serializable]
    public enum RsopSynchModeType
    {
        Undefined = 0,
        MostRecent,
        Simple,
        MostComplete,
        MostSatisfied,
        MostDone,
        BestDone
    }
    [System.Serializable]
    public enum RuleOperatorValue
    {
        UNDEFINED = 0,
        NO_OP,
        NOT,
    }
    [System.Serializable]
    public enum SSPAllocationSuccessValue
    {
        UNDEFINED = 0,
        MINIMUM,
        REQUESTED,
        FAILURE,
        NOT_ATTEMPTED,
    }
    [System.Serializable]
    public enum SSPPersistenceValue
    {
        UNDEFINED = 0,
        LEARNER,
        COURSE,
        SESSION,
    }
    [System.Serializable]
    public enum ScoreRollupMethodValue
    {
        UNDEFINED = 0,
        SCORE_PROVIDED_BY_COURSE,
        AVERAGE_SCORE_OF_ALL_UNITS,
        AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES,
        FIXED_AVERAGE,
        AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES,
        LAST_SCO_SCORE,
    }
    [System.Serializable]
    public enum SecureMethod
    {
        /// <summary>
        /// Values are pinned and not contiguous (5 to 8, 10, 12 to 14, 17 and 18), so each member
        /// keeps its number whatever the order.
        /// </summary>
        LAUNCH_PAGE = 5,
        DELIVER_PAGE = 6,
        RECORD_AICC_RESULTS_PAGE = 7,
        RECORD_SCORM_RESULTS_PAGE = 8,
        Pens_COLLECT = 10,
        ENGINE_UTILITIES_HELPER_PAGE = 12,
        OAUTH_MANAGEMENT_API = 13,
        OFFLINE_SERVICES = 14,
        SUPPORT_PAGES = 17, //used for unsecured support pages like plustest, datamodel, etc...
        LAUNCH_HISTORY_REPORT = 18,
    }
    [System.Serializable]
    public enum SequencingActionValue
    {
        UNDEFINED = 0,
        SKIP,
        DISABLED,
        HIDDEN_FROM_CHOICE,
        STOP_FORWARD_TRAVERSAL,
        EXIT_PARENT,
        EXIT_ALL,
        RETRY,
        RETRY_ALL,
        CONTINUE,
        PREVIOUS,
        EXIT,
    }
    [System.Serializable]
    public enum SequencingConditionValue
    {
        UNKNOWN = 0,
        SATISFIED,
        OBJECTIVE_STATUS_KNOWN,
        OBJECTIVE_MEASURE_KNOWN,
        /// <summary>
        /// These two sit at 4 and 5, pushing COMPLETED to 6 where RollupConditionValue has it at 4,
        /// so converting between the two enums must go by name, not number.
        /// </summary>
        OBJECTIVE_MEASURE_GREATER_THAN,
        OBJECTIVE_MEASURE_LESS_THAN,
        COMPLETED,
        ACTIVITY_PROGRESS_KNOWN,
        ATTEMPTED,
        ATTEMPT_LIMIT_EXCEEDED,
        TIME_LIMIT_EXCEEDED,
        OUTSIDE_AVAILABLE_TIME_RANGE,
        ALWAYS,
    }
    [System.Serializable]
    public enum SequencingRuleContextValue
    {
        UNKNOWN = 0,
        PRE,
        POST,
        EXIT
    }
    [System.Serializable]
    public enum StatusDisplayValue
    {
        UNDEFINED = 0,
        SUCCESS_ONLY,
        COMPLETION_ONLY,
        SEPARATE,
        COMBINED,
        NONE,
    }
    [System.Serializable]
    public enum StatusRollupMethodValue
    {
        UNDEFINED = 0,
        STATUS_PROVIDED_BY_COURSE,
        COMPLETE_WHEN_ALL_UNITS_COMPLETE,
        COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED,
        COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET,
        COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET,
        COMPLETE_WHEN_ALL_UNITS_ARE_PASSED,
    }
    [System.Serializable]
    public enum SuccessStatusValue
    {
        /// <summary>
        /// Starts at Unknown = 1 like Success in DataModels, with Passed 2 and Failed 3, so the two
        /// match by number; 0 is no named member.
        /// </summary>
        Unknown = 1,
        Passed,
        Failed,
    }
    [System.Serializable]
    public enum TimeLimitActionValue
    {
        Undefined = 0,
        ExitMessage,
        ContinueMessage,
        ExitNoMessage,
        ContinueNoMessage,
    }
    [System.Serializable]
    public enum TimingValue
    {
        UNDEFINED = 0,
        NEVER,
        ONCE,
        ON_EACH_NEW_ATTEMPT,
    }
    [System.Serializable]
    public enum XapiValidation
    {
        UNDEFINED = 0,
        /// <summary>
        /// Pinned at 2, leaving 1 unnamed; the members after it take 3 to 8.
        /// </summary>
        AttachmentContentTransferEncoding = 2,
        SignatureContentType,
        NoUnexpectedParameters,
        IdenticalDocumentsCanConflict,
        StatementSchemaValidation,
        StatementSchemaValidationIncludingInteractions,
        NewDocumentsRequireETag
    }
    [System.Serializable]
    public enum YesNoValue
    {
        UNDEFINED = 0,
        YES,
        NO,
    }
}
