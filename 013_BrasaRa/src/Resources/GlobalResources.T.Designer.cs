namespace Resources {
    using System;
    
    
    internal partial class GlobalResources {
        
        internal static string ThisEventCanBeEditedOrDeletedBy {
            get {
                return ResourceManager.GetString("ThisEventCanBeEditedOrDeletedBy", resourceCulture);
            }
        }

        internal static string ThisEventHasBeenRemovedFromTheCalendar {
            get {
                return ResourceManager.GetString("ThisEventHasBeenRemovedFromTheCalendar", resourceCulture);
            }
        }

        internal static string ThisEventIsAlreadyFullAndTheStanbyListHasBeenDisabled {
            get {
                return ResourceManager.GetString("ThisEventIsAlreadyFullAndTheStanbyListHasBeenDisabled", resourceCulture);
            }
        }

        internal static string ThisEventIsFull {
            get {
                return ResourceManager.GetString("ThisEventIsFull", resourceCulture);
            }
        }

        internal static string ThisFeatureHasBeenDisabledByTheInstructor {
            get {
                return ResourceManager.GetString("ThisFeatureHasBeenDisabledByTheInstructor", resourceCulture);
            }
        }

        internal static string ThisFeatureHasNotBeenEnabledByTheSiteAdministrator {
            get {
                return ResourceManager.GetString("ThisFeatureHasNotBeenEnabledByTheSiteAdministrator", resourceCulture);
            }
        }

        internal static string ThisFeatureIsDisabledInTheNotificationPreviewWindow {
            get {
                return ResourceManager.GetString("ThisFeatureIsDisabledInTheNotificationPreviewWindow", resourceCulture);
            }
        }

        internal static string ThisFeedbackHasBeenFlaggedAsInappropriate {
            get {
                return ResourceManager.GetString("ThisFeedbackHasBeenFlaggedAsInappropriate", resourceCulture);
            }
        }

        internal static string ThisFeedbackIsNoLongerAvailableBecauseTheCourseWasDeleted {
            get {
                return ResourceManager.GetString("ThisFeedbackIsNoLongerAvailableBecauseTheCourseWasDeleted", resourceCulture);
            }
        }

        internal static string ThisFeedbackIsNoLongerAvailableBecauseTheTrainingEventWasDeleted {
            get {
                return ResourceManager.GetString("ThisFeedbackIsNoLongerAvailableBecauseTheTrainingEventWasDeleted", resourceCulture);
            }
        }

        internal static string ThisFieldIsRequired {
            get {
                return ResourceManager.GetString("ThisFieldIsRequired", resourceCulture);
            }
        }

        internal static string ThisFormAllowsAdministratorsToControlTheCalendarIntegrat {
            get {
                return ResourceManager.GetString("ThisFormAllowsAdministratorsToControlTheCalendarIntegrat", resourceCulture);
            }
        }

        internal static string ThisInquiryWasSubmittedFromTheVelreVioGetHelpT {
            get {
                return ResourceManager.GetString("ThisInquiryWasSubmittedFromTheVelreVioGetHelpT", resourceCulture);
            }
        }

        internal static string ThisIsADayEvent {
            get {
                return ResourceManager.GetString("ThisIsADayEvent", resourceCulture);
            }
        }

        internal static string ThisIsAnExternalAgency {
            get {
                return ResourceManager.GetString("ThisIsAnExternalAgency", resourceCulture);
            }
        }

        internal static string ThisIsARecurringEvent {
            get {
                return ResourceManager.GetString("ThisIsARecurringEvent", resourceCulture);
            }
        }

        internal static string ThisIsARecurringTrainingEventEachOccurrenceInTheSeries {
            get {
                return ResourceManager.GetString("ThisIsARecurringTrainingEventEachOccurrenceInTheSeries", resourceCulture);
            }
        }

        internal static string ThisIsTheBcurrentbListOfUsersMatchingTheSearchCri {
            get {
                return ResourceManager.GetString("ThisIsTheBcurrentbListOfUsersMatchingTheSearchCri", resourceCulture);
            }
        }

        internal static string ThisItemAlreadyExistsInTheRecycleBin {
            get {
                return ResourceManager.GetString("ThisItemAlreadyExistsInTheRecycleBin", resourceCulture);
            }
        }

        internal static string ThisLearningPlanIsHiddenFromAllAudiences {
            get {
                return ResourceManager.GetString("ThisLearningPlanIsHiddenFromAllAudiences", resourceCulture);
            }
        }

        internal static string ThisMergeCannotBeReversedOnceItHasBeenExecuted {
            get {
                return ResourceManager.GetString("ThisMergeCannotBeReversedOnceItHasBeenExecuted", resourceCulture);
            }
        }

        internal static string ThisNoPeriod {
            get {
                return ResourceManager.GetString("ThisNoPeriod", resourceCulture);
            }
        }

        internal static string ThisPageListsAllTheCoursesCompletedBy {
            get {
                return ResourceManager.GetString("ThisPageListsAllTheCoursesCompletedBy", resourceCulture);
            }
        }

        internal static string ThisPageListsAllTheCreditsEarnedBy {
            get {
                return ResourceManager.GetString("ThisPageListsAllTheCreditsEarnedBy", resourceCulture);
            }
        }

        internal static string ThisPageListsAllTheCreditsYouHaveEarned {
            get {
                return ResourceManager.GetString("ThisPageListsAllTheCreditsYouHaveEarned", resourceCulture);
            }
        }

        internal static string ThisPageListsAllThePlansStartedBy {
            get {
                return ResourceManager.GetString("ThisPageListsAllThePlansStartedBy", resourceCulture);
            }
        }

        internal static string ThisPageListsAllThePlansYouHaveStarted {
            get {
                return ResourceManager.GetString("ThisPageListsAllThePlansYouHaveStarted", resourceCulture);
            }
        }

        internal static string ThisPageListsTheCoursesYouHaveCompelted {
            get {
                return ResourceManager.GetString("ThisPageListsTheCoursesYouHaveCompelted", resourceCulture);
            }
        }

        internal static string ThisPageListsTheCoursesYourEmployeesHaveStarted {
            get {
                return ResourceManager.GetString("ThisPageListsTheCoursesYourEmployeesHaveStarted", resourceCulture);
            }
        }

        internal static string ThisPageListsTheCreditsYourEmployeesHaveEarned {
            get {
                return ResourceManager.GetString("ThisPageListsTheCreditsYourEmployeesHaveEarned", resourceCulture);
            }
        }

        internal static string ThisPageListsYourEmployeesAlphabetically {
            get {
                return ResourceManager.GetString("ThisPageListsYourEmployeesAlphabetically", resourceCulture);
            }
        }

        internal static string ThisPageListsYourPlansAndPlansThatYouCanOptInto {
            get {
                return ResourceManager.GetString("ThisPageListsYourPlansAndPlansThatYouCanOptInto", resourceCulture);
            }
        }

        internal static string ThisPageMayBeUsedToAssignSCORMPlayerSettings {
            get {
                return ResourceManager.GetString("ThisPageMayBeUsedToAssignSCORMPlayerSettings", resourceCulture);
            }
        }

        internal static string ThisPlanCannotBeAssignedByManagers {
            get {
                return ResourceManager.GetString("ThisPlanCannotBeAssignedByManagers", resourceCulture);
            }
        }

        internal static string ThisPlanIsLinkedToASecondaryPlan {
            get {
                return ResourceManager.GetString("ThisPlanIsLinkedToASecondaryPlan", resourceCulture);
            }
        }

        internal static string ThisRatingHasBeenDeleted {
            get {
                return ResourceManager.GetString("ThisRatingHasBeenDeleted", resourceCulture);
            }
        }

        internal static string ThisRatingHasBeenDeleted1 {
            get {
                return ResourceManager.GetString("ThisRatingHasBeenDeleted1", resourceCulture);
            }
        }

        internal static string ThisReportIemizesTheUserInteractions {
            get {
                return ResourceManager.GetString("ThisReportIemizesTheUserInteractions", resourceCulture);
            }
        }

        internal static string ThisReportItemizesAllAttemptsForEachCourse {
            get {
                return ResourceManager.GetString("ThisReportItemizesAllAttemptsForEachCourse", resourceCulture);
            }
        }

        internal static string ThisReportItemizesAllSuccessfulCompletionsForEachCourse {
            get {
                return ResourceManager.GetString("ThisReportItemizesAllSuccessfulCompletionsForEachCourse", resourceCulture);
            }
        }

        internal static string ThisReportItemizesAllUnsuccessfulCompletionsForEachCours {
            get {
                return ResourceManager.GetString("ThisReportItemizesAllUnsuccessfulCompletionsForEachCours", resourceCulture);
            }
        }

        internal static string ThisReportItemizesAttendanceHistory {
            get {
                return ResourceManager.GetString("ThisReportItemizesAttendanceHistory", resourceCulture);
            }
        }

        internal static string ThisReportItemizesLearnerFeedbackOnCoursesAndInstructors {
            get {
                return ResourceManager.GetString("ThisReportItemizesLearnerFeedbackOnCoursesAndInstructors", resourceCulture);
            }
        }

        internal static string ThisReportItemizesLearningPlanCompletionStatusForEachLearner {
            get {
                return ResourceManager.GetString("ThisReportItemizesLearningPlanCompletionStatusForEachLearner", resourceCulture);
            }
        }

        internal static string ThisReportItemizesTheAmountOfTimeSpent {
            get {
                return ResourceManager.GetString("ThisReportItemizesTheAmountOfTimeSpent", resourceCulture);
            }
        }

        internal static string ThisReportItemizesTheForEachLearner {
            get {
                return ResourceManager.GetString("ThisReportItemizesTheForEachLearner", resourceCulture);
            }
        }

        internal static string ThisReportItemizesTheForScheduledEvents {
            get {
                return ResourceManager.GetString("ThisReportItemizesTheForScheduledEvents", resourceCulture);
            }
        }

        internal static string ThisReportProvidesEventAndAttendanceTotalsByPrimaryContact {
            get {
                return ResourceManager.GetString("ThisReportProvidesEventAndAttendanceTotalsByPrimaryContact", resourceCulture);
            }
        }

        internal static string ThisReportShowsAllAttemptsByLearnersToSuccessfullyCompl {
            get {
                return ResourceManager.GetString("ThisReportShowsAllAttemptsByLearnersToSuccessfullyCompl", resourceCulture);
            }
        }

        internal static string ThisReportShowsAllLearnersWhoHaveNOTAttemptedTheSelect {
            get {
                return ResourceManager.GetString("ThisReportShowsAllLearnersWhoHaveNOTAttemptedTheSelect", resourceCulture);
            }
        }

        internal static string ThisReportShowsAllLearnersWhoHaveNOTCompletedTheSelect {
            get {
                return ResourceManager.GetString("ThisReportShowsAllLearnersWhoHaveNOTCompletedTheSelect", resourceCulture);
            }
        }

        internal static string ThisReportShowsAllRequestedCoursesAlongWithTheNamesO {
            get {
                return ResourceManager.GetString("ThisReportShowsAllRequestedCoursesAlongWithTheNamesO", resourceCulture);
            }
        }

        internal static string ThisReportShowsASummaryOfCourseLinkOrFileAttachmentViews {
            get {
                return ResourceManager.GetString("ThisReportShowsASummaryOfCourseLinkOrFileAttachmentViews", resourceCulture);
            }
        }

        internal static string ThisReportShowsEachTimeACourseLinkOrFileAttachmentWasViewed {
            get {
                return ResourceManager.GetString("ThisReportShowsEachTimeACourseLinkOrFileAttachmentWasViewed", resourceCulture);
            }
        }

        internal static string ThisReportShowsEachTimeAVideoOrDocumentWasViewed {
            get {
                return ResourceManager.GetString("ThisReportShowsEachTimeAVideoOrDocumentWasViewed", resourceCulture);
            }
        }

        internal static string ThisReportShowsLearnersWhoAreCandidatesForOnCoachin {
            get {
                return ResourceManager.GetString("ThisReportShowsLearnersWhoAreCandidatesForOnCoachin", resourceCulture);
            }
        }

        internal static string ThisReportShowsRegistrantsForAllScheduledEventsThatHave {
            get {
                return ResourceManager.GetString("ThisReportShowsRegistrantsForAllScheduledEventsThatHave", resourceCulture);
            }
        }

        internal static string ThisReportShowsTheAndHistoryForASpecificLearn {
            get {
                return ResourceManager.GetString("ThisReportShowsTheAndHistoryForASpecificLearn", resourceCulture);
            }
        }

        internal static string ThisReportShowsTheAndHistoryForASpecificLearner {
            get {
                return ResourceManager.GetString("ThisReportShowsTheAndHistoryForASpecificLearner", resourceCulture);
            }
        }

        internal static string ThisReportShowsTheCurrentLearningSiteOnboardingGameBadgesEarned {
            get {
                return ResourceManager.GetString("ThisReportShowsTheCurrentLearningSiteOnboardingGameBadgesEarned", resourceCulture);
            }
        }

        internal static string ThisReportShowsTheCurrentLearningSiteOnboardingGameStatus {
            get {
                return ResourceManager.GetString("ThisReportShowsTheCurrentLearningSiteOnboardingGameStatus", resourceCulture);
            }
        }

        internal static string ThisReportShowsTheRequestedCoursesForEachLearner {
            get {
                return ResourceManager.GetString("ThisReportShowsTheRequestedCoursesForEachLearner", resourceCulture);
            }
        }

        internal static string ThisReportSummarizesMadeByLearnersForEachCourse {
            get {
                return ResourceManager.GetString("ThisReportSummarizesMadeByLearnersForEachCourse", resourceCulture);
            }
        }

        internal static string ThisReportSummarizesTheAttemptsMadeByLearnersForEachCourse {
            get {
                return ResourceManager.GetString("ThisReportSummarizesTheAttemptsMadeByLearnersForEachCourse", resourceCulture);
            }
        }

        internal static string ThisReportSummarizesTheNumberOfEventsThatHaveBeenHeld {
            get {
                return ResourceManager.GetString("ThisReportSummarizesTheNumberOfEventsThatHaveBeenHeld", resourceCulture);
            }
        }

        internal static string ThisReportSummarizesTheUserInteractions {
            get {
                return ResourceManager.GetString("ThisReportSummarizesTheUserInteractions", resourceCulture);
            }
        }

        internal static string ThisReportSummarizesTotalHoursSpent {
            get {
                return ResourceManager.GetString("ThisReportSummarizesTotalHoursSpent", resourceCulture);
            }
        }

        internal static string ThisRoomIsAssociated {
            get {
                return ResourceManager.GetString("ThisRoomIsAssociated", resourceCulture);
            }
        }

        internal static string ThisServerRequiresAnEncryptedConnection {
            get {
                return ResourceManager.GetString("ThisServerRequiresAnEncryptedConnection", resourceCulture);
            }
        }

        internal static string ThisSessionIsAlsoBeingOfferedAsAnOnlineTrainingEvent {
            get {
                return ResourceManager.GetString("ThisSessionIsAlsoBeingOfferedAsAnOnlineTrainingEvent", resourceCulture);
            }
        }

        internal static string ThisSessionIsBeingOfferedAsAnOnlineTrainingEvent {
            get {
                return ResourceManager.GetString("ThisSessionIsBeingOfferedAsAnOnlineTrainingEvent", resourceCulture);
            }
        }

        internal static string ThisSystemIsCertifiedForUseAtAMinimumOfPixelsW {
            get {
                return ResourceManager.GetString("ThisSystemIsCertifiedForUseAtAMinimumOfPixelsW", resourceCulture);
            }
        }

        internal static string ThisSystemIsCertifiedForUseWithInternetExplorerSom {
            get {
                return ResourceManager.GetString("ThisSystemIsCertifiedForUseWithInternetExplorerSom", resourceCulture);
            }
        }

        internal static string ThisTabCanBeUsedAtTheInstructorsDiscretionToInsertACompletionRecord {
            get {
                return ResourceManager.GetString("ThisTabCanBeUsedAtTheInstructorsDiscretionToInsertACompletionRecord", resourceCulture);
            }
        }

        internal static string ThisTabCanBeUsedToAddOrEditBarAssociation {
            get {
                return ResourceManager.GetString("ThisTabCanBeUsedToAddOrEditBarAssociation", resourceCulture);
            }
        }

        internal static string ThisTag {
            get {
                return ResourceManager.GetString("ThisTag", resourceCulture);
            }
        }

        internal static string ThisTagIsEnabled {
            get {
                return ResourceManager.GetString("ThisTagIsEnabled", resourceCulture);
            }
        }

        internal static string ThisTagIsInheritedFromTheAssociatedTrainingCourse {
            get {
                return ResourceManager.GetString("ThisTagIsInheritedFromTheAssociatedTrainingCourse", resourceCulture);
            }
        }

        internal static string ThisTagIsNotEnabled {
            get {
                return ResourceManager.GetString("ThisTagIsNotEnabled", resourceCulture);
            }
        }

        internal static string ThisTextCannotBeChanged {
            get {
                return ResourceManager.GetString("ThisTextCannotBeChanged", resourceCulture);
            }
        }

        internal static string ThisThirdPartySourceIsHiddenFromAllLearners {
            get {
                return ResourceManager.GetString("ThisThirdPartySourceIsHiddenFromAllLearners", resourceCulture);
            }
        }

        internal static string ThisTrainingApprovalRequestHasBeenDeleted {
            get {
                return ResourceManager.GetString("ThisTrainingApprovalRequestHasBeenDeleted", resourceCulture);
            }
        }

        internal static string ThisTrainingCourseIsHiddenFromAllLearners {
            get {
                return ResourceManager.GetString("ThisTrainingCourseIsHiddenFromAllLearners", resourceCulture);
            }
        }

        internal static string ThisTrainingCourseRequiresManagerApproval {
            get {
                return ResourceManager.GetString("ThisTrainingCourseRequiresManagerApproval", resourceCulture);
            }
        }

        internal static string ThisTrainingEventHasNotOccurredYetUpdatingAttendan {
            get {
                return ResourceManager.GetString("ThisTrainingEventHasNotOccurredYetUpdatingAttendan", resourceCulture);
            }
        }

        internal static string ThisTrainingEventIsHiddenFromAll {
            get {
                return ResourceManager.GetString("ThisTrainingEventIsHiddenFromAll", resourceCulture);
            }
        }

        internal static string ThisTrainingEventRequiresManagerApproval {
            get {
                return ResourceManager.GetString("ThisTrainingEventRequiresManagerApproval", resourceCulture);
            }
        }

        internal static string ThisTrainingHasAlreadyBeenStarted {
            get {
                return ResourceManager.GetString("ThisTrainingHasAlreadyBeenStarted", resourceCulture);
            }
        }

        internal static string ThisTrainingHasBeenApproved {
            get {
                return ResourceManager.GetString("ThisTrainingHasBeenApproved", resourceCulture);
            }
        }

        internal static string ThisTrainingHasBeenDenied {
            get {
                return ResourceManager.GetString("ThisTrainingHasBeenDenied", resourceCulture);
            }
        }

        internal static string ThisTrainingRequestIsWaitingForYourApproval {
            get {
                return ResourceManager.GetString("ThisTrainingRequestIsWaitingForYourApproval", resourceCulture);
            }
        }

        internal static string ThisUserDoesntHaveAnyAchievementsYet {
            get {
                return ResourceManager.GetString("ThisUserDoesntHaveAnyAchievementsYet", resourceCulture);
            }
        }

        internal static string ThisUserHasntAchievedAny {
            get {
                return ResourceManager.GetString("ThisUserHasntAchievedAny", resourceCulture);
            }
        }

        internal static string ThisVersionOfTheContentIsNoLongerAvailable {
            get {
                return ResourceManager.GetString("ThisVersionOfTheContentIsNoLongerAvailable", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptyAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptyAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptySinceThereAreNoUpcomingEventsForYourLocationAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptySinceThereAreNoUpcomingEventsForYourLocationAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptySinceYouDontHaveAccessToAnyCoursesCreatedInThePastThirtyDaysAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptySinceYouDontHaveAccessToAnyCoursesCreatedInThePastThirtyDaysAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptySinceYouDontHaveAccessToAnyCurrentlyFeaturedItemsAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptySinceYouDontHaveAccessToAnyCurrentlyFeaturedItemsAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptySinceYouDontHaveAccessToAnyItemsRatedInThePastThirtyDaysAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptySinceYouDontHaveAccessToAnyItemsRatedInThePastThirtyDaysAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptySinceYouDontHaveAccessToAnyItemsViewedInThePastThirtyDaysAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptySinceYouDontHaveAccessToAnyItemsViewedInThePastThirtyDaysAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptySinceYouDontHaveAccessToAnyOnDemandResourcesCreatedInThePastThirtyDaysAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptySinceYouDontHaveAccessToAnyOnDemandResourcesCreatedInThePastThirtyDaysAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetIsEmptySinceYouDontHaveAccessToAnyVideosCreatedInThePastThirtyDaysAdmin {
            get {
                return ResourceManager.GetString("ThisWidgetIsEmptySinceYouDontHaveAccessToAnyVideosCreatedInThePastThirtyDaysAdmin", resourceCulture);
            }
        }

        internal static string ThisWidgetListsCoursesCreatedInThePastThirtyDays {
            get {
                return ResourceManager.GetString("ThisWidgetListsCoursesCreatedInThePastThirtyDays", resourceCulture);
            }
        }

        internal static string ThisWidgetListsNewLearningOpportunitiesIncludingRecentlyAddedOrUpdatedCoursesVideosEventsAndPlans {
            get {
                return ResourceManager.GetString("ThisWidgetListsNewLearningOpportunitiesIncludingRecentlyAddedOrUpdatedCoursesVideosEventsAndPlans", resourceCulture);
            }
        }

        internal static string ThisWidgetListsOnDemandResourcesCreatedInThePastThirtyDays {
            get {
                return ResourceManager.GetString("ThisWidgetListsOnDemandResourcesCreatedInThePastThirtyDays", resourceCulture);
            }
        }

        internal static string ThisWidgetListsTheHighestRatedOnDemandCoursesOfAllTime {
            get {
                return ResourceManager.GetString("ThisWidgetListsTheHighestRatedOnDemandCoursesOfAllTime", resourceCulture);
            }
        }

        internal static string ThisWidgetListsTheHighestRatedVideosOfAllTime {
            get {
                return ResourceManager.GetString("ThisWidgetListsTheHighestRatedVideosOfAllTime", resourceCulture);
            }
        }

        internal static string ThisWidgetListsTheLearningActivityOfOtherUsers {
            get {
                return ResourceManager.GetString("ThisWidgetListsTheLearningActivityOfOtherUsers", resourceCulture);
            }
        }

        internal static string ThisWidgetListsTheMostViewedOnDemandResourcesOfThePastThirtyDays {
            get {
                return ResourceManager.GetString("ThisWidgetListsTheMostViewedOnDemandResourcesOfThePastThirtyDays", resourceCulture);
            }
        }

        internal static string ThisWidgetListsTheMostViewedResourcesOfThePastThirtyDays {
            get {
                return ResourceManager.GetString("ThisWidgetListsTheMostViewedResourcesOfThePastThirtyDays", resourceCulture);
            }
        }

        internal static string ThisWidgetListsTheMostViewedVideosOfThePastThirtyDays {
            get {
                return ResourceManager.GetString("ThisWidgetListsTheMostViewedVideosOfThePastThirtyDays", resourceCulture);
            }
        }

        internal static string ThisWidgetListsVideosCreatedInThePastThirtyDays {
            get {
                return ResourceManager.GetString("ThisWidgetListsVideosCreatedInThePastThirtyDays", resourceCulture);
            }
        }

        internal static string ThisWillForceAllLearnersToReviewTheirAudienceMembership {
            get {
                return ResourceManager.GetString("ThisWillForceAllLearnersToReviewTheirAudienceMembership", resourceCulture);
            }
        }

        internal static string ThreeOrFewerStars {
            get {
                return ResourceManager.GetString("ThreeOrFewerStars", resourceCulture);
            }
        }

        internal static string thTH_Name {
            get {
                return ResourceManager.GetString("thTH_Name", resourceCulture);
            }
        }

        internal static string Thu {
            get {
                return ResourceManager.GetString("Thu", resourceCulture);
            }
        }

        internal static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }

        internal static string th_Name {
            get {
                return ResourceManager.GetString("th_Name", resourceCulture);
            }
        }

        internal static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }

        internal static string TimeAndDurationOfTheTrainingEvent {
            get {
                return ResourceManager.GetString("TimeAndDurationOfTheTrainingEvent", resourceCulture);
            }
        }

        internal static string TimeHeader {
            get {
                return ResourceManager.GetString("TimeHeader", resourceCulture);
            }
        }

        internal static string TimeIn {
            get {
                return ResourceManager.GetString("TimeIn", resourceCulture);
            }
        }

        internal static string Timeline {
            get {
                return ResourceManager.GetString("Timeline", resourceCulture);
            }
        }

        internal static string TimeOut {
            get {
                return ResourceManager.GetString("TimeOut", resourceCulture);
            }
        }

        internal static string TimeOverlapForContact {
            get {
                return ResourceManager.GetString("TimeOverlapForContact", resourceCulture);
            }
        }

        internal static string TimeOverlapForRoom {
            get {
                return ResourceManager.GetString("TimeOverlapForRoom", resourceCulture);
            }
        }

        internal static string TimeSpentInTraining {
            get {
                return ResourceManager.GetString("TimeSpentInTraining", resourceCulture);
            }
        }

        internal static string TimeZone {
            get {
                return ResourceManager.GetString("TimeZone", resourceCulture);
            }
        }

        internal static string TimeZoneIsRequired {
            get {
                return ResourceManager.GetString("TimeZoneIsRequired", resourceCulture);
            }
        }

        internal static string Tip {
            get {
                return ResourceManager.GetString("Tip", resourceCulture);
            }
        }

        internal static string Tips {
            get {
                return ResourceManager.GetString("Tips", resourceCulture);
            }
        }

        internal static string TipsForSearchingLikeAPro {
            get {
                return ResourceManager.GetString("TipsForSearchingLikeAPro", resourceCulture);
            }
        }

        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }

        internal static string Title1 {
            get {
                return ResourceManager.GetString("Title1", resourceCulture);
            }
        }

        internal static string TitleAlignment {
            get {
                return ResourceManager.GetString("TitleAlignment", resourceCulture);
            }
        }

        internal static string TitleColor {
            get {
                return ResourceManager.GetString("TitleColor", resourceCulture);
            }
        }

        internal static string TitleOffset {
            get {
                return ResourceManager.GetString("TitleOffset", resourceCulture);
            }
        }

        internal static string TitleOfTheTrainingEvent {
            get {
                return ResourceManager.GetString("TitleOfTheTrainingEvent", resourceCulture);
            }
        }

        internal static string TitleSize {
            get {
                return ResourceManager.GetString("TitleSize", resourceCulture);
            }
        }

        internal static string TitleWeight {
            get {
                return ResourceManager.GetString("TitleWeight", resourceCulture);
            }
        }

        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }

        internal static string ToColon {
            get {
                return ResourceManager.GetString("ToColon", resourceCulture);
            }
        }

        internal static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }

        internal static string ToDo {
            get {
                return ResourceManager.GetString("ToDo", resourceCulture);
            }
        }

        internal static string ToggleNavigation {
            get {
                return ResourceManager.GetString("ToggleNavigation", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchTo {
            get {
                return ResourceManager.GetString("ToLimitYourSearchTo", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToAudiences {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToAudiences", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToCourses {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToCourses", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToCredits {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToCredits", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToDocuments {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToDocuments", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToEmployees {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToEmployees", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToEvents {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToEvents", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToFiles {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToFiles", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToLinks {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToLinks", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToPlans {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToPlans", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToSponsors {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToSponsors", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToTags {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToTags", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToUsers {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToUsers", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToVideoCourses {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToVideoCourses", resourceCulture);
            }
        }

        internal static string ToLimitYourSearchToVideos {
            get {
                return ResourceManager.GetString("ToLimitYourSearchToVideos", resourceCulture);
            }
        }

        internal static string Toolbar {
            get {
                return ResourceManager.GetString("Toolbar", resourceCulture);
            }
        }

        internal static string TopicSelectedStrongnoneSpecifiedstrong {
            get {
                return ResourceManager.GetString("TopicSelectedStrongnoneSpecifiedstrong", resourceCulture);
            }
        }

        internal static string TopicSelectedStrongstrong {
            get {
                return ResourceManager.GetString("TopicSelectedStrongstrong", resourceCulture);
            }
        }

        internal static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }
    }
}
