namespace Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class GlobalResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static string Resources { get; }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal GlobalResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.GlobalResources", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccessDenied {
            get {
                return ResourceManager.GetString("AccessDenied", resourceCulture);
            }
        }
        
        internal static string AccountStatus {
            get {
                return ResourceManager.GetString("AccountStatus", resourceCulture);
            }
        }
        
        internal static string AccountWillBeDisabled {
            get {
                return ResourceManager.GetString("AccountWillBeDisabled", resourceCulture);
            }
        }
        
        internal static string AccountWillBeEnabled {
            get {
                return ResourceManager.GetString("AccountWillBeEnabled", resourceCulture);
            }
        }
        
        internal static string Achievement {
            get {
                return ResourceManager.GetString("Achievement", resourceCulture);
            }
        }
        
        internal static string AchievementRecord {
            get {
                return ResourceManager.GetString("AchievementRecord", resourceCulture);
            }
        }
        
        internal static string AchievementRecords {
            get {
                return ResourceManager.GetString("AchievementRecords", resourceCulture);
            }
        }
        
        internal static string Achievements {
            get {
                return ResourceManager.GetString("Achievements", resourceCulture);
            }
        }
        
        internal static string AColon {
            get {
                return ResourceManager.GetString("AColon", resourceCulture);
            }
        }
        
        internal static string AContact {
            get {
                return ResourceManager.GetString("AContact", resourceCulture);
            }
        }
        
        internal static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        internal static string Actions {
            get {
                return ResourceManager.GetString("Actions", resourceCulture);
            }
        }
        
        internal static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        internal static string Activity {
            get {
                return ResourceManager.GetString("Activity", resourceCulture);
            }
        }
        
        internal static string Activity10001FormatString {
            get {
                return ResourceManager.GetString("Activity10001FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10002FormatString {
            get {
                return ResourceManager.GetString("Activity10002FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10003FormatString {
            get {
                return ResourceManager.GetString("Activity10003FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10004FormatString {
            get {
                return ResourceManager.GetString("Activity10004FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10005FormatString {
            get {
                return ResourceManager.GetString("Activity10005FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10006FormatString {
            get {
                return ResourceManager.GetString("Activity10006FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10007FormatString {
            get {
                return ResourceManager.GetString("Activity10007FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10008FormatString {
            get {
                return ResourceManager.GetString("Activity10008FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10009FormatString {
            get {
                return ResourceManager.GetString("Activity10009FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10010FormatString {
            get {
                return ResourceManager.GetString("Activity10010FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10011FormatString {
            get {
                return ResourceManager.GetString("Activity10011FormatString", resourceCulture);
            }
        }
        
        internal static string Activity10011sFormatString {
            get {
                return ResourceManager.GetString("Activity10011sFormatString", resourceCulture);
            }
        }
        
        internal static string Activity10FormatString {
            get {
                return ResourceManager.GetString("Activity10FormatString", resourceCulture);
            }
        }
        
        internal static string Activity11FormatString {
            get {
                return ResourceManager.GetString("Activity11FormatString", resourceCulture);
            }
        }
        
        internal static string Activity12FormatString {
            get {
                return ResourceManager.GetString("Activity12FormatString", resourceCulture);
            }
        }
        
        internal static string Activity1FormatString {
            get {
                return ResourceManager.GetString("Activity1FormatString", resourceCulture);
            }
        }
        
        internal static string Activity2FormatString {
            get {
                return ResourceManager.GetString("Activity2FormatString", resourceCulture);
            }
        }
        
        internal static string Activity3FormatString {
            get {
                return ResourceManager.GetString("Activity3FormatString", resourceCulture);
            }
        }
        
        internal static string Activity4FormatString {
            get {
                return ResourceManager.GetString("Activity4FormatString", resourceCulture);
            }
        }
        
        internal static string Activity5FormatString {
            get {
                return ResourceManager.GetString("Activity5FormatString", resourceCulture);
            }
        }
        
        internal static string Activity6FormatString {
            get {
                return ResourceManager.GetString("Activity6FormatString", resourceCulture);
            }
        }
        
        internal static string Activity7FormatString {
            get {
                return ResourceManager.GetString("Activity7FormatString", resourceCulture);
            }
        }
        
        internal static string Activity8FormatString {
            get {
                return ResourceManager.GetString("Activity8FormatString", resourceCulture);
            }
        }
        
        internal static string Activity9FormatString {
            get {
                return ResourceManager.GetString("Activity9FormatString", resourceCulture);
            }
        }
        
        internal static string ActivityCreditActivityTypesImportName {
            get {
                return ResourceManager.GetString("ActivityCreditActivityTypesImportName", resourceCulture);
            }
        }
        
        internal static string ActivityCreditActivityTypesImportSummary {
            get {
                return ResourceManager.GetString("ActivityCreditActivityTypesImportSummary", resourceCulture);
            }
        }
        
        internal static string ActivitySettings {
            get {
                return ResourceManager.GetString("ActivitySettings", resourceCulture);
            }
        }
        
        internal static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        internal static string Add0ToSelected {
            get {
                return ResourceManager.GetString("Add0ToSelected", resourceCulture);
            }
        }
        
        internal static string Add1 {
            get {
                return ResourceManager.GetString("Add1", resourceCulture);
            }
        }
        
        internal static string Add2 {
            get {
                return ResourceManager.GetString("Add2", resourceCulture);
            }
        }
        
        internal static string AddACustomHyperlinkToTheUserProfilePage {
            get {
                return ResourceManager.GetString("AddACustomHyperlinkToTheUserProfilePage", resourceCulture);
            }
        }
        
        internal static string AddAgencyAndSetCredits {
            get {
                return ResourceManager.GetString("AddAgencyAndSetCredits", resourceCulture);
            }
        }
        
        internal static string AddAndEditThirdPartyCalendarEventAndTrainingCourseSources {
            get {
                return ResourceManager.GetString("AddAndEditThirdPartyCalendarEventAndTrainingCourseSources", resourceCulture);
            }
        }
        
        internal static string AddAndRemoveLearningForTrainingRoomsInstructorledTraini {
            get {
                return ResourceManager.GetString("AddAndRemoveLearningForTrainingRoomsInstructorledTraini", resourceCulture);
            }
        }
        
        internal static string AddANewComment {
            get {
                return ResourceManager.GetString("AddANewComment", resourceCulture);
            }
        }
        
        internal static string AddAnotherEmployeeToThisPlan {
            get {
                return ResourceManager.GetString("AddAnotherEmployeeToThisPlan", resourceCulture);
            }
        }
        
        internal static string AddAPersonalMessage {
            get {
                return ResourceManager.GetString("AddAPersonalMessage", resourceCulture);
            }
        }
        
        internal static string AddAPersonalMessageNoColon {
            get {
                return ResourceManager.GetString("AddAPersonalMessageNoColon", resourceCulture);
            }
        }
        
        internal static string AddAssociation {
            get {
                return ResourceManager.GetString("AddAssociation", resourceCulture);
            }
        }
        
        internal static string AddAudience {
            get {
                return ResourceManager.GetString("AddAudience", resourceCulture);
            }
        }
        
        internal static string AddContact {
            get {
                return ResourceManager.GetString("AddContact", resourceCulture);
            }
        }
        
        internal static string AddCourse {
            get {
                return ResourceManager.GetString("AddCourse", resourceCulture);
            }
        }
        
        internal static string AddCredit {
            get {
                return ResourceManager.GetString("AddCredit", resourceCulture);
            }
        }
        
        internal static string AddCustomHyperlinksForInstructorSite {
            get {
                return ResourceManager.GetString("AddCustomHyperlinksForInstructorSite", resourceCulture);
            }
        }
        
        internal static string AddCustomHyperlinksToControlPanel {
            get {
                return ResourceManager.GetString("AddCustomHyperlinksToControlPanel", resourceCulture);
            }
        }
        
        internal static string AddDepartment {
            get {
                return ResourceManager.GetString("AddDepartment", resourceCulture);
            }
        }
        
        internal static string AddedBy {
            get {
                return ResourceManager.GetString("AddedBy", resourceCulture);
            }
        }
        
        internal static string AddEditDelete {
            get {
                return ResourceManager.GetString("AddEditDelete", resourceCulture);
            }
        }
        
        internal static string AddedtoCourseRequests {
            get {
                return ResourceManager.GetString("AddedtoCourseRequests", resourceCulture);
            }
        }
        
        internal static string AddedToLearningPlanSubscriptions {
            get {
                return ResourceManager.GetString("AddedToLearningPlanSubscriptions", resourceCulture);
            }
        }
        
        internal static string AddEveryone {
            get {
                return ResourceManager.GetString("AddEveryone", resourceCulture);
            }
        }
        
        internal static string AddGrant {
            get {
                return ResourceManager.GetString("AddGrant", resourceCulture);
            }
        }
        
        internal static string AddItemToCalendar {
            get {
                return ResourceManager.GetString("AddItemToCalendar", resourceCulture);
            }
        }
        
        internal static string AddItemToTemplate {
            get {
                return ResourceManager.GetString("AddItemToTemplate", resourceCulture);
            }
        }
        
        internal static string Additions {
            get {
                return ResourceManager.GetString("Additions", resourceCulture);
            }
        }
        
        internal static string AddLearner {
            get {
                return ResourceManager.GetString("AddLearner", resourceCulture);
            }
        }
        
        internal static string AddLearnersToGrantThemSuccessfulCompletion {
            get {
                return ResourceManager.GetString("AddLearnersToGrantThemSuccessfulCompletion", resourceCulture);
            }
        }
        
        internal static string AddLearningPlan {
            get {
                return ResourceManager.GetString("AddLearningPlan", resourceCulture);
            }
        }
        
        internal static string AddLocation {
            get {
                return ResourceManager.GetString("AddLocation", resourceCulture);
            }
        }
        
        internal static string AddMailboxProfile {
            get {
                return ResourceManager.GetString("AddMailboxProfile", resourceCulture);
            }
        }
        
        internal static string AddMembers {
            get {
                return ResourceManager.GetString("AddMembers", resourceCulture);
            }
        }
        
        internal static string AddMultipleLearners {
            get {
                return ResourceManager.GetString("AddMultipleLearners", resourceCulture);
            }
        }
        
        internal static string AddNew {
            get {
                return ResourceManager.GetString("AddNew", resourceCulture);
            }
        }
        
        internal static string AddNew1 {
            get {
                return ResourceManager.GetString("AddNew1", resourceCulture);
            }
        }
        
        internal static string AddNewAgency {
            get {
                return ResourceManager.GetString("AddNewAgency", resourceCulture);
            }
        }
        
        internal static string AddNewAudience {
            get {
                return ResourceManager.GetString("AddNewAudience", resourceCulture);
            }
        }
        
        internal static string AddNewContactType {
            get {
                return ResourceManager.GetString("AddNewContactType", resourceCulture);
            }
        }
        
        internal static string AddNewDepartment {
            get {
                return ResourceManager.GetString("AddNewDepartment", resourceCulture);
            }
        }
        
        internal static string AddNewLicense {
            get {
                return ResourceManager.GetString("AddNewLicense", resourceCulture);
            }
        }
        
        internal static string AddNewLocation {
            get {
                return ResourceManager.GetString("AddNewLocation", resourceCulture);
            }
        }
        
        internal static string AddNewTag {
            get {
                return ResourceManager.GetString("AddNewTag", resourceCulture);
            }
        }
        
        internal static string AddNewVersion {
            get {
                return ResourceManager.GetString("AddNewVersion", resourceCulture);
            }
        }
        
        internal static string AddPendingNotifications {
            get {
                return ResourceManager.GetString("AddPendingNotifications", resourceCulture);
            }
        }
        
        internal static string AddPerson {
            get {
                return ResourceManager.GetString("AddPerson", resourceCulture);
            }
        }
        
        internal static string AddRequestor {
            get {
                return ResourceManager.GetString("AddRequestor", resourceCulture);
            }
        }
        
        internal static string AddTags {
            get {
                return ResourceManager.GetString("AddTags", resourceCulture);
            }
        }
        
        internal static string AddTemplate {
            get {
                return ResourceManager.GetString("AddTemplate", resourceCulture);
            }
        }
        
        internal static string AddTheCreditAmountsThatWereAwarded {
            get {
                return ResourceManager.GetString("AddTheCreditAmountsThatWereAwarded", resourceCulture);
            }
        }
        
        internal static string AddTheToTheSelectedItem {
            get {
                return ResourceManager.GetString("AddTheToTheSelectedItem", resourceCulture);
            }
        }
        
        internal static string AddTheToTheSelectedItems {
            get {
                return ResourceManager.GetString("AddTheToTheSelectedItems", resourceCulture);
            }
        }
        
        internal static string AddThisItem {
            get {
                return ResourceManager.GetString("AddThisItem", resourceCulture);
            }
        }
        
        internal static string AddToAPersonalPlan {
            get {
                return ResourceManager.GetString("AddToAPersonalPlan", resourceCulture);
            }
        }
        
        internal static string AddToMyLearningPlan {
            get {
                return ResourceManager.GetString("AddToMyLearningPlan", resourceCulture);
            }
        }
        
        internal static string AddToSingleQuotedVariable {
            get {
                return ResourceManager.GetString("AddToSingleQuotedVariable", resourceCulture);
            }
        }
        
        internal static string AddTrainingCourse {
            get {
                return ResourceManager.GetString("AddTrainingCourse", resourceCulture);
            }
        }
        
        internal static string AddTrainingRoom {
            get {
                return ResourceManager.GetString("AddTrainingRoom", resourceCulture);
            }
        }
        
        internal static string AddUserToThisPlan {
            get {
                return ResourceManager.GetString("AddUserToThisPlan", resourceCulture);
            }
        }
        
        internal static string AddWorkOrder {
            get {
                return ResourceManager.GetString("AddWorkOrder", resourceCulture);
            }
        }
        
        internal static string ADescriptionOfThisResourceIsNotAvailable {
            get {
                return ResourceManager.GetString("ADescriptionOfThisResourceIsNotAvailable", resourceCulture);
            }
        }
        
        internal static string AdhocCompletionCreditsImportName {
            get {
                return ResourceManager.GetString("AdhocCompletionCreditsImportName", resourceCulture);
            }
        }
        
        internal static string AdhocCompletionCreditsImportSummary {
            get {
                return ResourceManager.GetString("AdhocCompletionCreditsImportSummary", resourceCulture);
            }
        }
        
        internal static string AdhocCompletionImportName {
            get {
                return ResourceManager.GetString("AdhocCompletionImportName", resourceCulture);
            }
        }
        
        internal static string AdhocCompletionImportSummary {
            get {
                return ResourceManager.GetString("AdhocCompletionImportSummary", resourceCulture);
            }
        }
        
        internal static string Admin {
            get {
                return ResourceManager.GetString("Admin", resourceCulture);
            }
        }
        
        internal static string AdministratorOnDEmandResourcesHaveBeenCreated {
            get {
                return ResourceManager.GetString("AdministratorOnDEmandResourcesHaveBeenCreated", resourceCulture);
            }
        }
        
        internal static string AdministratorPage {
            get {
                return ResourceManager.GetString("AdministratorPage", resourceCulture);
            }
        }
        
        internal static string AdministratorsCanUseThisPageToChangeTheLogosAddCustomLinksByClicking {
            get {
                return ResourceManager.GetString("AdministratorsCanUseThisPageToChangeTheLogosAddCustomLinksByClicking", resourceCulture);
            }
        }
        
        internal static string AdministratorsCanUseThisPageToMakeChanges {
            get {
                return ResourceManager.GetString("AdministratorsCanUseThisPageToMakeChanges", resourceCulture);
            }
        }
        
        internal static string AdministratorThereAreSomeLegacyAttachments {
            get {
                return ResourceManager.GetString("AdministratorThereAreSomeLegacyAttachments", resourceCulture);
            }
        }
        
        internal static string AdminOnboardingGame {
            get {
                return ResourceManager.GetString("AdminOnboardingGame", resourceCulture);
            }
        }
        
        internal static string AdminSelfServiceTickets {
            get {
                return ResourceManager.GetString("AdminSelfServiceTickets", resourceCulture);
            }
        }
        
        internal static string AdminSelfServiceTraining {
            get {
                return ResourceManager.GetString("AdminSelfServiceTraining", resourceCulture);
            }
        }
        
        internal static string AdminTools {
            get {
                return ResourceManager.GetString("AdminTools", resourceCulture);
            }
        }
        
        internal static string AdmissionDate {
            get {
                return ResourceManager.GetString("AdmissionDate", resourceCulture);
            }
        }
        
        internal static string AdvancedSearch {
            get {
                return ResourceManager.GetString("AdvancedSearch", resourceCulture);
            }
        }
        
        internal static string AdvanceToCustomerListOnAdd {
            get {
                return ResourceManager.GetString("AdvanceToCustomerListOnAdd", resourceCulture);
            }
        }
        
        internal static string AfterMergingThisRoomWillBeDeleted {
            get {
                return ResourceManager.GetString("AfterMergingThisRoomWillBeDeleted", resourceCulture);
            }
        }
        
        internal static string afZA_Name {
            get {
                return ResourceManager.GetString("afZA_Name", resourceCulture);
            }
        }
        
        internal static string af_Name {
            get {
                return ResourceManager.GetString("af_Name", resourceCulture);
            }
        }
        
        internal static string Agency {
            get {
                return ResourceManager.GetString("Agency", resourceCulture);
            }
        }
        
        internal static string AgencyName {
            get {
                return ResourceManager.GetString("AgencyName", resourceCulture);
            }
        }
        
        internal static string AgencyNameCreditName {
            get {
                return ResourceManager.GetString("AgencyNameCreditName", resourceCulture);
            }
        }
        
        internal static string AgencyNameCreditType {
            get {
                return ResourceManager.GetString("AgencyNameCreditType", resourceCulture);
            }
        }
        
        internal static string AgencyProfile {
            get {
                return ResourceManager.GetString("AgencyProfile", resourceCulture);
            }
        }
        
        internal static string AHyperlinkForDownloadingTheLatestVisibleVersionOfTheFileAttachementHasBeenCopiedToTheClipboard {
            get {
                return ResourceManager.GetString("AHyperlinkForDownloadingTheLatestVisibleVersionOfTheFileAttachementHasBeenCopiedToTheClipboard", resourceCulture);
            }
        }
        
        internal static string AHyperlinkForLaunchingTheCourseHasBeenCopiedToTheClipboard {
            get {
                return ResourceManager.GetString("AHyperlinkForLaunchingTheCourseHasBeenCopiedToTheClipboard", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatCanBeUsedToApprove {
            get {
                return ResourceManager.GetString("AHyperlinkThatCanBeUsedToApprove", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatCanBeUsedToDeny {
            get {
                return ResourceManager.GetString("AHyperlinkThatCanBeUsedToDeny", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatLeadsToMyApprovalPolicy {
            get {
                return ResourceManager.GetString("AHyperlinkThatLeadsToMyApprovalPolicy", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatLeadsToTheCourse {
            get {
                return ResourceManager.GetString("AHyperlinkThatLeadsToTheCourse", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatLeadsToTheEmployeeReport {
            get {
                return ResourceManager.GetString("AHyperlinkThatLeadsToTheEmployeeReport", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatLeadsToTheEvent {
            get {
                return ResourceManager.GetString("AHyperlinkThatLeadsToTheEvent", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatLeadsToTheLearningCenter {
            get {
                return ResourceManager.GetString("AHyperlinkThatLeadsToTheLearningCenter", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatLeadsToThisLearningPlan {
            get {
                return ResourceManager.GetString("AHyperlinkThatLeadsToThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string AHyperlinkThatPlaysTheELearningCourse {
            get {
                return ResourceManager.GetString("AHyperlinkThatPlaysTheELearningCourse", resourceCulture);
            }
        }
        
        internal static string AHyperlinkTitledClickHereToAddThisItemToYourCalendar {
            get {
                return ResourceManager.GetString("AHyperlinkTitledClickHereToAddThisItemToYourCalendar", resourceCulture);
            }
        }
        
        internal static string AHyperlinkTitledClickHereToCancelYourRegistration {
            get {
                return ResourceManager.GetString("AHyperlinkTitledClickHereToCancelYourRegistration", resourceCulture);
            }
        }
        
        internal static string AHyperlinkTitledClickHereToViewOrCancelYourRegistrati {
            get {
                return ResourceManager.GetString("AHyperlinkTitledClickHereToViewOrCancelYourRegistrati", resourceCulture);
            }
        }
        
        internal static string AHyperlinkTitledClickHereToViewOrUpdateThe {
            get {
                return ResourceManager.GetString("AHyperlinkTitledClickHereToViewOrUpdateThe", resourceCulture);
            }
        }
        
        internal static string AHyperlinkToAcceptTheInvitationToThisEvent {
            get {
                return ResourceManager.GetString("AHyperlinkToAcceptTheInvitationToThisEvent", resourceCulture);
            }
        }
        
        internal static string AHyperlinkToAddThisEventToYourCalendar {
            get {
                return ResourceManager.GetString("AHyperlinkToAddThisEventToYourCalendar", resourceCulture);
            }
        }
        
        internal static string AHyperlinkToDeclineTheInvitationToThisEvent {
            get {
                return ResourceManager.GetString("AHyperlinkToDeclineTheInvitationToThisEvent", resourceCulture);
            }
        }
        
        internal static string AHyperlinkToViewOrCancelYourRegistration {
            get {
                return ResourceManager.GetString("AHyperlinkToViewOrCancelYourRegistration", resourceCulture);
            }
        }
        
        internal static string AHyperlinkToViewTheCourseDetailsForThisEvent {
            get {
                return ResourceManager.GetString("AHyperlinkToViewTheCourseDetailsForThisEvent", resourceCulture);
            }
        }
        
        internal static string Alert {
            get {
                return ResourceManager.GetString("Alert", resourceCulture);
            }
        }
        
        internal static string AlertPreferences {
            get {
                return ResourceManager.GetString("AlertPreferences", resourceCulture);
            }
        }
        
        internal static string AlertQueryTool {
            get {
                return ResourceManager.GetString("AlertQueryTool", resourceCulture);
            }
        }
        
        internal static string Alerts {
            get {
                return ResourceManager.GetString("Alerts", resourceCulture);
            }
        }
        
        internal static string AlertsAreDisplayedWhen {
            get {
                return ResourceManager.GetString("AlertsAreDisplayedWhen", resourceCulture);
            }
        }
        
        internal static string AlertSettings {
            get {
                return ResourceManager.GetString("AlertSettings", resourceCulture);
            }
        }
        
        internal static string AlertsExpireAfterDayInsteadOfDays {
            get {
                return ResourceManager.GetString("AlertsExpireAfterDayInsteadOfDays", resourceCulture);
            }
        }
        
        internal static string ALinkToTheCourseThatWasScheduled {
            get {
                return ResourceManager.GetString("ALinkToTheCourseThatWasScheduled", resourceCulture);
            }
        }
        
        internal static string ALinkToUnsubscribe {
            get {
                return ResourceManager.GetString("ALinkToUnsubscribe", resourceCulture);
            }
        }
        
        internal static string AListOfCompletedCoursesAnd {
            get {
                return ResourceManager.GetString("AListOfCompletedCoursesAnd", resourceCulture);
            }
        }
        
        internal static string AListOfCoursesAndOrCreditsAdded {
            get {
                return ResourceManager.GetString("AListOfCoursesAndOrCreditsAdded", resourceCulture);
            }
        }
        
        internal static string AListOfIncompleteCoursesAnd {
            get {
                return ResourceManager.GetString("AListOfIncompleteCoursesAnd", resourceCulture);
            }
        }
        
        internal static string AListOfTrainingEventsForTheCourseThatWasScheduled {
            get {
                return ResourceManager.GetString("AListOfTrainingEventsForTheCourseThatWasScheduled", resourceCulture);
            }
        }
        
        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        internal static string All1 {
            get {
                return ResourceManager.GetString("All1", resourceCulture);
            }
        }
        
        internal static string All2 {
            get {
                return ResourceManager.GetString("All2", resourceCulture);
            }
        }
        
        internal static string AllActivities {
            get {
                return ResourceManager.GetString("AllActivities", resourceCulture);
            }
        }
        
        internal static string AllAudiencesHaveManaged {
            get {
                return ResourceManager.GetString("AllAudiencesHaveManaged", resourceCulture);
            }
        }
        
        internal static string AllCalendarEvents {
            get {
                return ResourceManager.GetString("AllCalendarEvents", resourceCulture);
            }
        }
        
        internal static string AllCompletionStatuses {
            get {
                return ResourceManager.GetString("AllCompletionStatuses", resourceCulture);
            }
        }
        
        internal static string AllContacts {
            get {
                return ResourceManager.GetString("AllContacts", resourceCulture);
            }
        }
        
        internal static string AllCourses {
            get {
                return ResourceManager.GetString("AllCourses", resourceCulture);
            }
        }
        
        internal static string AllCredits {
            get {
                return ResourceManager.GetString("AllCredits", resourceCulture);
            }
        }
        
        internal static string AllCreditTypes {
            get {
                return ResourceManager.GetString("AllCreditTypes", resourceCulture);
            }
        }
        
        internal static string AllDay {
            get {
                return ResourceManager.GetString("AllDay", resourceCulture);
            }
        }
        
        internal static string AlldayEvent {
            get {
                return ResourceManager.GetString("AlldayEvent", resourceCulture);
            }
        }
        
        internal static string AllDepartments {
            get {
                return ResourceManager.GetString("AllDepartments", resourceCulture);
            }
        }
        
        internal static string AllDepartmentsWillHaveAccessToThisLearningPlan {
            get {
                return ResourceManager.GetString("AllDepartmentsWillHaveAccessToThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string AllEmployees {
            get {
                return ResourceManager.GetString("AllEmployees", resourceCulture);
            }
        }
        
        internal static string AllEnabledBadgesMustBeUnlockedToProgress {
            get {
                return ResourceManager.GetString("AllEnabledBadgesMustBeUnlockedToProgress", resourceCulture);
            }
        }
        
        internal static string AllEnrollees {
            get {
                return ResourceManager.GetString("AllEnrollees", resourceCulture);
            }
        }
        
        internal static string AllEvents {
            get {
                return ResourceManager.GetString("AllEvents", resourceCulture);
            }
        }
        
        internal static string AllInstructors {
            get {
                return ResourceManager.GetString("AllInstructors", resourceCulture);
            }
        }
        
        internal static string AllJobTitles {
            get {
                return ResourceManager.GetString("AllJobTitles", resourceCulture);
            }
        }
        
        internal static string AllLearningPlan {
            get {
                return ResourceManager.GetString("AllLearningPlan", resourceCulture);
            }
        }
        
        internal static string AllLearningPlans {
            get {
                return ResourceManager.GetString("AllLearningPlans", resourceCulture);
            }
        }
        
        internal static string AllLocations {
            get {
                return ResourceManager.GetString("AllLocations", resourceCulture);
            }
        }
        
        internal static string AllLocations2 {
            get {
                return ResourceManager.GetString("AllLocations2", resourceCulture);
            }
        }
        
        internal static string Allow {
            get {
                return ResourceManager.GetString("Allow", resourceCulture);
            }
        }
        
        internal static string AllowCourseFeedbackToBeCollected {
            get {
                return ResourceManager.GetString("AllowCourseFeedbackToBeCollected", resourceCulture);
            }
        }
        
        internal static string AllowCourseFeedbackToBePublished {
            get {
                return ResourceManager.GetString("AllowCourseFeedbackToBePublished", resourceCulture);
            }
        }
        
        internal static string AllowInstructoFeedbackToBeCollected {
            get {
                return ResourceManager.GetString("AllowInstructoFeedbackToBeCollected", resourceCulture);
            }
        }
        
        internal static string AllowInstructorFeedbackToBePublished {
            get {
                return ResourceManager.GetString("AllowInstructorFeedbackToBePublished", resourceCulture);
            }
        }
        
        internal static string AllowLearnersToStandByForTrainingEventsAlreadyFull {
            get {
                return ResourceManager.GetString("AllowLearnersToStandByForTrainingEventsAlreadyFull", resourceCulture);
            }
        }
        
        internal static string AllowRetakes {
            get {
                return ResourceManager.GetString("AllowRetakes", resourceCulture);
            }
        }
        
        internal static string AllowSelfServiceUsersToSubmitNewWorkOrders {
            get {
                return ResourceManager.GetString("AllowSelfServiceUsersToSubmitNewWorkOrders", resourceCulture);
            }
        }
        
        internal static string AllowUsersToRegisterForMultipleEvents {
            get {
                return ResourceManager.GetString("AllowUsersToRegisterForMultipleEvents", resourceCulture);
            }
        }
        
        internal static string AllRecipientsHaveBeenExcludedDueToFiltering {
            get {
                return ResourceManager.GetString("AllRecipientsHaveBeenExcludedDueToFiltering", resourceCulture);
            }
        }
        
        internal static string AllResults {
            get {
                return ResourceManager.GetString("AllResults", resourceCulture);
            }
        }
        
        internal static string AllStatuses {
            get {
                return ResourceManager.GetString("AllStatuses", resourceCulture);
            }
        }
        
        internal static string AllTrainingCourses {
            get {
                return ResourceManager.GetString("AllTrainingCourses", resourceCulture);
            }
        }
        
        internal static string AllTrainingEvents {
            get {
                return ResourceManager.GetString("AllTrainingEvents", resourceCulture);
            }
        }
        
        internal static string AllTrainingRooms {
            get {
                return ResourceManager.GetString("AllTrainingRooms", resourceCulture);
            }
        }
        
        internal static string AllUsersWillHaveAccessToThisRegulatoryAgency {
            get {
                return ResourceManager.GetString("AllUsersWillHaveAccessToThisRegulatoryAgency", resourceCulture);
            }
        }
        
        internal static string AllUsersWillHaveAccessToThisThirdPartySource {
            get {
                return ResourceManager.GetString("AllUsersWillHaveAccessToThisThirdPartySource", resourceCulture);
            }
        }
        
        internal static string AllUsersWillHaveAccessToThisTrainingCourse {
            get {
                return ResourceManager.GetString("AllUsersWillHaveAccessToThisTrainingCourse", resourceCulture);
            }
        }
        
        internal static string AlreadyAContactForThisEvent {
            get {
                return ResourceManager.GetString("AlreadyAContactForThisEvent", resourceCulture);
            }
        }
        
        internal static string AlreadyARoomForThisEvent {
            get {
                return ResourceManager.GetString("AlreadyARoomForThisEvent", resourceCulture);
            }
        }
    }
}
