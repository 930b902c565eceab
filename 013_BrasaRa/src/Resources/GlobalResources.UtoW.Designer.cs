namespace Resources {
    using System;
    
    
    internal partial class GlobalResources {
        
        internal static string USScheduler {
            get {
                return ResourceManager.GetString("USScheduler", resourceCulture);
            }
        }
        
        internal static string USThirdPartyCreditEditor {
            get {
                return ResourceManager.GetString("USThirdPartyCreditEditor", resourceCulture);
            }
        }
        
        internal static string UtilizesMicrosoftIndexServerToProvideFreeTextPhrase {
            get {
                return ResourceManager.GetString("UtilizesMicrosoftIndexServerToProvideFreeTextPhrase", resourceCulture);
            }
        }
        
        internal static string uzCyrlUZ_Name {
            get {
                return ResourceManager.GetString("uzCyrlUZ_Name", resourceCulture);
            }
        }
        
        internal static string uzLatnUZ_Name {
            get {
                return ResourceManager.GetString("uzLatnUZ_Name", resourceCulture);
            }
        }
        
        internal static string uz_Name {
            get {
                return ResourceManager.GetString("uz_Name", resourceCulture);
            }
        }
        
        internal static string ValidateFile {
            get {
                return ResourceManager.GetString("ValidateFile", resourceCulture);
            }
        }
        
        internal static string ValidationDetail {
            get {
                return ResourceManager.GetString("ValidationDetail", resourceCulture);
            }
        }
        
        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        internal static string ValuesMustBeEqual {
            get {
                return ResourceManager.GetString("ValuesMustBeEqual", resourceCulture);
            }
        }
        
        internal static string VariableDate {
            get {
                return ResourceManager.GetString("VariableDate", resourceCulture);
            }
        }
        
        internal static string VariablesNamesAreCaseSensitive {
            get {
                return ResourceManager.GetString("VariablesNamesAreCaseSensitive", resourceCulture);
            }
        }
        
        internal static string VcColon {
            get {
                return ResourceManager.GetString("VcColon", resourceCulture);
            }
        }
        
        internal static string VcExcelPivotTables {
            get {
                return ResourceManager.GetString("VcExcelPivotTables", resourceCulture);
            }
        }
        
        internal static string VColon {
            get {
                return ResourceManager.GetString("VColon", resourceCulture);
            }
        }
        
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        internal static string VExcelPrinting {
            get {
                return ResourceManager.GetString("VExcelPrinting", resourceCulture);
            }
        }
        
        internal static string Video {
            get {
                return ResourceManager.GetString("Video", resourceCulture);
            }
        }
        
        internal static string VideoCourses {
            get {
                return ResourceManager.GetString("VideoCourses", resourceCulture);
            }
        }
        
        internal static string Videos {
            get {
                return ResourceManager.GetString("Videos", resourceCulture);
            }
        }
        
        internal static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        internal static string View1 {
            get {
                return ResourceManager.GetString("View1", resourceCulture);
            }
        }
        
        internal static string View2 {
            get {
                return ResourceManager.GetString("View2", resourceCulture);
            }
        }
        
        internal static string View7Days {
            get {
                return ResourceManager.GetString("View7Days", resourceCulture);
            }
        }
        
        internal static string ViewAlertsICreatedOrHaveAlreadyAcknowledged {
            get {
                return ResourceManager.GetString("ViewAlertsICreatedOrHaveAlreadyAcknowledged", resourceCulture);
            }
        }
        
        internal static string ViewAllLearningPlansAvailable {
            get {
                return ResourceManager.GetString("ViewAllLearningPlansAvailable", resourceCulture);
            }
        }
        
        internal static string ViewAllOfTheCoursesAvailable {
            get {
                return ResourceManager.GetString("ViewAllOfTheCoursesAvailable", resourceCulture);
            }
        }
        
        internal static string ViewAllSavedSearches {
            get {
                return ResourceManager.GetString("ViewAllSavedSearches", resourceCulture);
            }
        }
        
        internal static string ViewAllTrainingCourses {
            get {
                return ResourceManager.GetString("ViewAllTrainingCourses", resourceCulture);
            }
        }
        
        internal static string ViewAlternateDates {
            get {
                return ResourceManager.GetString("ViewAlternateDates", resourceCulture);
            }
        }
        
        internal static string ViewAndEditAudienceTargetTypes {
            get {
                return ResourceManager.GetString("ViewAndEditAudienceTargetTypes", resourceCulture);
            }
        }
        
        internal static string ViewAndEditCalendarEventContactTypes {
            get {
                return ResourceManager.GetString("ViewAndEditCalendarEventContactTypes", resourceCulture);
            }
        }
        
        internal static string ViewAndEditCLESettings {
            get {
                return ResourceManager.GetString("ViewAndEditCLESettings", resourceCulture);
            }
        }
        
        internal static string ViewAndEditDepartmentMembersAndSettings {
            get {
                return ResourceManager.GetString("ViewAndEditDepartmentMembersAndSettings", resourceCulture);
            }
        }
        
        internal static string ViewAndEditMyRatings {
            get {
                return ResourceManager.GetString("ViewAndEditMyRatings", resourceCulture);
            }
        }
        
        internal static string ViewAndEditOfficeLocations {
            get {
                return ResourceManager.GetString("ViewAndEditOfficeLocations", resourceCulture);
            }
        }
        
        internal static string ViewAndEditRegulatoryAgenciesAndCreditTypes {
            get {
                return ResourceManager.GetString("ViewAndEditRegulatoryAgenciesAndCreditTypes", resourceCulture);
            }
        }
        
        internal static string ViewAndEditSharepointSettings {
            get {
                return ResourceManager.GetString("ViewAndEditSharepointSettings", resourceCulture);
            }
        }
        
        internal static string ViewAndEditSkillSiteSettings {
            get {
                return ResourceManager.GetString("ViewAndEditSkillSiteSettings", resourceCulture);
            }
        }
        
        internal static string ViewAndEditUserImportSettings {
            get {
                return ResourceManager.GetString("ViewAndEditUserImportSettings", resourceCulture);
            }
        }
        
        internal static string ViewAttachment {
            get {
                return ResourceManager.GetString("ViewAttachment", resourceCulture);
            }
        }
        
        internal static string ViewAudience {
            get {
                return ResourceManager.GetString("ViewAudience", resourceCulture);
            }
        }
        
        internal static string ViewCalendar {
            get {
                return ResourceManager.GetString("ViewCalendar", resourceCulture);
            }
        }
        
        internal static string ViewCalendarEventFor {
            get {
                return ResourceManager.GetString("ViewCalendarEventFor", resourceCulture);
            }
        }
        
        internal static string ViewCertificateOfCompletion {
            get {
                return ResourceManager.GetString("ViewCertificateOfCompletion", resourceCulture);
            }
        }
        
        internal static string ViewClass {
            get {
                return ResourceManager.GetString("ViewClass", resourceCulture);
            }
        }
        
        internal static string ViewClassRosters {
            get {
                return ResourceManager.GetString("ViewClassRosters", resourceCulture);
            }
        }
        
        internal static string ViewCount {
            get {
                return ResourceManager.GetString("ViewCount", resourceCulture);
            }
        }
        
        internal static string ViewCourse {
            get {
                return ResourceManager.GetString("ViewCourse", resourceCulture);
            }
        }
        
        internal static string ViewCourseProfileFor {
            get {
                return ResourceManager.GetString("ViewCourseProfileFor", resourceCulture);
            }
        }
        
        internal static string ViewCourses {
            get {
                return ResourceManager.GetString("ViewCourses", resourceCulture);
            }
        }
        
        internal static string ViewCoursesAndEventsWhichAwardCredit {
            get {
                return ResourceManager.GetString("ViewCoursesAndEventsWhichAwardCredit", resourceCulture);
            }
        }
        
        internal static string ViewCoursesAndSaveItems {
            get {
                return ResourceManager.GetString("ViewCoursesAndSaveItems", resourceCulture);
            }
        }
        
        internal static string ViewCriteria {
            get {
                return ResourceManager.GetString("ViewCriteria", resourceCulture);
            }
        }
        
        internal static string ViewDetails {
            get {
                return ResourceManager.GetString("ViewDetails", resourceCulture);
            }
        }
        
        internal static string ViewDetailsFor {
            get {
                return ResourceManager.GetString("ViewDetailsFor", resourceCulture);
            }
        }
        
        internal static string ViewDownload {
            get {
                return ResourceManager.GetString("ViewDownload", resourceCulture);
            }
        }
        
        internal static string Viewed {
            get {
                return ResourceManager.GetString("Viewed", resourceCulture);
            }
        }
        
        internal static string ViewEmployeeReportFor {
            get {
                return ResourceManager.GetString("ViewEmployeeReportFor", resourceCulture);
            }
        }
        
        internal static string ViewErrorData {
            get {
                return ResourceManager.GetString("ViewErrorData", resourceCulture);
            }
        }
        
        internal static string ViewEvent {
            get {
                return ResourceManager.GetString("ViewEvent", resourceCulture);
            }
        }
        
        internal static string ViewEvent1 {
            get {
                return ResourceManager.GetString("ViewEvent1", resourceCulture);
            }
        }
        
        internal static string ViewExistingServers {
            get {
                return ResourceManager.GetString("ViewExistingServers", resourceCulture);
            }
        }
        
        internal static string ViewExternalContent {
            get {
                return ResourceManager.GetString("ViewExternalContent", resourceCulture);
            }
        }
        
        internal static string ViewLearningPlan {
            get {
                return ResourceManager.GetString("ViewLearningPlan", resourceCulture);
            }
        }
        
        internal static string ViewLearningPlan1 {
            get {
                return ResourceManager.GetString("ViewLearningPlan1", resourceCulture);
            }
        }
        
        internal static string ViewLearningPlanDetails {
            get {
                return ResourceManager.GetString("ViewLearningPlanDetails", resourceCulture);
            }
        }
        
        internal static string ViewLearningPlans {
            get {
                return ResourceManager.GetString("ViewLearningPlans", resourceCulture);
            }
        }
        
        internal static string ViewLookup {
            get {
                return ResourceManager.GetString("ViewLookup", resourceCulture);
            }
        }
        
        internal static string ViewMasterCalendarEvent {
            get {
                return ResourceManager.GetString("ViewMasterCalendarEvent", resourceCulture);
            }
        }
        
        internal static string ViewMasterEvent {
            get {
                return ResourceManager.GetString("ViewMasterEvent", resourceCulture);
            }
        }
        
        internal static string ViewMyLearning {
            get {
                return ResourceManager.GetString("ViewMyLearning", resourceCulture);
            }
        }
        
        internal static string ViewMySavedSearches {
            get {
                return ResourceManager.GetString("ViewMySavedSearches", resourceCulture);
            }
        }
        
        internal static string ViewOrCancelRegistration {
            get {
                return ResourceManager.GetString("ViewOrCancelRegistration", resourceCulture);
            }
        }
        
        internal static string ViewOrCancelSubscriptions {
            get {
                return ResourceManager.GetString("ViewOrCancelSubscriptions", resourceCulture);
            }
        }
        
        internal static string ViewOrUpdateRoster {
            get {
                return ResourceManager.GetString("ViewOrUpdateRoster", resourceCulture);
            }
        }
        
        internal static string ViewPublicLearningPlans {
            get {
                return ResourceManager.GetString("ViewPublicLearningPlans", resourceCulture);
            }
        }
        
        internal static string ViewRealtimeSummaryOfRecentWorkOrders {
            get {
                return ResourceManager.GetString("ViewRealtimeSummaryOfRecentWorkOrders", resourceCulture);
            }
        }
        
        internal static string ViewRecentActivityForLearner {
            get {
                return ResourceManager.GetString("ViewRecentActivityForLearner", resourceCulture);
            }
        }
        
        internal static string ViewRecentActivityForLearningPlan {
            get {
                return ResourceManager.GetString("ViewRecentActivityForLearningPlan", resourceCulture);
            }
        }
        
        internal static string ViewRecentActivityForTrainingCourse {
            get {
                return ResourceManager.GetString("ViewRecentActivityForTrainingCourse", resourceCulture);
            }
        }
        
        internal static string ViewRecentActivityForTrainingEvent {
            get {
                return ResourceManager.GetString("ViewRecentActivityForTrainingEvent", resourceCulture);
            }
        }
        
        internal static string ViewRecentActivityForTrainingResource {
            get {
                return ResourceManager.GetString("ViewRecentActivityForTrainingResource", resourceCulture);
            }
        }
        
        internal static string ViewRecentLearningActivity {
            get {
                return ResourceManager.GetString("ViewRecentLearningActivity", resourceCulture);
            }
        }
        
        internal static string ViewRecentLearningActivityFeed {
            get {
                return ResourceManager.GetString("ViewRecentLearningActivityFeed", resourceCulture);
            }
        }
        
        internal static string ViewRecentLearningOpportunities {
            get {
                return ResourceManager.GetString("ViewRecentLearningOpportunities", resourceCulture);
            }
        }
        
        internal static string ViewRecentLearningOpportunitiesFeed {
            get {
                return ResourceManager.GetString("ViewRecentLearningOpportunitiesFeed", resourceCulture);
            }
        }
        
        internal static string ViewRemoteExtensionCalendarEvent {
            get {
                return ResourceManager.GetString("ViewRemoteExtensionCalendarEvent", resourceCulture);
            }
        }
        
        internal static string ViewReportCardsScheduledClassesAndSummaryInformation {
            get {
                return ResourceManager.GetString("ViewReportCardsScheduledClassesAndSummaryInformation", resourceCulture);
            }
        }
        
        internal static string ViewReports {
            get {
                return ResourceManager.GetString("ViewReports", resourceCulture);
            }
        }
        
        internal static string Views {
            get {
                return ResourceManager.GetString("Views", resourceCulture);
            }
        }
        
        internal static string ViewSchedule {
            get {
                return ResourceManager.GetString("ViewSchedule", resourceCulture);
            }
        }
        
        internal static string ViewScheduledTrainingEvents {
            get {
                return ResourceManager.GetString("ViewScheduledTrainingEvents", resourceCulture);
            }
        }
        
        internal static string ViewScheduleFor {
            get {
                return ResourceManager.GetString("ViewScheduleFor", resourceCulture);
            }
        }
        
        internal static string ViewScormDebuggingInformation {
            get {
                return ResourceManager.GetString("ViewScormDebuggingInformation", resourceCulture);
            }
        }
        
        internal static string ViewTag {
            get {
                return ResourceManager.GetString("ViewTag", resourceCulture);
            }
        }
        
        internal static string ViewTagList {
            get {
                return ResourceManager.GetString("ViewTagList", resourceCulture);
            }
        }
        
        internal static string ViewTheMasterEventForThisRemoteExtension {
            get {
                return ResourceManager.GetString("ViewTheMasterEventForThisRemoteExtension", resourceCulture);
            }
        }
        
        internal static string ViewTheResourcesForThisCourse {
            get {
                return ResourceManager.GetString("ViewTheResourcesForThisCourse", resourceCulture);
            }
        }
        
        internal static string ViewTheScheduleOfUpcomingClasses {
            get {
                return ResourceManager.GetString("ViewTheScheduleOfUpcomingClasses", resourceCulture);
            }
        }
        
        internal static string ViewTheTrainingCourseDetailsForThisTrainingEvent {
            get {
                return ResourceManager.GetString("ViewTheTrainingCourseDetailsForThisTrainingEvent", resourceCulture);
            }
        }
        
        internal static string ViewThirdPartyTraining {
            get {
                return ResourceManager.GetString("ViewThirdPartyTraining", resourceCulture);
            }
        }
        
        internal static string ViewThisCourseInInstructorSite {
            get {
                return ResourceManager.GetString("ViewThisCourseInInstructorSite", resourceCulture);
            }
        }
        
        internal static string ViewThisCourseInLearningSite {
            get {
                return ResourceManager.GetString("ViewThisCourseInLearningSite", resourceCulture);
            }
        }
        
        internal static string ViewThisItem {
            get {
                return ResourceManager.GetString("ViewThisItem", resourceCulture);
            }
        }
        
        internal static string ViewThisResource {
            get {
                return ResourceManager.GetString("ViewThisResource", resourceCulture);
            }
        }
        
        internal static string ViewTicketTrendReports {
            get {
                return ResourceManager.GetString("ViewTicketTrendReports", resourceCulture);
            }
        }
        
        internal static string ViewTrainingCourse {
            get {
                return ResourceManager.GetString("ViewTrainingCourse", resourceCulture);
            }
        }
        
        internal static string ViewTrainingCourseDetails {
            get {
                return ResourceManager.GetString("ViewTrainingCourseDetails", resourceCulture);
            }
        }
        
        internal static string ViewTrainingCourses {
            get {
                return ResourceManager.GetString("ViewTrainingCourses", resourceCulture);
            }
        }
        
        internal static string ViewTrainingCourseScheduler {
            get {
                return ResourceManager.GetString("ViewTrainingCourseScheduler", resourceCulture);
            }
        }
        
        internal static string ViewTrainingCourseSchedulingTool {
            get {
                return ResourceManager.GetString("ViewTrainingCourseSchedulingTool", resourceCulture);
            }
        }
        
        internal static string ViewTrainingCoursesFeed {
            get {
                return ResourceManager.GetString("ViewTrainingCoursesFeed", resourceCulture);
            }
        }
        
        internal static string ViewTrainingEvent {
            get {
                return ResourceManager.GetString("ViewTrainingEvent", resourceCulture);
            }
        }
        
        internal static string ViewTrainingEventDetails {
            get {
                return ResourceManager.GetString("ViewTrainingEventDetails", resourceCulture);
            }
        }
        
        internal static string ViewTrainingEventsFeed {
            get {
                return ResourceManager.GetString("ViewTrainingEventsFeed", resourceCulture);
            }
        }
        
        internal static string ViewTrainingMaterials {
            get {
                return ResourceManager.GetString("ViewTrainingMaterials", resourceCulture);
            }
        }
        
        internal static string ViewTrainingResource {
            get {
                return ResourceManager.GetString("ViewTrainingResource", resourceCulture);
            }
        }
        
        internal static string ViewUserDetails {
            get {
                return ResourceManager.GetString("ViewUserDetails", resourceCulture);
            }
        }
        
        internal static string ViolatedMinLengthRequirementOfCharacters {
            get {
                return ResourceManager.GetString("ViolatedMinLengthRequirementOfCharacters", resourceCulture);
            }
        }
        
        internal static string VirtualSeatAssigned {
            get {
                return ResourceManager.GetString("VirtualSeatAssigned", resourceCulture);
            }
        }
        
        internal static string Visibility {
            get {
                return ResourceManager.GetString("Visibility", resourceCulture);
            }
        }
        
        internal static string Visible {
            get {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }
        
        internal static string VisibleIn {
            get {
                return ResourceManager.GetString("VisibleIn", resourceCulture);
            }
        }
        
        internal static string VisibleIn1 {
            get {
                return ResourceManager.GetString("VisibleIn1", resourceCulture);
            }
        }
        
        internal static string VisibleInLearningSite {
            get {
                return ResourceManager.GetString("VisibleInLearningSite", resourceCulture);
            }
        }
        
        internal static string VisibleOnlyInInstructorSiteReports {
            get {
                return ResourceManager.GetString("VisibleOnlyInInstructorSiteReports", resourceCulture);
            }
        }
        
        internal static string VisibletoLearner {
            get {
                return ResourceManager.GetString("VisibletoLearner", resourceCulture);
            }
        }
        
        internal static string VisibleToLearners {
            get {
                return ResourceManager.GetString("VisibleToLearners", resourceCulture);
            }
        }
        
        internal static string viVN_Name {
            get {
                return ResourceManager.GetString("viVN_Name", resourceCulture);
            }
        }
        
        internal static string vi_Name {
            get {
                return ResourceManager.GetString("vi_Name", resourceCulture);
            }
        }
        
        internal static string WaitingForApproval {
            get {
                return ResourceManager.GetString("WaitingForApproval", resourceCulture);
            }
        }
        
        internal static string WarnIfPrerequisitesNotMet {
            get {
                return ResourceManager.GetString("WarnIfPrerequisitesNotMet", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        internal static string Warning1 {
            get {
                return ResourceManager.GetString("Warning1", resourceCulture);
            }
        }
        
        internal static string Warning2 {
            get {
                return ResourceManager.GetString("Warning2", resourceCulture);
            }
        }
        
        internal static string Warning3 {
            get {
                return ResourceManager.GetString("Warning3", resourceCulture);
            }
        }
        
        internal static string WARNINGBrowserVersion {
            get {
                return ResourceManager.GetString("WARNINGBrowserVersion", resourceCulture);
            }
        }
        
        internal static string WarningConflictChecking {
            get {
                return ResourceManager.GetString("WarningConflictChecking", resourceCulture);
            }
        }
        
        internal static string WARNINGDeletingThisCreditWillRemoveItFromTheFollowingLearningSiteElements {
            get {
                return ResourceManager.GetString("WARNINGDeletingThisCreditWillRemoveItFromTheFollowingLearningSiteElements", resourceCulture);
            }
        }
        
        internal static string WARNINGDisplaySettings {
            get {
                return ResourceManager.GetString("WARNINGDisplaySettings", resourceCulture);
            }
        }
        
        internal static string WARNINGIndexingServiceError {
            get {
                return ResourceManager.GetString("WARNINGIndexingServiceError", resourceCulture);
            }
        }
        
        internal static string WARNINGIndexingServiceNotRunning {
            get {
                return ResourceManager.GetString("WARNINGIndexingServiceNotRunning", resourceCulture);
            }
        }
        
        internal static string WARNINGInsufficientFilePermissions {
            get {
                return ResourceManager.GetString("WARNINGInsufficientFilePermissions", resourceCulture);
            }
        }
        
        internal static string WarnUsersAboutIncompatibleDisplaySettings {
            get {
                return ResourceManager.GetString("WarnUsersAboutIncompatibleDisplaySettings", resourceCulture);
            }
        }
        
        internal static string WarnUsersWithIncompatibleBrowserVersions {
            get {
                return ResourceManager.GetString("WarnUsersWithIncompatibleBrowserVersions", resourceCulture);
            }
        }
        
        internal static string WasTheOnlyAudienceFor {
            get {
                return ResourceManager.GetString("WasTheOnlyAudienceFor", resourceCulture);
            }
        }
        
        internal static string WeAreStillWaitingForManagerApproval {
            get {
                return ResourceManager.GetString("WeAreStillWaitingForManagerApproval", resourceCulture);
            }
        }
        
        internal static string Wed {
            get {
                return ResourceManager.GetString("Wed", resourceCulture);
            }
        }
        
        internal static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        internal static string WeekDay {
            get {
                return ResourceManager.GetString("WeekDay", resourceCulture);
            }
        }
        
        internal static string WeekendDay {
            get {
                return ResourceManager.GetString("WeekendDay", resourceCulture);
            }
        }
        
        internal static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", resourceCulture);
            }
        }
        
        internal static string WelcomePage {
            get {
                return ResourceManager.GetString("WelcomePage", resourceCulture);
            }
        }
        
        internal static string WelcomeTo {
            get {
                return ResourceManager.GetString("WelcomeTo", resourceCulture);
            }
        }
        
        internal static string WelcomeToLearningSite {
            get {
                return ResourceManager.GetString("WelcomeToLearningSite", resourceCulture);
            }
        }
        
        internal static string WhatDoYouWantToNameThisLearningPlan {
            get {
                return ResourceManager.GetString("WhatDoYouWantToNameThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string WhatIsASubscription {
            get {
                return ResourceManager.GetString("WhatIsASubscription", resourceCulture);
            }
        }
        
        internal static string WhatIsMyLearning {
            get {
                return ResourceManager.GetString("WhatIsMyLearning", resourceCulture);
            }
        }
        
        internal static string WhenACourseIsAssociatedWithOneOrMoreOnlyMa {
            get {
                return ResourceManager.GetString("WhenACourseIsAssociatedWithOneOrMoreOnlyMa", resourceCulture);
            }
        }
        
        internal static string WhenACourseIsAssociatedWithOneOrMoreOnlyMembersO {
            get {
                return ResourceManager.GetString("WhenACourseIsAssociatedWithOneOrMoreOnlyMembersO", resourceCulture);
            }
        }
        
        internal static string WhenALearningPlanIsChangedUseTheFollowingMessageTempl {
            get {
                return ResourceManager.GetString("WhenALearningPlanIsChangedUseTheFollowingMessageTempl", resourceCulture);
            }
        }
        
        internal static string WhenALearningPlanIsCompleted {
            get {
                return ResourceManager.GetString("WhenALearningPlanIsCompleted", resourceCulture);
            }
        }
        
        internal static string WhenAnActionOnAWorkOrderIsNotCompleted {
            get {
                return ResourceManager.GetString("WhenAnActionOnAWorkOrderIsNotCompleted", resourceCulture);
            }
        }
        
        internal static string WhenAnCourseIsAssociatedWithOneOrMoreTheCourseWi {
            get {
                return ResourceManager.GetString("WhenAnCourseIsAssociatedWithOneOrMoreTheCourseWi", resourceCulture);
            }
        }
        
        internal static string WhenAnEventFillsUpOrUsersGoOnStandby {
            get {
                return ResourceManager.GetString("WhenAnEventFillsUpOrUsersGoOnStandby", resourceCulture);
            }
        }
        
        internal static string WhenAnEventIsAssociatedWithOneOrMoreOnlySchedul {
            get {
                return ResourceManager.GetString("WhenAnEventIsAssociatedWithOneOrMoreOnlySchedul", resourceCulture);
            }
        }
        
        internal static string WhenAnEventIsAssociatedWithOneOrMoreTheEventWill {
            get {
                return ResourceManager.GetString("WhenAnEventIsAssociatedWithOneOrMoreTheEventWill", resourceCulture);
            }
        }
        
        internal static string WhenANewEventIsScheduledForThisLearningPlan {
            get {
                return ResourceManager.GetString("WhenANewEventIsScheduledForThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string WhenANewEventIsScheduledNotifyUsersWhoHaveRequestedIt {
            get {
                return ResourceManager.GetString("WhenANewEventIsScheduledNotifyUsersWhoHaveRequestedIt", resourceCulture);
            }
        }
        
        internal static string WhenAnInstructorAddsARegistrantToATrainingEventSendA {
            get {
                return ResourceManager.GetString("WhenAnInstructorAddsARegistrantToATrainingEventSendA", resourceCulture);
            }
        }
        
        internal static string WhenAnLearningPlanIsAssociatedWithOneOrMoreTheCo {
            get {
                return ResourceManager.GetString("WhenAnLearningPlanIsAssociatedWithOneOrMoreTheCo", resourceCulture);
            }
        }
        
        internal static string WhenAPersonAddsATrainingEventToHisherPersonalCalendar {
            get {
                return ResourceManager.GetString("WhenAPersonAddsATrainingEventToHisherPersonalCalendar", resourceCulture);
            }
        }
        
        internal static string WhenAPersonCancelsTheirRegistrationForATrainingEvent {
            get {
                return ResourceManager.GetString("WhenAPersonCancelsTheirRegistrationForATrainingEvent", resourceCulture);
            }
        }
        
        internal static string WhenAPersonIsAssignedToALearningPlanUseTheFollowing {
            get {
                return ResourceManager.GetString("WhenAPersonIsAssignedToALearningPlanUseTheFollowing", resourceCulture);
            }
        }
        
        internal static string WhenAPersonRegistersForATrainingEventUseTheFollowing {
            get {
                return ResourceManager.GetString("WhenAPersonRegistersForATrainingEventUseTheFollowing", resourceCulture);
            }
        }
        
        internal static string WhenARegulatoryAgencyIsAssociatedWithOneOrMoreOn {
            get {
                return ResourceManager.GetString("WhenARegulatoryAgencyIsAssociatedWithOneOrMoreOn", resourceCulture);
            }
        }
        
        internal static string WhenAThirPartySourceIsAssociatedWithOneOrMoreAudiences {
            get {
                return ResourceManager.GetString("WhenAThirPartySourceIsAssociatedWithOneOrMoreAudiences", resourceCulture);
            }
        }
        
        internal static string WhenATrainingEventIsCancelledSendAMessageToTheRegist {
            get {
                return ResourceManager.GetString("WhenATrainingEventIsCancelledSendAMessageToTheRegist", resourceCulture);
            }
        }
        
        internal static string WhenATrainingEventIsRescheduledSendAMessageToTheRegi {
            get {
                return ResourceManager.GetString("WhenATrainingEventIsRescheduledSendAMessageToTheRegi", resourceCulture);
            }
        }
        
        internal static string WhenAWorkOrderIsClosedCCTheCustomer {
            get {
                return ResourceManager.GetString("WhenAWorkOrderIsClosedCCTheCustomer", resourceCulture);
            }
        }
        
        internal static string WhenAWorkOrderIsCreatedCCTheCustomer {
            get {
                return ResourceManager.GetString("WhenAWorkOrderIsCreatedCCTheCustomer", resourceCulture);
            }
        }
        
        internal static string WhenAWorkOrderIsMailed {
            get {
                return ResourceManager.GetString("WhenAWorkOrderIsMailed", resourceCulture);
            }
        }
        
        internal static string WhenAWorkOrderIsUpdatedCCTheAssignedRepOrTeam {
            get {
                return ResourceManager.GetString("WhenAWorkOrderIsUpdatedCCTheAssignedRepOrTeam", resourceCulture);
            }
        }
        
        internal static string WhenAWorkOrderIsUpdatedCCTheCreator {
            get {
                return ResourceManager.GetString("WhenAWorkOrderIsUpdatedCCTheCreator", resourceCulture);
            }
        }
        
        internal static string WhenAWorkOrderIsUpdatedCCTheCustomer {
            get {
                return ResourceManager.GetString("WhenAWorkOrderIsUpdatedCCTheCustomer", resourceCulture);
            }
        }
        
        internal static string WhenMailboxManagerReceivesANewRequestAutoRespond {
            get {
                return ResourceManager.GetString("WhenMailboxManagerReceivesANewRequestAutoRespond", resourceCulture);
            }
        }
        
        internal static string WhenMailboxManagerRecievesAReplyFromACustomer {
            get {
                return ResourceManager.GetString("WhenMailboxManagerRecievesAReplyFromACustomer", resourceCulture);
            }
        }
        
        internal static string WhenStarts {
            get {
                return ResourceManager.GetString("WhenStarts", resourceCulture);
            }
        }
        
        internal static string WhenTheRegulatoryAgencyIs {
            get {
                return ResourceManager.GetString("WhenTheRegulatoryAgencyIs", resourceCulture);
            }
        }
        
        internal static string WhenUsersUnlockABadge {
            get {
                return ResourceManager.GetString("WhenUsersUnlockABadge", resourceCulture);
            }
        }
        
        internal static string WhenYouClickTheSaveEventButtonXFutureYWillBeDeleted {
            get {
                return ResourceManager.GetString("WhenYouClickTheSaveEventButtonXFutureYWillBeDeleted", resourceCulture);
            }
        }
        
        internal static string WhyIsPrintNotWorkingProperlyInExcel {
            get {
                return ResourceManager.GetString("WhyIsPrintNotWorkingProperlyInExcel", resourceCulture);
            }
        }
        
        internal static string Widget {
            get {
                return ResourceManager.GetString("Widget", resourceCulture);
            }
        }
        
        internal static string WidgetBestRatedOnDemandDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetBestRatedOnDemandDefaultTitle", resourceCulture);
            }
        }
        
        internal static string WidgetCurrentEventsDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetCurrentEventsDefaultTitle", resourceCulture);
            }
        }
        
        internal static string WidgetFeaturedEventsDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetFeaturedEventsDefaultTitle", resourceCulture);
            }
        }
        
        internal static string WidgetFeaturedOnDemandDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetFeaturedOnDemandDefaultTitle", resourceCulture);
            }
        }
        
        internal static string WidgetFeaturedPlansDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetFeaturedPlansDefaultTitle", resourceCulture);
            }
        }
    }
}
