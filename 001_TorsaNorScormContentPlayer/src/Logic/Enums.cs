/*
 * Declares the enumerations the player logic uses for credit, launch and exit behaviour,
 * completion and rollup conditions, dispatch settings, import error codes, course export and
 * customization. The types share no state and call nothing, so their numbers are their only
 * behaviour. Changing an explicit value, or inserting a member before one whose value is implied
 * by its position, changes what every integer conversion of that enum produces. Most of the types
 * carry the Serializable attribute; the course-export, Completion and customization enums do not.
 */
using System;


#region Credit

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Enum representing different values for credit/no-credit
    /// </summary>
    /// 
    [Serializable()]
    public enum CreditTypeValue
    {
        /// <summary>
        /// No member is 0, so default(CreditTypeValue), the value of an unassigned field, matches
        /// neither Credit nor NoCredit, and Enum.IsDefined returns false for it.
        /// </summary>
        Credit = 1,
        NoCredit = 2
    }

}


#endregion


#region DispatchLaunchStateOverride

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Enum representing the different dispatch launch state overrides
    /// </summary>
    /// 
    [Serializable()]
    public enum DispatchLaunchStateOverrideValue
    {
        /// <summary>
        /// UNDEFINED is 0 and so is also the default value; an unset override reads as UNDEFINED
        /// rather than as one of the three named choices.
        /// </summary>
        UNDEFINED = 0,
        Never = 1,
        /// <summary>
        /// Learner_Preferred is 2 here but 3 in DispatchStatusAuthoritativeSourceValue, so the same
        /// name does not carry the same number across the two enums.
        /// </summary>
        Learner_Preferred = 2,
        Content_Root_Preferred = 3,

    }

}
#endregion



#region ExitAction
namespace TorsaNor.ScormContentPlayer.Logic {
    using System;

    /// <summary>
    /// Enum representing the SCORM defined exit actions
    /// </summary>
    /// 
    [Serializable()]
    public enum ExitActionValue
    {
        UNDEFINED = 0,
        /// <summary>
        /// EXIT_COURSE is fixed at 1 and the rest follow it implicitly: EXIT_COURSE_AFTER_CONFIRM
        /// is 2, GO_TO_NEXT_SCO 3, DISPLAY_MESSAGE 4 and DO_NOTHING 5. A member inserted after
        /// EXIT_COURSE would renumber every one below it.
        /// </summary>
        EXIT_COURSE = 1,
        EXIT_COURSE_AFTER_CONFIRM,
        GO_TO_NEXT_SCO,
        DISPLAY_MESSAGE,
        DO_NOTHING
    }

}

#endregion

#region AudioVideoPlayer
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Enum representing the possible audioVideoPlayer values
    /// </summary>
    /// 
    [Serializable()]
    public enum AudioVideoPlayerValue
    {
        /// <summary>
        /// UNDEFINED as 0 is the default, so an unset player choice is neither Native nor VideoJS.
        /// </summary>
        UNDEFINED = 0,
        Native = 1,
        VideoJS = 2
    }

}

#endregion


#region CompletionStatusValue

namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Enum representing the different completion status values
    /// </summary>
    /// 
    [Serializable()]
    public enum CompletionStatusValue
    {
        /// <summary>
        /// UNDEFINED (0) and Unknown (1) are separate values, so a test for one does not match the
        /// other.
        /// </summary>
        UNDEFINED = 0,
        Unknown = 1,
        /// <summary>
        /// Completed is 2 and Incomplete is 3, the same numbers that COMPLETE and INCOMPLETE carry
        /// in the Completion enum. Unknown and UNKNOWN also share 1, but the two types still need
        /// an explicit cast between them.
        /// </summary>
        Completed = 2,
        Incomplete = 3,
        Browsed = 4,
        Not_Attempted = 5
    }

}

#endregion

#region ConditionCombination

namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Enum representing the different condition combinations
    /// </summary>
    /// 
    [Serializable()]
    public enum ConditionCombinationValue
    {
        UNDEFINED = 0,
        /// <summary>
        /// ALL and ANY are 1 and 2 here and also in ChildActivitySetValue, so an integer moved from
        /// one type to the other keeps the same name for those two. NONE and the AT_LEAST members
        /// exist only in ChildActivitySetValue.
        /// </summary>
        ALL = 1,
        ANY = 2
    }

}

#endregion

#region ChildActivitySetValue

namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Enum representing the different child activity sets
    /// </summary>
    /// 
    [Serializable()]
    public enum ChildActivitySetValue
    {
        UNDEFINED = 0,
        ALL = 1,
        ANY = 2,
        NONE = 3,
        AT_LEAST_COUNT = 4,
        AT_LEAST_PERCENT = 5
    }

}

#endregion

#region EntryTypeValue

namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Entry types for courses
    /// </summary>
    /// 
    [Serializable()]
    public enum EntryTypeValue
    {
        /// <summary>
        /// No member is 0, so default(EntryTypeValue) is an unnamed value rather than AbInitio.
        /// </summary>
        AbInitio = 1,
        Resume = 2,
        Other = 3
    }

}

#endregion


#region ExitTypeValue

namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Exit types for suspended courses
    /// </summary>
    /// 
    [Serializable()]
    public enum ExitTypeValue
    {
        /// <summary>
        /// Undefined (0) is the default value and is distinct from Unknown (5), so code that checks
        /// for one does not see the other.
        /// </summary>
        Undefined = 0,
        TimeOut = 1,
        Suspend = 2,
        Logout = 3,
        Normal = 4,
        Unknown = 5,
        Override = 6
    }

}

#endregion


#region ErrorCodes
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Enum representing the different error codes
    /// </summary>
    /// 
    [Serializable()]
    public enum ErrorCodes
    {
        /// <summary>
        /// InvalidValueError is fixed at 0, and each later member takes the previous value plus
        /// one. InvalidDoubleError is therefore 1 and MultipleOrganizationsError is 3. Because 0 is
        /// also the default, an unset ErrorCodes reads as InvalidValueError, not as the absence of
        /// an error.
        /// </summary>
        InvalidValueError = 0,
        InvalidDoubleError,
        Scorm2004ManifestWithOlderContentPlayerError,
        MultipleOrganizationsError,
        TinCanXmlError,
        ActivityIdAlreadyExistsError,
        IncorrectlyPackagedZipError,
        ActivityIdAlreadyMappedError,
        XmlBaseWithAbsoluteUrlError,
        /// <summary>
        /// Warnings share the numbering with the errors: BestMatchWarning is 9 and
        /// ThresholdScoreForCompletionConvertedWarning is 93.
        /// </summary>
        BestMatchWarning,
        TrimmedToMaxLengthError,
        SchemaLoadingError,
        XmlLoadingError,
        ObjectivesGlobalToSystemInvalidBooleanError,
        SharedDataGlobalToSystemInvalidBooleanError,
        IsVisibleInvalidBooleanError,
        ItemParametersExceedsMaxLengthError,
        NonScoNotAllowedError,
        CompletedByMeasureInvalidBooleanError,
        CompletionThresholdElementAndAttributeValuesError,
        ScormItemIdentifierExceedsMaxLengthError,
        ItemMissingTitleError,
        IdAttributeIsInvalidOnSequencingError,
        ItemCannotContainPresentationElement,
        InvalidPostConditionActionError,
        ItemWithNoIdentifierRefOrChildrenError,
        CantReadPackagePropertiesMetadataError,
        SSPNotSupportedError,
        ScormManifestMissingIdentifier,
        ManifestMalformedError,
        ManifestUsesSubmanifestsError,
        ResourcesUseSameIdentifierError,
        SequencingCollectionsUseSameIdentifierError,
        ManifestIs12ButMayBeIntendedFor2004Error,
        ManifestIs2004ButMayBeIntendedFor12Error,
        ScormManifestIdenticalResourcesError,
        ScormManifestCircularResourcesError,
        ScormManifestIdenticalSequencingCollectionsError,
        ScormManifestDefaultOrgDoesntExist,
        ScormManifestNotLaunchableError,
        ScormManifestDuplicateIdentifiersError,
        ScormManifestDuplicateIdentifiersDifferentCaseError,
        AggregationWithIdentifierRefError,
        XmlBaseDoesNotContainTrailingSlashError,
        ScoAliasNoTargetIdError,
        BlockAliasNoTargetIdError,
        ScoOrBlockMissingIdError,
        ScoOrBlockMissingTitleError,
        Scorm11LaunchElementMissingLocationError,
        Scorm11MissingExternalMetadataError,
        AdditionalLaunchableActivityError,
        Cmi5BadLineError,
        AiccTitleTooLongError,
        AuFileTimeLimitActionError,
        AuFileMaxTimeError,
        DesTitleExceedsMaximumLength,
        ChildAUDoesntExistInDESError,
        ParentAUDoenstExistInDESError,
        ResourceCircularDependencyError,
        ResourceKeywordTooLongError,
        ResourceContributorDatetimeError,
        MetadataContributorDatetimeError,
        RelationKindError,
        RelationResourceError,
        TaxonomicPathError,
        MetadataParsingAbortedError,
        ObjectLengthTooLongError,
        ResourceMissingIdentifierError,
        MissingAdlcpPrefixError,
        MissingScormtypeIdentifierError,
        ScoMissingHrefError,
        ResourceHrefExceedsMaximumLength,
        ResourceHrefAbsolutePathError,
        PersistStateUsedError,
        ResourcePersistStateInvalidBooleanError,
        DependencyElementMissingIdentifierRefError,
        DuplicateSSPBucketsError,
        DependencyReferencesNonexistentResource,
        Scorm11NoRootNamespaceURIError,
        FileNotReferencedError,
        ReferencedFileNotFoundError,
        ResourceHrefNoFileNameError,
        ResourceHrefCaseMismatchError,
        ResourceHrefFileNotFoundError,
        FileElementMissingHrefError,
        SubmanifestMissingDefaultOrgError,
        SubmanifestDoesntExistError,
        CouldNotOpenExternalMetadataError,
        MetadataDurationParsingError,
        MetadataLearningTimeParsingError,
        PackagePropertiesInvalidError,
        PackagePropertiesInvalidUseDefaultRollupError,
        NumberOfScoringObjectsMissingError,
        ThresholdScoreForCompletionConvertedWarning,
        ThresholdScoreForCompletionMissingError,
        SequencingCollectionNotParsedError,
        SequencingDataCollectionCrossReferenceError,
        SequencingAttributeInvalidError,
        SequencingAttributeInvalidNoAError,
        SequencingAttributeInvalidForwardOnlyError,
        AttemptAbsoluteDurationLimitInvalidTimespanError,
        AttemptAbsoluteDurationLimitUnsupportedError,
        SequencingValueInvalidError,
        MultiplePrimaryObjectivesError,
        ObjectiveMissingIdError,
        MultipleObjectivesWriteToGlobalError,
        ObjectivesElementDoesnotContainPrimaryObjective,
        ObjectiveIdMatchesButNotInCaseError,
        TargetObjectiveIdMatchesButNotInCaseError,
        ObjectiveIdDoesnotMatchError,
        MapInfoWithoutTargetIdError,
        ReferencedGlobalObjectiveNotDefined,
        SequenceWithoutValidAction,
        SequencingActionDoesNotMatchRuleTypeError,
        RollupConsiderationUnderSequencingRulesError,
        SelectionTimingUndefinedBehaviorError,
        InvalidPresentationElementToHideError,
        SequencingLeafNodeError,
        SequencingSetLeafNodeError,
        ExitActionLeafNodeError,
        RollupRuleLeafNodeError,
        SequencingClusterNodeError,
        MinNormalizedValue100PointRangeError,
        MinNormalizedValueInvalidRangeError,
        MinNormalizedValueMissingValueError,
        MapInfoNotPreviouslyDefined,
        ObjectiveMapWithoutObjectiveIdError,
        MapInfoElementsNotRecognizedAttribute,
        RollupActionInvalidSyntaxError,
        MultipleRuleConditionsError,
        InvalidConditionCombinationError,
        SequencingRollupInvalidError,
        SSPEmptyBucketIdError,
        SSPBucketIdTooLongError,
        SSPMissingRequiredError,
        /// <summary>
        /// SSPBucketOddNumberError is the last of 136 members and so holds 135. A code added at the
        /// end keeps every existing value, while one added above it shifts all the members below by
        /// one.
        /// </summary>
        SSPBucketOddNumberError

    }

}

#endregion

#region DispatchMasteryScoreOverrideBehaviorValue

namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Enum representing the different behaviors that apply when masteryScoreOverride is true
    /// </summary>
    /// 
    [Serializable()]
    public enum DispatchMasteryScoreOverrideBehaviorValue
    {
        /// <summary>
        /// UNDEFINED at 0 is the default, so an unset behaviour is none of DoNothing, SetSuccess or
        /// SetSuccessAndCompletion.
        /// </summary>
        UNDEFINED = 0,
        DoNothing = 1,
        SetSuccess = 2,
        SetSuccessAndCompletion = 3
    }

}

#endregion

#region DispatchPollingFailureActionValue
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;
    
    /// <summary>
    /// Enum representing the different actions that can be taken when polling failure occurs
    /// </summary>
    /// 
    [Serializable()]
    public enum DispatchPollingFailureActionValue
    {
        /// <summary>
        /// Values run from 0 to 5 with no gaps. An unassigned field holds UNDEFINED, not
        /// Continue_Without_Poll.
        /// </summary>
        UNDEFINED = 0,
        Continue_Without_Poll = 1,
        Continue = 2,
        Continue_With_Alert = 3,
        Exit = 4,
        Exit_With_Confirmation = 5
    }

}
#endregion


#region DispatchStatusAuthoritativeSourceValue
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Enum representing the different dispatch status authoritative sources
    /// </summary>
    /// 
    [Serializable()]
    public enum DispatchStatusAuthoritativeSourceValue
    {

        /// <summary>
        /// UNDEFINED is 0 and the default; Root_Only at 4 is the highest value.
        /// </summary>
        UNDEFINED = 0,
        Root_Preferred = 1,
        Lookahead_Preferred = 2,
        Learner_Preferred = 3,
        Root_Only = 4

    }

}
#endregion


#region CourseExportType
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Types of Course Exports for deletion (note: ALL really means all one that can be sent to this method)
    /// </summary>
    /// 
    public enum CourseExportTypeDelete
    {
        /// <summary>
        /// ALL is 0, so an unset CourseExportTypeDelete selects ALL rather than OFFLINE.
        /// </summary>
        ALL = 0,
        OFFLINE = 1
    }

}
#endregion


#region CourseExportType
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Types of Course Exports for streaming
    /// </summary>
    /// 
    public enum CourseExportTypeGet
    {
        /// <summary>
        /// OFFLINE is the only member and is 0, so the default value is always OFFLINE. OFFLINE is
        /// 1 in CourseExportTypeDelete, so the two types cannot be exchanged by integer value.
        /// </summary>
        OFFLINE = 0
    }

}
#endregion


#region Completion
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Possible states of course completion
    /// </summary>
    /// 
    public enum Completion
    {
        /// <summary>
        /// No member is 0, so default(Completion) is an unnamed value and not UNKNOWN, which is 1.
        /// </summary>
        UNKNOWN = 1,
        COMPLETE = 2,
        INCOMPLETE = 3
    }
}
#endregion


#region CustomizationType
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Possible types of course customization
    /// </summary>
    /// 
    public enum CustomizationType {
        /// <summary>
        /// SCRIPT is 0 and the implicit values follow it, giving STYLESHEET 1 and LOGO 2. An unset
        /// CustomizationType reads as SCRIPT.
        /// </summary>
        SCRIPT = 0,
        STYLESHEET,
        LOGO
    }
}
#endregion


#region CustomizationConfigLevel
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;

    /// <summary>
    /// Possible levels of course customization
    /// </summary>
    /// 
    public enum CustomizationConfigLevel
    {
        /// <summary>
        /// ANY is 0 and COURSE is implicitly 1, so the default level is ANY.
        /// </summary>
        ANY = 0,
        COURSE
    }
}
#endregion
