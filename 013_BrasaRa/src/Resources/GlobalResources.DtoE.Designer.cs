namespace Resources {
    internal partial class GlobalResources {
        
        internal static string DuplicateRowsWithSameCourseLearnerDateAndStatus {
            get {
                return ResourceManager.GetString("DuplicateRowsWithSameCourseLearnerDateAndStatus", resourceCulture);
            }
        }
        
        internal static string DuplicateRowsWithSameEMailLearnerUserNameExternalID {
            get {
                return ResourceManager.GetString("DuplicateRowsWithSameEMailLearnerUserNameExternalID", resourceCulture);
            }
        }
        
        internal static string DuplicateRowsWithSamePrefixAndNumber {
            get {
                return ResourceManager.GetString("DuplicateRowsWithSamePrefixAndNumber", resourceCulture);
            }
        }
        
        internal static string DuplicateRowsWithSamePrefixNumberAgencyNameAndCreditName {
            get {
                return ResourceManager.GetString("DuplicateRowsWithSamePrefixNumberAgencyNameAndCreditName", resourceCulture);
            }
        }
        
        internal static string DuplicateRowsWithSamePrefixNumberAndAudience {
            get {
                return ResourceManager.GetString("DuplicateRowsWithSamePrefixNumberAndAudience", resourceCulture);
            }
        }
        
        internal static string DuplicateRowsWithSamePrefixNumberAndDepartment {
            get {
                return ResourceManager.GetString("DuplicateRowsWithSamePrefixNumberAndDepartment", resourceCulture);
            }
        }
        
        internal static string DuplicateRowsWithSamePrefixNumberResourceTypeAndFile {
            get {
                return ResourceManager.GetString("DuplicateRowsWithSamePrefixNumberResourceTypeAndFile", resourceCulture);
            }
        }
        
        internal static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        internal static string DurationOfEachSession {
            get {
                return ResourceManager.GetString("DurationOfEachSession", resourceCulture);
            }
        }
        
        internal static string dvMV_Name {
            get {
                return ResourceManager.GetString("dvMV_Name", resourceCulture);
            }
        }
        
        internal static string dv_Name {
            get {
                return ResourceManager.GetString("dv_Name", resourceCulture);
            }
        }
        
        internal static string EColon {
            get {
                return ResourceManager.GetString("EColon", resourceCulture);
            }
        }
        
        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        internal static string EditCreditsForThisCourse {
            get {
                return ResourceManager.GetString("EditCreditsForThisCourse", resourceCulture);
            }
        }
        
        internal static string EditItem {
            get {
                return ResourceManager.GetString("EditItem", resourceCulture);
            }
        }
        
        internal static string EditLearningPlanWizard {
            get {
                return ResourceManager.GetString("EditLearningPlanWizard", resourceCulture);
            }
        }
        
        internal static string Editor {
            get {
                return ResourceManager.GetString("Editor", resourceCulture);
            }
        }
        
        internal static string EditOrDeleteThisProfile {
            get {
                return ResourceManager.GetString("EditOrDeleteThisProfile", resourceCulture);
            }
        }
        
        internal static string EditPlan {
            get {
                return ResourceManager.GetString("EditPlan", resourceCulture);
            }
        }
        
        internal static string EditProfile {
            get {
                return ResourceManager.GetString("EditProfile", resourceCulture);
            }
        }
        
        internal static string EditSelectedItems {
            get {
                return ResourceManager.GetString("EditSelectedItems", resourceCulture);
            }
        }
        
        internal static string EditTheCreditRequirementsOfThisLearningPlan {
            get {
                return ResourceManager.GetString("EditTheCreditRequirementsOfThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string EditTheCreditsAwardedByThisTrainingCourse {
            get {
                return ResourceManager.GetString("EditTheCreditsAwardedByThisTrainingCourse", resourceCulture);
            }
        }
        
        internal static string EditTheCreditsAwardedByThisTrainingEvent {
            get {
                return ResourceManager.GetString("EditTheCreditsAwardedByThisTrainingEvent", resourceCulture);
            }
        }
        
        internal static string EditTheSeries {
            get {
                return ResourceManager.GetString("EditTheSeries", resourceCulture);
            }
        }
        
        internal static string EditThis {
            get {
                return ResourceManager.GetString("EditThis", resourceCulture);
            }
        }
        
        internal static string EditThisAgency {
            get {
                return ResourceManager.GetString("EditThisAgency", resourceCulture);
            }
        }
        
        internal static string EditThisAudience {
            get {
                return ResourceManager.GetString("EditThisAudience", resourceCulture);
            }
        }
        
        internal static string EditThisCourse {
            get {
                return ResourceManager.GetString("EditThisCourse", resourceCulture);
            }
        }
        
        internal static string EditThisCredit {
            get {
                return ResourceManager.GetString("EditThisCredit", resourceCulture);
            }
        }
        
        internal static string EditThisDepartment {
            get {
                return ResourceManager.GetString("EditThisDepartment", resourceCulture);
            }
        }
        
        internal static string EditThisItem {
            get {
                return ResourceManager.GetString("EditThisItem", resourceCulture);
            }
        }
        
        internal static string EditThisLearningPlan {
            get {
                return ResourceManager.GetString("EditThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string EditThisRating {
            get {
                return ResourceManager.GetString("EditThisRating", resourceCulture);
            }
        }
        
        internal static string EditThisTag {
            get {
                return ResourceManager.GetString("EditThisTag", resourceCulture);
            }
        }
        
        internal static string EditThisTrainingEvent {
            get {
                return ResourceManager.GetString("EditThisTrainingEvent", resourceCulture);
            }
        }
        
        internal static string EditTrainingRoom {
            get {
                return ResourceManager.GetString("EditTrainingRoom", resourceCulture);
            }
        }
        
        internal static string EditWithDots {
            get {
                return ResourceManager.GetString("EditWithDots", resourceCulture);
            }
        }
        
        internal static string EExcel {
            get {
                return ResourceManager.GetString("EExcel", resourceCulture);
            }
        }
        
        internal static string EffectiveX {
            get {
                return ResourceManager.GetString("EffectiveX", resourceCulture);
            }
        }
        
        internal static string EffectiveXUntilY {
            get {
                return ResourceManager.GetString("EffectiveXUntilY", resourceCulture);
            }
        }
        
        internal static string Eg {
            get {
                return ResourceManager.GetString("Eg", resourceCulture);
            }
        }
        
        internal static string eg25 {
            get {
                return ResourceManager.GetString("eg25", resourceCulture);
            }
        }
        
        internal static string EgLtsupportdomaincomgt {
            get {
                return ResourceManager.GetString("EgLtsupportdomaincomgt", resourceCulture);
            }
        }
        
        internal static string Either {
            get {
                return ResourceManager.GetString("Either", resourceCulture);
            }
        }
        
        internal static string EJohn {
            get {
                return ResourceManager.GetString("EJohn", resourceCulture);
            }
        }
        
        internal static string ELearners {
            get {
                return ResourceManager.GetString("ELearners", resourceCulture);
            }
        }
        
        internal static string ELearning {
            get {
                return ResourceManager.GetString("ELearning", resourceCulture);
            }
        }
        
        internal static string ElearningApprovalRequest {
            get {
                return ResourceManager.GetString("ElearningApprovalRequest", resourceCulture);
            }
        }
        
        internal static string ELearningClasses {
            get {
                return ResourceManager.GetString("ELearningClasses", resourceCulture);
            }
        }
        
        internal static string ELearningCompletedOrExited {
            get {
                return ResourceManager.GetString("ELearningCompletedOrExited", resourceCulture);
            }
        }
        
        internal static string eLearningCompletions {
            get {
                return ResourceManager.GetString("eLearningCompletions", resourceCulture);
            }
        }
        
        internal static string eLearningCompletionsDescription {
            get {
                return ResourceManager.GetString("eLearningCompletionsDescription", resourceCulture);
            }
        }
        
        internal static string ELearningCompletionsHidden {
            get {
                return ResourceManager.GetString("ELearningCompletionsHidden", resourceCulture);
            }
        }
        
        internal static string ELearningCompletionsShown {
            get {
                return ResourceManager.GetString("ELearningCompletionsShown", resourceCulture);
            }
        }
        
        internal static string ELearningCourse {
            get {
                return ResourceManager.GetString("ELearningCourse", resourceCulture);
            }
        }
        
        internal static string ELearningCourses {
            get {
                return ResourceManager.GetString("ELearningCourses", resourceCulture);
            }
        }
        
        internal static string eLearningDetails {
            get {
                return ResourceManager.GetString("eLearningDetails", resourceCulture);
            }
        }
        
        internal static string ELearningPackage {
            get {
                return ResourceManager.GetString("ELearningPackage", resourceCulture);
            }
        }
        
        internal static string ELearningPackages {
            get {
                return ResourceManager.GetString("ELearningPackages", resourceCulture);
            }
        }
        
        internal static string ELearningRemoteAICC {
            get {
                return ResourceManager.GetString("ELearningRemoteAICC", resourceCulture);
            }
        }
        
        internal static string ELearningRequestApproved {
            get {
                return ResourceManager.GetString("ELearningRequestApproved", resourceCulture);
            }
        }
        
        internal static string ELearningRequestDenied {
            get {
                return ResourceManager.GetString("ELearningRequestDenied", resourceCulture);
            }
        }
        
        internal static string eLearningRetakes {
            get {
                return ResourceManager.GetString("eLearningRetakes", resourceCulture);
            }
        }
        
        internal static string ELearningStarted {
            get {
                return ResourceManager.GetString("ELearningStarted", resourceCulture);
            }
        }
        
        internal static string eLearningSummary {
            get {
                return ResourceManager.GetString("eLearningSummary", resourceCulture);
            }
        }
        
        internal static string eLearningViews {
            get {
                return ResourceManager.GetString("eLearningViews", resourceCulture);
            }
        }
        
        internal static string eLearningViewsDescription {
            get {
                return ResourceManager.GetString("eLearningViewsDescription", resourceCulture);
            }
        }
        
        internal static string ELearningViewsHidden {
            get {
                return ResourceManager.GetString("ELearningViewsHidden", resourceCulture);
            }
        }
        
        internal static string ELearningViewsShown {
            get {
                return ResourceManager.GetString("ELearningViewsShown", resourceCulture);
            }
        }
        
        internal static string ElementsMustBeAssociatedWithAtLeastOneAudience {
            get {
                return ResourceManager.GetString("ElementsMustBeAssociatedWithAtLeastOneAudience", resourceCulture);
            }
        }
        
        internal static string elGR_Name {
            get {
                return ResourceManager.GetString("elGR_Name", resourceCulture);
            }
        }
        
        internal static string Ellipses {
            get {
                return ResourceManager.GetString("Ellipses", resourceCulture);
            }
        }
        
        internal static string el_Name {
            get {
                return ResourceManager.GetString("el_Name", resourceCulture);
            }
        }
        
        internal static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        internal static string EmailAddress {
            get {
                return ResourceManager.GetString("EmailAddress", resourceCulture);
            }
        }
        
        internal static string EmailAssigned {
            get {
                return ResourceManager.GetString("EmailAssigned", resourceCulture);
            }
        }
        
        internal static string EmailCalendarAlert {
            get {
                return ResourceManager.GetString("EmailCalendarAlert", resourceCulture);
            }
        }
        
        internal static string EmailCourseAlert {
            get {
                return ResourceManager.GetString("EmailCourseAlert", resourceCulture);
            }
        }
        
        internal static string EmailCreator {
            get {
                return ResourceManager.GetString("EmailCreator", resourceCulture);
            }
        }
        
        internal static string EmailEventAlert {
            get {
                return ResourceManager.GetString("EmailEventAlert", resourceCulture);
            }
        }
        
        internal static string EmailForTicketOperatorsCanOnlyBeChangedByTheSystemAdm {
            get {
                return ResourceManager.GetString("EmailForTicketOperatorsCanOnlyBeChangedByTheSystemAdm", resourceCulture);
            }
        }
        
        internal static string EmailSubscriptionsXItems {
            get {
                return ResourceManager.GetString("EmailSubscriptionsXItems", resourceCulture);
            }
        }
        
        internal static string EMailsWillBeSentToTheTrainingContactForTheUsersLocat {
            get {
                return ResourceManager.GetString("EMailsWillBeSentToTheTrainingContactForTheUsersLocat", resourceCulture);
            }
        }
        
        internal static string EMailToMyCalendar {
            get {
                return ResourceManager.GetString("EMailToMyCalendar", resourceCulture);
            }
        }
        
        internal static string Employee {
            get {
                return ResourceManager.GetString("Employee", resourceCulture);
            }
        }
        
        internal static string EmployeeActivityFeed {
            get {
                return ResourceManager.GetString("EmployeeActivityFeed", resourceCulture);
            }
        }
        
        internal static string EmployeeColon {
            get {
                return ResourceManager.GetString("EmployeeColon", resourceCulture);
            }
        }
        
        internal static string EmployeeElearningApprovalPolicy {
            get {
                return ResourceManager.GetString("EmployeeElearningApprovalPolicy", resourceCulture);
            }
        }
        
        internal static string EmployeeName {
            get {
                return ResourceManager.GetString("EmployeeName", resourceCulture);
            }
        }
        
        internal static string Employees {
            get {
                return ResourceManager.GetString("Employees", resourceCulture);
            }
        }
        
        internal static string EmployeesAreNotScheduledForFutureTraining {
            get {
                return ResourceManager.GetString("EmployeesAreNotScheduledForFutureTraining", resourceCulture);
            }
        }
        
        internal static string EmployeesAreNotScheduledForTrainingToday {
            get {
                return ResourceManager.GetString("EmployeesAreNotScheduledForTrainingToday", resourceCulture);
            }
        }
        
        internal static string EmployeesColon {
            get {
                return ResourceManager.GetString("EmployeesColon", resourceCulture);
            }
        }
        
        internal static string EmployeeStatuses {
            get {
                return ResourceManager.GetString("EmployeeStatuses", resourceCulture);
            }
        }
        
        internal static string EmployeeTrainingApprovalPolicy {
            get {
                return ResourceManager.GetString("EmployeeTrainingApprovalPolicy", resourceCulture);
            }
        }
        
        internal static string EmployeeTrainingEventApprovalPolicy {
            get {
                return ResourceManager.GetString("EmployeeTrainingEventApprovalPolicy", resourceCulture);
            }
        }
        
        internal static string EmptyWidgetsDoNotAppearUnlessYouAreInEditMode {
            get {
                return ResourceManager.GetString("EmptyWidgetsDoNotAppearUnlessYouAreInEditMode", resourceCulture);
            }
        }
        
        internal static string En {
            get {
                return ResourceManager.GetString("En", resourceCulture);
            }
        }
        
        internal static string en029_Name {
            get {
                return ResourceManager.GetString("en029_Name", resourceCulture);
            }
        }
        
        internal static string EnableAlertsModule {
            get {
                return ResourceManager.GetString("EnableAlertsModule", resourceCulture);
            }
        }
        
        internal static string EnableCallLogging {
            get {
                return ResourceManager.GetString("EnableCallLogging", resourceCulture);
            }
        }
        
        internal static string EnableCourtesyCallSubmission {
            get {
                return ResourceManager.GetString("EnableCourtesyCallSubmission", resourceCulture);
            }
        }
        
        internal static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        internal static string EnableDebuggingForAttemptsCompletedSuccessfully {
            get {
                return ResourceManager.GetString("EnableDebuggingForAttemptsCompletedSuccessfully", resourceCulture);
            }
        }
        
        internal static string EnableEditingOfActivityLogEntries {
            get {
                return ResourceManager.GetString("EnableEditingOfActivityLogEntries", resourceCulture);
            }
        }
        
        internal static string EnableGameForAllUsers {
            get {
                return ResourceManager.GetString("EnableGameForAllUsers", resourceCulture);
            }
        }
        
        internal static string EnableKnowledgeManagementModule {
            get {
                return ResourceManager.GetString("EnableKnowledgeManagementModule", resourceCulture);
            }
        }
        
        internal static string EnableLearningManagementIn {
            get {
                return ResourceManager.GetString("EnableLearningManagementIn", resourceCulture);
            }
        }
        
        internal static string EnableLearningManagementInInstructorSite {
            get {
                return ResourceManager.GetString("EnableLearningManagementInInstructorSite", resourceCulture);
            }
        }
        
        internal static string EnableMultipleSessionsForATrainingCourse {
            get {
                return ResourceManager.GetString("EnableMultipleSessionsForATrainingCourse", resourceCulture);
            }
        }
        
        internal static string EnableRatings {
            get {
                return ResourceManager.GetString("EnableRatings", resourceCulture);
            }
        }
        
        internal static string EnableRecentLearningActivityViewInInstructorSite {
            get {
                return ResourceManager.GetString("EnableRecentLearningActivityViewInInstructorSite", resourceCulture);
            }
        }
        
        internal static string EnableRecentLearningActivityViewInLearningCenter {
            get {
                return ResourceManager.GetString("EnableRecentLearningActivityViewInLearningCenter", resourceCulture);
            }
        }
        
        internal static string EnableRecentLearningOpportunityViewInInstructorSite {
            get {
                return ResourceManager.GetString("EnableRecentLearningOpportunityViewInInstructorSite", resourceCulture);
            }
        }
        
        internal static string EnableRecentLearningOpportunityViewInLearningCenter {
            get {
                return ResourceManager.GetString("EnableRecentLearningOpportunityViewInLearningCenter", resourceCulture);
            }
        }
        
        internal static string EnableSelected {
            get {
                return ResourceManager.GetString("EnableSelected", resourceCulture);
            }
        }
        
        internal static string EnableServerModule {
            get {
                return ResourceManager.GetString("EnableServerModule", resourceCulture);
            }
        }
        
        internal static string EnableThisBadge {
            get {
                return ResourceManager.GetString("EnableThisBadge", resourceCulture);
            }
        }
        
        internal static string EnableWorkOrderModule {
            get {
                return ResourceManager.GetString("EnableWorkOrderModule", resourceCulture);
            }
        }
        
        internal static string EnableWorkOrderModuleInSelfService {
            get {
                return ResourceManager.GetString("EnableWorkOrderModuleInSelfService", resourceCulture);
            }
        }
        
        internal static string EnableWorkOrderModuleInBrasaRaDesktop {
            get {
                return ResourceManager.GetString("EnableWorkOrderModuleInBrasaRaDesktop", resourceCulture);
            }
        }
        
        internal static string enAU_Name {
            get {
                return ResourceManager.GetString("enAU_Name", resourceCulture);
            }
        }
        
        internal static string enAU_Name1 {
            get {
                return ResourceManager.GetString("enAU_Name1", resourceCulture);
            }
        }
        
        internal static string enBZ_Name {
            get {
                return ResourceManager.GetString("enBZ_Name", resourceCulture);
            }
        }
        
        internal static string enCA_Name {
            get {
                return ResourceManager.GetString("enCA_Name", resourceCulture);
            }
        }
        
        internal static string enCA_Name1 {
            get {
                return ResourceManager.GetString("enCA_Name1", resourceCulture);
            }
        }
        
        internal static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        internal static string enGB_Name {
            get {
                return ResourceManager.GetString("enGB_Name", resourceCulture);
            }
        }
        
        internal static string enGB_Name1 {
            get {
                return ResourceManager.GetString("enGB_Name1", resourceCulture);
            }
        }
        
        internal static string enIE_Name {
            get {
                return ResourceManager.GetString("enIE_Name", resourceCulture);
            }
        }
        
        internal static string enJM_Name {
            get {
                return ResourceManager.GetString("enJM_Name", resourceCulture);
            }
        }
        
        internal static string ENNotificationCNChangeNotification {
            get {
                return ResourceManager.GetString("ENNotificationCNChangeNotification", resourceCulture);
            }
        }
        
        internal static string enNZ_Name {
            get {
                return ResourceManager.GetString("enNZ_Name", resourceCulture);
            }
        }
        
        internal static string enPH_Name {
            get {
                return ResourceManager.GetString("enPH_Name", resourceCulture);
            }
        }
        
        internal static string Enroll {
            get {
                return ResourceManager.GetString("Enroll", resourceCulture);
            }
        }
        
        internal static string Enrolled {
            get {
                return ResourceManager.GetString("Enrolled", resourceCulture);
            }
        }
        
        internal static string Enrollee {
            get {
                return ResourceManager.GetString("Enrollee", resourceCulture);
            }
        }
        
        internal static string Enrollees {
            get {
                return ResourceManager.GetString("Enrollees", resourceCulture);
            }
        }
        
        internal static string EnrolleesWhoHaveCompletedTheLearningPlan {
            get {
                return ResourceManager.GetString("EnrolleesWhoHaveCompletedTheLearningPlan", resourceCulture);
            }
        }
        
        internal static string EnrolleesWhoHaveNotCompletedTheLearningPlan {
            get {
                return ResourceManager.GetString("EnrolleesWhoHaveNotCompletedTheLearningPlan", resourceCulture);
            }
        }
        
        internal static string EnrollingInALearningPlanCreatesASubscription {
            get {
                return ResourceManager.GetString("EnrollingInALearningPlanCreatesASubscription", resourceCulture);
            }
        }
        
        internal static string EnrollIntoLearningPlans {
            get {
                return ResourceManager.GetString("EnrollIntoLearningPlans", resourceCulture);
            }
        }
        
        internal static string Enrollment {
            get {
                return ResourceManager.GetString("Enrollment", resourceCulture);
            }
        }
        
        internal static string EnrollmentNotice {
            get {
                return ResourceManager.GetString("EnrollmentNotice", resourceCulture);
            }
        }
        
        internal static string EnrollmentReminder {
            get {
                return ResourceManager.GetString("EnrollmentReminder", resourceCulture);
            }
        }
        
        internal static string Enrollments {
            get {
                return ResourceManager.GetString("Enrollments", resourceCulture);
            }
        }
        
        internal static string EnterCommaSeparatedEmailAddresses {
            get {
                return ResourceManager.GetString("EnterCommaSeparatedEmailAddresses", resourceCulture);
            }
        }
        
        internal static string EnterLabelForCustomLinkHere {
            get {
                return ResourceManager.GetString("EnterLabelForCustomLinkHere", resourceCulture);
            }
        }
        
        internal static string EnterNewURL {
            get {
                return ResourceManager.GetString("EnterNewURL", resourceCulture);
            }
        }
        
        internal static string EnterSearchText {
            get {
                return ResourceManager.GetString("EnterSearchText", resourceCulture);
            }
        }
        
        internal static string EnterText {
            get {
                return ResourceManager.GetString("EnterText", resourceCulture);
            }
        }
        
        internal static string EnterYourEmail {
            get {
                return ResourceManager.GetString("EnterYourEmail", resourceCulture);
            }
        }
        
        internal static string enTT_Name {
            get {
                return ResourceManager.GetString("enTT_Name", resourceCulture);
            }
        }
        
        internal static string enUS_Name {
            get {
                return ResourceManager.GetString("enUS_Name", resourceCulture);
            }
        }
        
        internal static string enUS_Name1 {
            get {
                return ResourceManager.GetString("enUS_Name1", resourceCulture);
            }
        }
        
        internal static string enZA_Name {
            get {
                return ResourceManager.GetString("enZA_Name", resourceCulture);
            }
        }
        
        internal static string enZW_Name {
            get {
                return ResourceManager.GetString("enZW_Name", resourceCulture);
            }
        }
        
        internal static string en_Name {
            get {
                return ResourceManager.GetString("en_Name", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string Error1 {
            get {
                return ResourceManager.GetString("Error1", resourceCulture);
            }
        }
        
        internal static string ErrorFeedURLIsInvalid {
            get {
                return ResourceManager.GetString("ErrorFeedURLIsInvalid", resourceCulture);
            }
        }
        
        internal static string ErrorIncorrectOldPassword {
            get {
                return ResourceManager.GetString("ErrorIncorrectOldPassword", resourceCulture);
            }
        }
        
        internal static string ErrorNewPasswordCanNotEqualOldPassword {
            get {
                return ResourceManager.GetString("ErrorNewPasswordCanNotEqualOldPassword", resourceCulture);
            }
        }
        
        internal static string ErrorNewPasswordFailsPasswordStrengthPolicyAsFollows {
            get {
                return ResourceManager.GetString("ErrorNewPasswordFailsPasswordStrengthPolicyAsFollows", resourceCulture);
            }
        }
        
        internal static string ErrorNewPasswordMustEqualConfirmPassword {
            get {
                return ResourceManager.GetString("ErrorNewPasswordMustEqualConfirmPassword", resourceCulture);
            }
        }
        
        internal static string ErrorNoValidParametersWerePassedToThePageExpectingScoOrExited {
            get {
                return ResourceManager.GetString("ErrorNoValidParametersWerePassedToThePageExpectingScoOrExited", resourceCulture);
            }
        }
        
        internal static string ErrorRollingBackRow {
            get {
                return ResourceManager.GetString("ErrorRollingBackRow", resourceCulture);
            }
        }
        
        internal static string Errors {
            get {
                return ResourceManager.GetString("Errors", resourceCulture);
            }
        }
        
        internal static string ErrorUploadedELearningPackageIsNotAValidZipFile {
            get {
                return ResourceManager.GetString("ErrorUploadedELearningPackageIsNotAValidZipFile", resourceCulture);
            }
        }
        
        internal static string esAR_Name {
            get {
                return ResourceManager.GetString("esAR_Name", resourceCulture);
            }
        }
        
        internal static string esBO_Name {
            get {
                return ResourceManager.GetString("esBO_Name", resourceCulture);
            }
        }
        
        internal static string EscalationActions {
            get {
                return ResourceManager.GetString("EscalationActions", resourceCulture);
            }
        }
        
        internal static string EscalationActionsColon {
            get {
                return ResourceManager.GetString("EscalationActionsColon", resourceCulture);
            }
        }
        
        internal static string Escalations {
            get {
                return ResourceManager.GetString("Escalations", resourceCulture);
            }
        }
        
        internal static string Escalations1 {
            get {
                return ResourceManager.GetString("Escalations1", resourceCulture);
            }
        }
        
        internal static string esCL_Name {
            get {
                return ResourceManager.GetString("esCL_Name", resourceCulture);
            }
        }
        
        internal static string esCO_Name {
            get {
                return ResourceManager.GetString("esCO_Name", resourceCulture);
            }
        }
        
        internal static string esCR_Name {
            get {
                return ResourceManager.GetString("esCR_Name", resourceCulture);
            }
        }
        
        internal static string esDO_Name {
            get {
                return ResourceManager.GetString("esDO_Name", resourceCulture);
            }
        }
        
        internal static string esEC_Name {
            get {
                return ResourceManager.GetString("esEC_Name", resourceCulture);
            }
        }
        
        internal static string esES_Name {
            get {
                return ResourceManager.GetString("esES_Name", resourceCulture);
            }
        }
        
        internal static string esGT_Name {
            get {
                return ResourceManager.GetString("esGT_Name", resourceCulture);
            }
        }
        
        internal static string esHN_Name {
            get {
                return ResourceManager.GetString("esHN_Name", resourceCulture);
            }
        }
        
        internal static string esMX_Name {
            get {
                return ResourceManager.GetString("esMX_Name", resourceCulture);
            }
        }
        
        internal static string esNI_Name {
            get {
                return ResourceManager.GetString("esNI_Name", resourceCulture);
            }
        }
        
        internal static string esPA_Name {
            get {
                return ResourceManager.GetString("esPA_Name", resourceCulture);
            }
        }
        
        internal static string esPE_Name {
            get {
                return ResourceManager.GetString("esPE_Name", resourceCulture);
            }
        }
        
        internal static string esPR_Name {
            get {
                return ResourceManager.GetString("esPR_Name", resourceCulture);
            }
        }
        
        internal static string esPY_Name {
            get {
                return ResourceManager.GetString("esPY_Name", resourceCulture);
            }
        }
        
        internal static string esSV_Name {
            get {
                return ResourceManager.GetString("esSV_Name", resourceCulture);
            }
        }
        
        internal static string esUY_Name {
            get {
                return ResourceManager.GetString("esUY_Name", resourceCulture);
            }
        }
        
        internal static string esVE_Name {
            get {
                return ResourceManager.GetString("esVE_Name", resourceCulture);
            }
        }
        
        internal static string es_Name {
            get {
                return ResourceManager.GetString("es_Name", resourceCulture);
            }
        }
        
        internal static string etEE_Name {
            get {
                return ResourceManager.GetString("etEE_Name", resourceCulture);
            }
        }
        
        internal static string et_Name {
            get {
                return ResourceManager.GetString("et_Name", resourceCulture);
            }
        }
        
        internal static string euES_Name {
            get {
                return ResourceManager.GetString("euES_Name", resourceCulture);
            }
        }
        
        internal static string eu_Name {
            get {
                return ResourceManager.GetString("eu_Name", resourceCulture);
            }
        }
        
        internal static string EvaluationSubmissionsFeedback {
            get {
                return ResourceManager.GetString("EvaluationSubmissionsFeedback", resourceCulture);
            }
        }
        
        internal static string Event {
            get {
                return ResourceManager.GetString("Event", resourceCulture);
            }
        }
        
        internal static string Event1 {
            get {
                return ResourceManager.GetString("Event1", resourceCulture);
            }
        }
        
        internal static string EventActivities {
            get {
                return ResourceManager.GetString("EventActivities", resourceCulture);
            }
        }
        
        internal static string EventAttendance {
            get {
                return ResourceManager.GetString("EventAttendance", resourceCulture);
            }
        }
        
        internal static string EventAttendanceDescription {
            get {
                return ResourceManager.GetString("EventAttendanceDescription", resourceCulture);
            }
        }
        
        internal static string EventAttendanceHidden {
            get {
                return ResourceManager.GetString("EventAttendanceHidden", resourceCulture);
            }
        }
        
        internal static string EventAttendanceShown {
            get {
                return ResourceManager.GetString("EventAttendanceShown", resourceCulture);
            }
        }
        
        internal static string EventAudience {
            get {
                return ResourceManager.GetString("EventAudience", resourceCulture);
            }
        }
        
        internal static string EventContact {
            get {
                return ResourceManager.GetString("EventContact", resourceCulture);
            }
        }
        
        internal static string EventCoordinator {
            get {
                return ResourceManager.GetString("EventCoordinator", resourceCulture);
            }
        }
        
        internal static string EventCreations {
            get {
                return ResourceManager.GetString("EventCreations", resourceCulture);
            }
        }
        
        internal static string EventCreationsDescription {
            get {
                return ResourceManager.GetString("EventCreationsDescription", resourceCulture);
            }
        }
        
        internal static string EventCreationsHidden {
            get {
                return ResourceManager.GetString("EventCreationsHidden", resourceCulture);
            }
        }
        
        internal static string EventCreationsShown {
            get {
                return ResourceManager.GetString("EventCreationsShown", resourceCulture);
            }
        }
        
        internal static string EventCreditActivityTypesImportName {
            get {
                return ResourceManager.GetString("EventCreditActivityTypesImportName", resourceCulture);
            }
        }
        
        internal static string EventCreditActivityTypesImportSummary {
            get {
                return ResourceManager.GetString("EventCreditActivityTypesImportSummary", resourceCulture);
            }
        }
        
        internal static string EventDate {
            get {
                return ResourceManager.GetString("EventDate", resourceCulture);
            }
        }
        
        internal static string EventDeleteWarning0 {
            get {
                return ResourceManager.GetString("EventDeleteWarning0", resourceCulture);
            }
        }
        
        internal static string EventDeleteWarning1 {
            get {
                return ResourceManager.GetString("EventDeleteWarning1", resourceCulture);
            }
        }
        
        internal static string EventDeleteWarning2 {
            get {
                return ResourceManager.GetString("EventDeleteWarning2", resourceCulture);
            }
        }
        
        internal static string EventDeleteWarning3 {
            get {
                return ResourceManager.GetString("EventDeleteWarning3", resourceCulture);
            }
        }
        
        internal static string EventDeleteWarning4 {
            get {
                return ResourceManager.GetString("EventDeleteWarning4", resourceCulture);
            }
        }
        
        internal static string EventDeleteWarning5 {
            get {
                return ResourceManager.GetString("EventDeleteWarning5", resourceCulture);
            }
        }
        
        internal static string EventDeleteWarning6 {
            get {
                return ResourceManager.GetString("EventDeleteWarning6", resourceCulture);
            }
        }
    }
}
