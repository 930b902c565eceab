namespace Resources {
    
    
    internal partial class GlobalResources {

        /// <summary>
        ///      Looks up a localized string similar to Are you sure you want to delete this event? Learners who are currently registered for this event will be unregistered..
        /// </summary>
        internal static string EventDeleteWarning7 {
            get {
                return ResourceManager.GetString("EventDeleteWarning7", resourceCulture);
            }
        }

        internal static string EventDeleteWarning8 {
            get {
                return ResourceManager.GetString("EventDeleteWarning8", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Full. 
        /// </summary>
        internal static string EventFull {
            get {
                return ResourceManager.GetString("EventFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Event is referenced in other tables and couldn&apos;t roll back changes..
        /// </summary>
        internal static string EventIsReferencedInOtherTablesCouldNotRollback {
            get {
                return ResourceManager.GetString("EventIsReferencedInOtherTablesCouldNotRollback", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Location.
        /// </summary>
        internal static string EventLocation {
            get {
                return ResourceManager.GetString("EventLocation", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Location &amp; Capacity.
        /// </summary>
        internal static string EventLocationAndCapacity {
            get {
                return ResourceManager.GetString("EventLocationAndCapacity", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to N/A.
        /// </summary>
        internal static string EventNotAvailable {
            get {
                return ResourceManager.GetString("EventNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Location.
        /// </summary>
        internal static string EventProfile {
            get {
                return ResourceManager.GetString("EventProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Registration.
        /// </summary>
        internal static string EventRegistration {
            get {
                return ResourceManager.GetString("EventRegistration", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Displays the current event and event-related session registrations..
        /// </summary>
        internal static string EventRegistrationDescription {
            get {
                return ResourceManager.GetString("EventRegistrationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Registrations Hidden.
        /// </summary>
        internal static string EventRegistrationsHidden {
            get {
                return ResourceManager.GetString("EventRegistrationsHidden", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Registrations Shown.
        /// </summary>
        internal static string EventRegistrationsShown {
            get {
                return ResourceManager.GetString("EventRegistrationsShown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Events.
        /// </summary>
        internal static string Events {
            get {
                return ResourceManager.GetString("Events", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Events and Courses for Agency Credit.
        /// </summary>
        internal static string EventsAndCoursesForAgencyCredit {
            get {
                return ResourceManager.GetString("EventsAndCoursesForAgencyCredit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter events.
        /// </summary>
        internal static string EventsFilter {
            get {
                return ResourceManager.GetString("EventsFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Events For.
        /// </summary>
        internal static string EventsFor {
            get {
                return ResourceManager.GetString("EventsFor", resourceCulture);
            }
        }

        
        /// <summary>
        ///    Looks up a localized string similar to Events Not Visible In Learner Site.
        /// </summary>
        internal static string EventsNotVisibleInLearningSite {
            get {
                return ResourceManager.GetString("EventsNotVisibleInLearningSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Event Visible in Learner Site.
        /// </summary>
        internal static string EventsVisibleInLearningSite {
            get {
                return ResourceManager.GetString("EventsVisibleInLearningSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Events With No Registrants.
        /// </summary>
        internal static string EventsWithNoRegistrants {
            get {
                return ResourceManager.GetString("EventsWithNoRegistrants", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Events With No Seats Available.
        /// </summary>
        internal static string EventsWithNoSeatsAvailable {
            get {
                return ResourceManager.GetString("EventsWithNoSeatsAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Events With Seats Available.
        /// </summary>
        internal static string EventsWithSeatsAvailable {
            get {
                return ResourceManager.GetString("EventsWithSeatsAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event title.
        /// </summary>
        internal static string EventTitle {
            get {
                return ResourceManager.GetString("EventTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Event Type.
        /// </summary>
        internal static string EventType {
            get {
                return ResourceManager.GetString("EventType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event Updates.
        /// </summary>
        internal static string EventUpdates {
            get {
                return ResourceManager.GetString("EventUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Displays current event and event-related session updates..
        /// </summary>
        internal static string EventUpdatesDescription {
            get {
                return ResourceManager.GetString("EventUpdatesDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Updates Hidden.
        /// </summary>
        internal static string EventUpdatesHidden {
            get {
                return ResourceManager.GetString("EventUpdatesHidden", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Event Visibility in the Learning Center.
        /// </summary>
        internal static string EventVisibilityInTheLearningCenter {
            get {
                return ResourceManager.GetString("EventVisibilityInTheLearningCenter", resourceCulture);
            }
        }
        
        
        /// <summary>
        ///   Looks up a localized string similar to Everyone.
        /// </summary>
        internal static string Everyone {
            get {
                return ResourceManager.GetString("Everyone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Everyone.
        /// </summary>
        internal static string EveryoneAudienceName {
            get {
                return ResourceManager.GetString("EveryoneAudienceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Every user who has a valid account in the Learning Center..
        /// </summary>
        internal static string EveryoneAudienceNameDescription {
            get {
                return ResourceManager.GetString("EveryoneAudienceNameDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Everyone&apos;s Activities Hidden.
        /// </summary>
        internal static string EveryonesActivitiesHidden {
            get {
                return ResourceManager.GetString("EveryonesActivitiesHidden", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Everyone&apos;s Activities Shown.
        /// </summary>
        internal static string EveryonesActivitiesShown {
            get {
                return ResourceManager.GetString("EveryonesActivitiesShown", resourceCulture);
            }
        }

        /// <summary>
        ///  Looks up a localized string similar to Every year.
        /// </summary>
        internal static string EveryYear {
            get {
                return ResourceManager.GetString("EveryYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Every {0} Years.
        /// </summary>
        internal static string EveryYears {
            get {
                return ResourceManager.GetString("EveryYears", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to &quot;receiving blank faxes&quot;.
        /// </summary>
        internal static string ExactPhraseExampleReceivingBlankFaxes {
            get {
                return ResourceManager.GetString("ExactPhraseExampleReceivingBlankFaxes", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Examples.
        /// </summary>
        internal static string Examples {
            get {
                return ResourceManager.GetString("Examples", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Dallas TX, Baltimore MD.
        /// </summary>
        internal static string ExamplesDallasTXBaltimoreMD {
            get {
                return ResourceManager.GetString("ExamplesDallasTXBaltimoreMD", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Word, PPT, WIN, KLAP.
        /// </summary>
        internal static string ExamplesWordPPTWINKLAP {
            get {
                return ResourceManager.GetString("ExamplesWordPPTWINKLAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Exceeded max length requirement of {0} characters..
        /// </summary>
        internal static string ExceededMaxLengthRequirementOfCharacters {
            get {
                return ResourceManager.GetString("ExceededMaxLengthRequirementOfCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Excel Printing.
        /// </summary>
        internal static string ExcelPrinting {
            get {
                return ResourceManager.GetString("ExcelPrinting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exclude.
        /// </summary>
        internal static string Exclude {
            get {
                return ResourceManager.GetString("Exclude", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Exclude items which are already mapped.
        /// </summary>
        internal static string ExcludeMappedItems {
            get {
                return ResourceManager.GetString("ExcludeMappedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Exclusions.
        /// </summary>
        internal static string Exclusions {
            get {
                return ResourceManager.GetString("Exclusions", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Execute Search.
        /// </summary>
        internal static string ExecuteSearch {
            get {
                return ResourceManager.GetString("ExecuteSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to The user need not wait for a to be approved by the its manager..
        /// </summary>
        internal static string ExemptFromManagerApproval {
            get {
                return ResourceManager.GetString("ExemptFromManagerApproval", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Existing Registrations.
        /// </summary>
        internal static string ExistingRegistrations {
            get {
                return ResourceManager.GetString("ExistingRegistrations", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Exit to previous screen.
        /// </summary>
        internal static string ExitToPreviousScreen {
            get {
                return ResourceManager.GetString("ExitToPreviousScreen", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Expand.
        /// </summary>
        internal static string Expand {
            get {
                return ResourceManager.GetString("Expand", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Experimental use of Chromium Edge and Chrome browsers..
        /// </summary>
        internal static string ExperimentalUseOfChrome {
            get {
                return ResourceManager.GetString("ExperimentalUseOfChrome", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Expert Search.
        /// </summary>
        internal static string ExpertSearch {
            get {
                return ResourceManager.GetString("ExpertSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Expired Credits Warning!.
        /// </summary>
        internal static string ExpiredCreditsWarning {
            get {
                return ResourceManager.GetString("ExpiredCreditsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Explorer.
        /// </summary>
        internal static string Explorer {
            get {
                return ResourceManager.GetString("Explorer", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Export.
        /// </summary>
        internal static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Export Data.
        /// </summary>
        internal static string ExportData {
            get {
                return ResourceManager.GetString("ExportData", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Export Data To Comma Delimited File.
        /// </summary>
        internal static string ExportDataToCommaDelimitedFile {
            get {
                return ResourceManager.GetString("ExportDataToCommaDelimitedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Export Error Data.
        /// </summary>
        internal static string ExportErrorData {
            get {
                return ResourceManager.GetString("ExportErrorData", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Export To Excel.
        /// </summary>
        internal static string ExportToExcel {
            get {
                return ResourceManager.GetString("ExportToExcel", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to External Agencies synchronized successfully! Please refresh the page to see the changes..
        /// </summary>
        internal static string ExternalAgenciesSynchronizedSuccessfully {
            get {
                return ResourceManager.GetString("ExternalAgenciesSynchronizedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to External agency synchronization failed.
        /// </summary>
        internal static string ExternalAgencySynchronizationFailed {
            get {
                return ResourceManager.GetString("ExternalAgencySynchronizationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        internal static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Farsi (Iran).
        /// </summary>
        internal static string faIR_Name {
            get {
                return ResourceManager.GetString("faIR_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Persian (Iran).
        /// </summary>
        internal static string fa_Name {
            get {
                return ResourceManager.GetString("fa_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to F:.
        /// </summary>
        internal static string FColon {
            get {
                return ResourceManager.GetString("FColon", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Featured Events Widget.
        /// </summary>
        internal static string FeaturedEventsWidget {
            get {
                return ResourceManager.GetString("FeaturedEventsWidget", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to You were assigned this plan. This plan may not be modified..
        /// </summary>
        internal static string FeatureDisabledBecauseYouWereAssignedThisPlan {
            get {
                return ResourceManager.GetString("FeatureDisabledBecauseYouWereAssignedThisPlan", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Featured On-Demand Resources Widget.
        /// </summary>
        internal static string FeaturedOnDemandResourcesWidget {
            get {
                return ResourceManager.GetString("FeaturedOnDemandResourcesWidget", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Featured Learning Plans.
        /// </summary>
        internal static string FeaturedPlansWidget {
            get {
                return ResourceManager.GetString("FeaturedPlansWidget", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Featured Videos Widget.
        /// </summary>
        internal static string FeaturedVideosWidget {
            get {
                return ResourceManager.GetString("FeaturedVideosWidget", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to February.
        /// </summary>
        internal static string February {
            get {
                return ResourceManager.GetString("February", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback.
        /// </summary>
        internal static string Feedback {
            get {
                return ResourceManager.GetString("Feedback", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Comment.
        /// </summary>
        internal static string FeedbackComment {
            get {
                return ResourceManager.GetString("FeedbackComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Date.
        /// </summary>
        internal static string FeedbackDate {
            get {
                return ResourceManager.GetString("FeedbackDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Focus.
        /// </summary>
        internal static string FeedbackFocus {
            get {
                return ResourceManager.GetString("FeedbackFocus", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback for Course.
        /// </summary>
        internal static string FeedbackForCourse {
            get {
                return ResourceManager.GetString("FeedbackForCourse", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback for Instructor.
        /// </summary>
        internal static string FeedbackForInstructor {
            get {
                return ResourceManager.GetString("FeedbackForInstructor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback From {0} provided for {1}.
        /// </summary>
        internal static string FeedbackFrom0ProvidedFor1 {
            get {
                return ResourceManager.GetString("FeedbackFrom0ProvidedFor1", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback History.
        /// </summary>
        internal static string FeedbackHistory {
            get {
                return ResourceManager.GetString("FeedbackHistory", resourceCulture);
            }
        }
        
        internal static string FeedbackInvitationEmailText {
            get {
                return ResourceManager.GetString("FeedbackInvitationEmailText", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback Items.
        /// </summary>
        internal static string FeedbackItems {
            get {
                return ResourceManager.GetString("FeedbackItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Left On {0} At {1}.
        /// </summary>
        internal static string FeedbackLeftOn0At1 {
            get {
                return ResourceManager.GetString("FeedbackLeftOn0At1", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback Moderators.
        /// </summary>
        internal static string FeedbackModerators {
            get {
                return ResourceManager.GetString("FeedbackModerators", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback moderators receive E-mail alerts when a learner supplies feedback..
        /// </summary>
        internal static string FeedbackModeratorsReceiveFeedbackAlerts {
            get {
                return ResourceManager.GetString("FeedbackModeratorsReceiveFeedbackAlerts", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback Provided For.
        /// </summary>
        internal static string FeedbackProvidedFor {
            get {
                return ResourceManager.GetString("FeedbackProvidedFor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback Record.
        /// </summary>
        internal static string FeedbackRecord {
            get {
                return ResourceManager.GetString("FeedbackRecord", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Feedback Records.
        /// </summary>
        internal static string FeedbackRecords {
            get {
                return ResourceManager.GetString("FeedbackRecords", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback System Customization.
        /// </summary>
        internal static string FeedbackSystemCustomization {
            get {
                return ResourceManager.GetString("FeedbackSystemCustomization", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback For: .
        /// </summary>
        internal static string FeedbackTarget {
            get {
                return ResourceManager.GetString("FeedbackTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Feedback Viewer for Elearning event.
        /// </summary>
        internal static string FeedbackViewerForElearning {
            get {
                return ResourceManager.GetString("FeedbackViewerForElearning", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Feedback Viewer for Event.
        /// </summary>
        internal static string FeedbackViewerForEvent {
            get {
                return ResourceManager.GetString("FeedbackViewerForEvent", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to <b>F2:</b> Edit.<br /><b>TAB:</b> Move to next column or grid.<br /><b>Shift+TAB:</b> Move to previous column or grid.<br /><b>Enter:</b> Move down one cell.<br /><b>Shift+Enter:</b> Move up one cell.<br /><b>Type Any Key:</b> Edit cell.<br /><b>CTRL+Home:</b> Move to first editable cell.<br /><b>CTRL+End:</b> Move to last editable cell.<br /><br /><i>The above shortcuts apply to normal operation. During editing, use left/right arrow keys to navigate within cell, first + TAB will return to grid.</i>
        /// </summary>
        internal static string FExcelShortcutKeys {
            get {
                return ResourceManager.GetString("FExcelShortcutKeys", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to F:h.
        /// </summary>
        internal static string FHours {
            get {
                return ResourceManager.GetString("FHours", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Finnish (Finland).
        /// </summary>
        internal static string fiFI_Name {
            get {
                return ResourceManager.GetString("fiFI_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Fifth.
        /// </summary>
        internal static string Fifth {
            get {
                return ResourceManager.GetString("Fifth", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to File.
        /// </summary>
        internal static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to File &amp; Link Views.
        /// </summary>
        internal static string FileAndLinkViews {
            get {
                return ResourceManager.GetString("FileAndLinkViews", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to File &amp; Link Views Hidden.
        /// </summary>
        internal static string FileAndLinkViewsHidden {
            get {
                return ResourceManager.GetString("FileAndLinkViewsHidden", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to File &amp; Link Views Shown.
        /// </summary>
        internal static string FileAndLinkViewsShown {
            get {
                return ResourceManager.GetString("FileAndLinkViewsShown", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to File Attachment.
        /// </summary>
        internal static string FileAttachment {
            get {
                return ResourceManager.GetString("FileAttachment", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to File Attachments.
        /// </summary>
        internal static string FileAttachments {
            get {
                return ResourceManager.GetString("FileAttachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to File is no longer available..
        /// </summary>
        internal static string FileIsNoLongerAvailable {
            get {
                return ResourceManager.GetString("FileIsNoLongerAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to File name.
        /// </summary>
        internal static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to File Not Found.
        /// </summary>
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Files.
        /// </summary>
        internal static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to File Upload.
        /// </summary>
        internal static string FileUpload {
            get {
                return ResourceManager.GetString("FileUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter.
        /// </summary>
        internal static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter Approvals.
        /// </summary>
        internal static string FilterApprovals {
            get {
                return ResourceManager.GetString("FilterApprovals", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter By.
        /// </summary>
        internal static string FilterBy {
            get {
                return ResourceManager.GetString("FilterBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter By Contact.
        /// </summary>
        internal static string FilterByContact {
            get {
                return ResourceManager.GetString("FilterByContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter By Event Type/Location.
        /// </summary>
        internal static string FilterByEventTypeLocation {
            get {
                return ResourceManager.GetString("FilterByEventTypeLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter By Instructor.
        /// </summary>
        internal static string FilterByInstructor {
            get {
                return ResourceManager.GetString("FilterByInstructor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter Courses.
        /// </summary>
        internal static string FilterCourses {
            get {
                return ResourceManager.GetString("FilterCourses", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter Credits.
        /// </summary>
        internal static string FilterCredits {
            get {
                return ResourceManager.GetString("FilterCredits", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter Employees.
        /// </summary>
        internal static string FilterEmployees {
            get {
                return ResourceManager.GetString("FilterEmployees", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Highlight filter terms in new color.
        /// </summary>
        internal static string FilterHighlightColor {
            get {
                return ResourceManager.GetString("FilterHighlightColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Filter Text Color.
        /// </summary>
        internal static string FilterTextColor {
            get {
                return ResourceManager.GetString("FilterTextColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Finalize.
        /// </summary>
        internal static string Finalize {
            get {
                return ResourceManager.GetString("Finalize", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Final Reminder to Instructor and Registrants.
        /// </summary>
        internal static string FinalReminderToInstructorAndRegistrants {
            get {
                return ResourceManager.GetString("FinalReminderToInstructorAndRegistrants", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Financial Hardship.
        /// </summary>
        internal static string FinancialHardship {
            get {
                return ResourceManager.GetString("FinancialHardship", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Find.
        /// </summary>
        internal static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Finding Recently Added Items.
        /// </summary>
        internal static string FindingRecentlyAddedItems {
            get {
                return ResourceManager.GetString("FindingRecentlyAddedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Find Items.
        /// </summary>
        internal static string FindItems {
            get {
                return ResourceManager.GetString("FindItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Find Logged-in Person in Yahoo! Shopping.
        /// </summary>
        internal static string FindLoggedInPersonInYahoo {
            get {
                return ResourceManager.GetString("FindLoggedInPersonInYahoo", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Find People.
        /// </summary>
        internal static string FindPeople {
            get {
                return ResourceManager.GetString("FindPeople", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Find Selected Person In Yahoo! Shopping.
        /// </summary>
        internal static string FindSelectedPersonInYahoo {
            get {
                return ResourceManager.GetString("FindSelectedPersonInYahoo", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Find Users.
        /// </summary>
        internal static string FindUsers {
            get {
                return ResourceManager.GetString("FindUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Finish.
        /// </summary>
        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Finished Assigning Plans.
        /// </summary>
        internal static string FinishedAssigningPlans {
            get {
                return ResourceManager.GetString("FinishedAssigningPlans", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Finished Copying the Plan.
        /// </summary>
        internal static string FinishedCopyingThePlan {
            get {
                return ResourceManager.GetString("FinishedCopyingThePlan", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Finished Creating Plans.
        /// </summary>
        internal static string FinishedCreatingPlans {
            get {
                return ResourceManager.GetString("FinishedCreatingPlans", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Finished Editing Plans.
        /// </summary>
        internal static string FinishedEditingPlans {
            get {
                return ResourceManager.GetString("FinishedEditingPlans", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to First.
        /// </summary>
        internal static string First {
            get {
                return ResourceManager.GetString("First", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to First Name.
        /// </summary>
        internal static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to First Name of the Recipient.
        /// </summary>
        internal static string FirstNameOfTheRecipient {
            get {
                return ResourceManager.GetString("FirstNameOfTheRecipient", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Five-day.
        /// </summary>
        internal static string FiveDay {
            get {
                return ResourceManager.GetString("FiveDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Five Stars.
        /// </summary>
        internal static string FiveStars {
            get {
                return ResourceManager.GetString("FiveStars", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Fixed Date.
        /// </summary>
        internal static string FixedDate {
            get {
                return ResourceManager.GetString("FixedDate", resourceCulture);
            }
        }
        
        internal static string fi_Name {
            get {
                return ResourceManager.GetString("fi_Name", resourceCulture);
            }
        }
                
        /// <summary>
        ///    Looks up a localized string similar to Flag As Appropriate.
        /// </summary>
        internal static string FlagAsAppropriate {
            get {
                return ResourceManager.GetString("FlagAsAppropriate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Flag As Inappropriate.
        /// </summary>
        internal static string FlagAsInappropriate {
            get {
                return ResourceManager.GetString("FlagAsInappropriate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Flagging this feedback as inappropriate.
        /// </summary>
        internal static string FlaggingThisFeedbackAsInappropriate {
            get {
                return ResourceManager.GetString("FlaggingThisFeedbackAsInappropriate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Flip The Switch.
        /// </summary>
        internal static string FlipTheSwitch {
            get {
                return ResourceManager.GetString("FlipTheSwitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (Other).
        /// </summary>
        internal static string foFO_Name {
            get {
                return ResourceManager.GetString("foFO_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For &lt;b&gt;Course&lt;/b&gt;.
        /// </summary>
        internal static string For {
            get {
                return ResourceManager.GetString("For", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Force All Users to Review their Memberships at Next Login.
        /// </summary>
        internal static string ForceAllUsersToReviewTheirMembershipsAtNextLogin {
            get {
                return ResourceManager.GetString("ForceAllUsersToReviewTheirMembershipsAtNextLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Force Audience Review.
        /// </summary>
        internal static string ForceAudienceReview {
            get {
                return ResourceManager.GetString("ForceAudienceReview", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Force Prerequisite Compliance for All Courses?.
        /// </summary>
        internal static string ForcePrerequisiteComplianceForAllCourses {
            get {
                return ResourceManager.GetString("ForcePrerequisiteComplianceForAllCourses", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For &apos;Classroom Training&apos; event:.
        /// </summary>
        internal static string ForClassroomTrainingEvent {
            get {
                return ResourceManager.GetString("ForClassroomTrainingEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For &apos;Classroom training&apos; event:.
        /// </summary>
        internal static string ForClassroomTrainingEvent1 {
            get {
                return ResourceManager.GetString("ForClassroomTrainingEvent1", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For deadline reminders, use the following message template:.
        /// </summary>
        internal static string ForDeadlineRemindersUseTheFollowingMessageTemplate {
            get {
                return ResourceManager.GetString("ForDeadlineRemindersUseTheFollowingMessageTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For events that were at least.
        /// </summary>
        internal static string ForEventsThatWereAtLeast {
            get {
                return ResourceManager.GetString("ForEventsThatWereAtLeast", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For &lt;b&gt;Incomplete Learning Plan&lt;/b&gt; Reminders.
        /// </summary>
        internal static string ForIncompleteLearningPlanReminders {
            get {
                return ResourceManager.GetString("ForIncompleteLearningPlanReminders", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Format.
        /// </summary>
        internal static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For &apos;Online training&apos; event:.
        /// </summary>
        internal static string ForOnlineTrainingEvent {
            get {
                return ResourceManager.GetString("ForOnlineTrainingEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For Scheduled Events.
        /// </summary>
        internal static string ForScheduledEvents {
            get {
                return ResourceManager.GetString("ForScheduledEvents", resourceCulture);
            }
        }
        
        internal static string ForX {
            get {
                return ResourceManager.GetString("ForX", resourceCulture);
            }
        }
        
        internal static string ForXMinusY {
            get {
                return ResourceManager.GetString("ForXMinusY", resourceCulture);
            }
        }
                
        /// <summary>
        ///    Looks up a localized string similar to Four or More Stars.
        /// </summary>
        internal static string FourOrMoreStars {
            get {
                return ResourceManager.GetString("FourOrMoreStars", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Fourth.
        /// </summary>
        internal static string Fourth {
            get {
                return ResourceManager.GetString("Fourth", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to fo (Other).
        /// </summary>
        internal static string fo_Name {
            get {
                return ResourceManager.GetString("fo_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (Belgium).
        /// </summary>
        internal static string frBE_Name {
            get {
                return ResourceManager.GetString("frBE_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (Canada).
        /// </summary>
        internal static string frCA_Name {
            get {
                return ResourceManager.GetString("frCA_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (Canada).
        /// </summary>
        internal static string frCA_Name1 {
            get {
                return ResourceManager.GetString("frCA_Name1", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (Switzerland).
        /// </summary>
        internal static string frCH_Name {
            get {
                return ResourceManager.GetString("frCH_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (France).
        /// </summary>
        internal static string frFR_Name {
            get {
                return ResourceManager.GetString("frFR_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Fri.
        /// </summary>
        internal static string Fri {
            get {
                return ResourceManager.GetString("Fri", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Friday.
        /// </summary>
        internal static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (Luxembourg).
        /// </summary>
        internal static string frLU_Name {
            get {
                return ResourceManager.GetString("frLU_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to French (Monaco).
        /// </summary>
        internal static string frMC_Name {
            get {
                return ResourceManager.GetString("frMC_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to From &lt;b&gt;distance learn. educ. web&lt;/b&gt;.
        /// </summary>
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to From:.
        /// </summary>
        internal static string FromColon {
            get {
                return ResourceManager.GetString("FromColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to From Legacy to Current.
        /// </summary>
        internal static string FromLegacyToCurrent {
            get {
                return ResourceManager.GetString("FromLegacyToCurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to from.
        /// </summary>
        internal static string FromLowerCase {
            get {
                return ResourceManager.GetString("FromLowerCase", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to French.
        /// </summary>
        internal static string fr_Name {
            get {
                return ResourceManager.GetString("fr_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Full.
        /// </summary>
        internal static string Full {
            get {
                return ResourceManager.GetString("Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Full Events.
        /// </summary>
        internal static string FullEvents {
            get {
                return ResourceManager.GetString("FullEvents", resourceCulture);
            }
        }
               
        /// <summary>
        ///    Looks up a localized string similar to Full Text Indexer.
        /// </summary>
        internal static string FullTextIndexer {
            get {
                return ResourceManager.GetString("FullTextIndexer", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Future Calendar Event.
        /// </summary>
        internal static string FutureCalendarEvent {
            get {
                return ResourceManager.GetString("FutureCalendarEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Future Calendar Events.
        /// </summary>
        internal static string FutureCalendarEvents {
            get {
                return ResourceManager.GetString("FutureCalendarEvents", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Upcoming Event Registration.
        /// </summary>
        internal static string FutureEventRegistration {
            get {
                return ResourceManager.GetString("FutureEventRegistration", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Upcoming Event Registrations.
        /// </summary>
        internal static string FutureEventRegistrations {
            get {
                return ResourceManager.GetString("FutureEventRegistrations", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Future Events.
        /// </summary>
        internal static string FutureEvents {
            get {
                return ResourceManager.GetString("FutureEvents", resourceCulture);
            }
        }

        /// <summary>
        ///    Looks up a localized string similar to Game Reset.
        /// </summary>
        internal static string GameReset {
            get {
                return ResourceManager.GetString("GameReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Game Settings.
        /// </summary>
        internal static string GameSettings {
            get {
                return ResourceManager.GetString("GameSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Game Testing.
        /// </summary>
        internal static string GameTesting {
            get {
                return ResourceManager.GetString("GameTesting", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Gave {0} of 5 stars.
        /// </summary>
        internal static string Gave0Of5Stars {
            get {
                return ResourceManager.GetString("Gave0Of5Stars", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Gave {0} of 5 stars as an instructor.
        /// </summary>
        internal static string Gave0Of5StarsAsAnInstructor {
            get {
                return ResourceManager.GetString("Gave0Of5StarsAsAnInstructor", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to General.
        /// </summary>
        internal static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to General Feedback Options.
        /// </summary>
        internal static string GeneralFeedbackOptions {
            get {
                return ResourceManager.GetString("GeneralFeedbackOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to General Options.
        /// </summary>
        internal static string GeneralOptions {
            get {
                return ResourceManager.GetString("GeneralOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to General Settings.
        /// </summary>
        internal static string GeneralSettings {
            get {
                return ResourceManager.GetString("GeneralSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Get An Overview Of Recent Activities.
        /// </summary>
        internal static string GetAnOverviewOfRecentActivities {
            get {
                return ResourceManager.GetString("GetAnOverviewOfRecentActivities", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Get Help.
        /// </summary>
        internal static string GetHelp {
            get {
                return ResourceManager.GetString("GetHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Get Import Template.
        /// </summary>
        internal static string GetImportTemplate {
            get {
                return ResourceManager.GetString("GetImportTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Get Link.
        /// </summary>
        internal static string GetLink {
            get {
                return ResourceManager.GetString("GetLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Get Link to Latest Visible Version.
        /// </summary>
        internal static string GetLinkToLatestVisibleVersion {
            get {
                return ResourceManager.GetString("GetLinkToLatestVisibleVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Get Template File.
        /// </summary>
        internal static string GetTemplateFile {
            get {
                return ResourceManager.GetString("GetTemplateFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Give Praise.
        /// </summary>
        internal static string GivePraise {
            get {
                return ResourceManager.GetString("GivePraise", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Galician (Galicia).
        /// </summary>
        internal static string glES_Name {
            get {
                return ResourceManager.GetString("glES_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Global and local contacts can be assigned to this department (wi....
        /// </summary>
        internal static string GlobalAndLocalContactsCanBeAssignedToThisDepartmentWi {
            get {
                return ResourceManager.GetString("GlobalAndLocalContactsCanBeAssignedToThisDepartmentWi", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Global Department Contact.
        /// </summary>
        internal static string GlobalDepartmentContact {
            get {
                return ResourceManager.GetString("GlobalDepartmentContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Global Feedback Moderator.
        /// </summary>
        internal static string GlobalFeedbackModerator {
            get {
                return ResourceManager.GetString("GlobalFeedbackModerator", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Global Reply Address.
        /// </summary>
        internal static string GlobalReplyAddress {
            get {
                return ResourceManager.GetString("GlobalReplyAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Global Settings.
        /// </summary>
        internal static string GlobalSettings {
            get {
                return ResourceManager.GetString("GlobalSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Global Training Contact (GTC).
        /// </summary>
        internal static string GlobalTrainingContactGTC {
            get {
                return ResourceManager.GetString("GlobalTrainingContactGTC", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Galician.
        /// </summary>
        internal static string gl_Name {
            get {
                return ResourceManager.GetString("gl_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Good News!.
        /// </summary>
        internal static string GoodNews {
            get {
                return ResourceManager.GetString("GoodNews", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Go to Learning Center.
        /// </summary>
        internal static string GoToLearningCenter {
            get {
                return ResourceManager.GetString("GoToLearningCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Go To Learning Site After Logging In.
        /// </summary>
        internal static string GoToLearningSiteAfterLoggingIn {
            get {
                return ResourceManager.GetString("GoToLearningSiteAfterLoggingIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Go to next month.
        /// </summary>
        internal static string GoToNextMonth {
            get {
                return ResourceManager.GetString("GoToNextMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Go to previous month.
        /// </summary>
        internal static string GoToPreviousMonth {
            get {
                return ResourceManager.GetString("GoToPreviousMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to &lt;b&gt;&lt;span class=&quot;text-computer&quot;&gt;computer management&lt;/span&gt;&lt;/b&gt;.
        /// </summary>
        internal static string GoToSpanClassTextComputerComputerManagementspan {
            get {
                return ResourceManager.GetString("GoToSpanClassTextComputerComputerManagementspan", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Go to today.
        /// </summary>
        internal static string GoToToday {
            get {
                return ResourceManager.GetString("GoToToday", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Graduated.
        /// </summary>
        internal static string Graduated {
            get {
                return ResourceManager.GetString("Graduated", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Graduates.
        /// </summary>
        internal static string Graduates {
            get {
                return ResourceManager.GetString("Graduates", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Graduate Status.
        /// </summary>
        internal static string GraduateStatus {
            get {
                return ResourceManager.GetString("GraduateStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Grant.
        /// </summary>
        internal static string Grant {
            get {
                return ResourceManager.GetString("Grant", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Granted On.
        /// </summary>
        internal static string GrantedOn {
            get {
                return ResourceManager.GetString("GrantedOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Grants.
        /// </summary>
        internal static string Grants {
            get {
                return ResourceManager.GetString("Grants", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Grid.
        /// </summary>
        internal static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Group.
        /// </summary>
        internal static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Group By Course.
        /// </summary>
        internal static string GroupByCourse {
            get {
                return ResourceManager.GetString("GroupByCourse", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Group By Date.
        /// </summary>
        internal static string GroupByDate {
            get {
                return ResourceManager.GetString("GroupByDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Team Learning Plan.
        /// </summary>
        internal static string GroupLearningPlan {
            get {
                return ResourceManager.GetString("GroupLearningPlan", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Group Plan.
        /// </summary>
        internal static string GroupPlan {
            get {
                return ResourceManager.GetString("GroupPlan", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Group Plans.
        /// </summary>
        internal static string GroupPlans {
            get {
                return ResourceManager.GetString("GroupPlans", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to GroupWise: Send Notifications instead of Meeting Requests.
        /// </summary>
        internal static string GroupWiseSendNotificationsInsteadOfMeetingRequests {
            get {
                return ResourceManager.GetString("GroupWiseSendNotificationsInsteadOfMeetingRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Gujarati (India).
        /// </summary>
        internal static string guIN_Name {
            get {
                return ResourceManager.GetString("guIN_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gujarati.
        /// </summary>
        internal static string gu_Name {
            get {
                return ResourceManager.GetString("gu_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to has been designed for screen resolutions of {0}x{1} or higher..
        /// </summary>
        internal static string HasBeenDesignedForScreenResolutionsOfXXXByYYYOrHi {
            get {
                return ResourceManager.GetString("HasBeenDesignedForScreenResolutionsOfXXXByYYYOrHi", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to Has No Credit Requirements?.
        /// </summary>
        internal static string HasNoCreditRequirements {
            get {
                return ResourceManager.GetString("HasNoCreditRequirements", resourceCulture);
            }
        }
    }
}
