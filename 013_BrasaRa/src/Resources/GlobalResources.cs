/*
 * Exposes localized text as read-only static string properties, one per entry name, inside the
 * Resources namespace. Each getter calls ResourceManager.GetString with a key written as a string
 * literal that matches the property's own name, and passes resourceCulture as the culture to look
 * it up for. Nothing is stored in this class: every read repeats the lookup, so the text a caller
 * gets depends on the value of resourceCulture at the moment of the read. The properties share
 * only ResourceManager and resourceCulture, need no call order among themselves, and are internal,
 * so only code in the same assembly can reference them.
 */
namespace Resources {
    internal partial class GlobalResources {
        
        /// <summary>
        /// Read-only because only a getter is declared; callers cannot assign text here and must
        /// change the resource entry itself to change what is shown.
        /// </summary>
        internal static string BrowseRecentlyEditedWorkOrders {
            get {
                // The literal passed here, not the property name, decides which entry is fetched,
                // so renaming the property alone keeps the lookup working, while editing the
                // literal points it at a different entry or at none, and the compiler cannot catch
                // that mismatch.
                return ResourceManager.GetString("BrowseRecentlyEditedWorkOrders", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate key from BrowseRecentlyEditedWorkOrders above; the two share a prefix but are
        /// fetched by independent lookups, so editing one entry never affects the other.
        /// </summary>
        internal static string BrowseRecentWorkOrders {
            get {
                // Passing resourceCulture on every call means a caller that changes it between two
                // reads gets text for the new culture on the second read, with nothing cached from
                // the first.
                return ResourceManager.GetString("BrowseRecentWorkOrders", resourceCulture);
            }
        }
        
        /// <summary>
        /// The long key is used exactly as spelled, including its leading capital B, so any entry
        /// added for it must carry that same name character for character.
        /// </summary>
        internal static string BTheTrainingCourseAssociatedWithThisTrainingEventHasB {
            get {
                // Like every getter here, this performs a fresh lookup on each access; code that
                // shows the same text many times in a loop can read it once into a local to avoid
                // repeating the lookup.
                return ResourceManager.GetString("BTheTrainingCourseAssociatedWithThisTrainingEventHasB", resourceCulture);
            }
        }
        
        /// <summary>
        /// The name starts with a lowercase letter and the key literal keeps that spelling, so the
        /// entry name must keep the lowercase btn prefix to be found.
        /// </summary>
        internal static string btnCopyAudienceEmailAddressesToClipboardMessage {
            get {
                return ResourceManager.GetString("btnCopyAudienceEmailAddressesToClipboardMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each property wraps exactly one key; there is no formatting or combining of entries in
        /// this class, so any placeholders inside the text are left for the caller to fill.
        /// </summary>
        internal static string BulkCourseDelete {
            get {
                return ResourceManager.GetString("BulkCourseDelete", resourceCulture);
            }
        }
        
        /// <summary>
        /// BusinessPhone and BusPhone below are two distinct keys; callers choose which one to
        /// show, and changing the text of one has no effect on the other.
        /// </summary>
        internal static string BusinessPhone {
            get {
                return ResourceManager.GetString("BusinessPhone", resourceCulture);
            }
        }
        
        /// <summary>
        /// Shorter key of the pair with BusinessPhone, fetched with its own GetString call.
        /// </summary>
        internal static string BusPhone {
            get {
                return ResourceManager.GetString("BusPhone", resourceCulture);
            }
        }
        
        /// <summary>
        /// The By-prefixed properties from here to ByBrasaRaTeam follow one pattern: name, key
        /// literal and culture argument, with no shared state beyond ResourceManager and
        /// resourceCulture.
        /// </summary>
        internal static string ByCourse {
            get {
                return ResourceManager.GetString("ByCourse", resourceCulture);
            }
        }
        
        /// <summary>
        /// Independent of ByCourse; the properties can be read in any order and any number of times
        /// because none of them changes anything.
        /// </summary>
        internal static string ByDepartment {
            get {
                return ResourceManager.GetString("ByDepartment", resourceCulture);
            }
        }
        
        internal static string ByJobTitle {
            get {
                return ResourceManager.GetString("ByJobTitle", resourceCulture);
            }
        }
        
        internal static string ByLocation {
            get {
                return ResourceManager.GetString("ByLocation", resourceCulture);
            }
        }
        
        internal static string BySection {
            get {
                return ResourceManager.GetString("BySection", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key includes BrasaRa as spelled, so it matches only an entry with that exact name.
        /// </summary>
        internal static string ByBrasaRaTeam {
            get {
                return ResourceManager.GetString("ByBrasaRaTeam", resourceCulture);
            }
        }
        
        /// <summary>
        /// The underscore is part of the key; caES_Name and ca_Name further down are two separate
        /// entries and each is fetched only by its own property.
        /// </summary>
        internal static string caES_Name {
            get {
                // The culture passed is resourceCulture, not a culture derived from the key, so
                // the returned text follows resourceCulture regardless of this entry's name.
                return ResourceManager.GetString("caES_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// Calendar and the Calendar-prefixed properties that follow each map to their own entry;
        /// the shared prefix implies no grouping in how they are looked up.
        /// </summary>
        internal static string Calendar {
            get {
                return ResourceManager.GetString("Calendar", resourceCulture);
            }
        }
        
        internal static string CalendarEvent {
            get {
                return ResourceManager.GetString("CalendarEvent", resourceCulture);
            }
        }
        
        /// <summary>
        /// Singular and plural forms, CalendarEventContactType and CalendarEventContactTypes, are
        /// different keys, so each form needs its own entry.
        /// </summary>
        internal static string CalendarEventContactType {
            get {
                return ResourceManager.GetString("CalendarEventContactType", resourceCulture);
            }
        }
        
        internal static string CalendarEventContactTypes {
            get {
                return ResourceManager.GetString("CalendarEventContactTypes", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ImportName and ImportSummary pairs in this file are read through separate
        /// properties; a caller that shows both makes two lookups.
        /// </summary>
        internal static string CalendarEventImportName {
            get {
                return ResourceManager.GetString("CalendarEventImportName", resourceCulture);
            }
        }
        
        internal static string CalendarEventImportSummary {
            get {
                return ResourceManager.GetString("CalendarEventImportSummary", resourceCulture);
            }
        }
        
        internal static string CalendarEventInvitationAndMessageTemplates {
            get {
                return ResourceManager.GetString("CalendarEventInvitationAndMessageTemplates", resourceCulture);
            }
        }
        
        internal static string CalendarEventRemoteExtensions {
            get {
                return ResourceManager.GetString("CalendarEventRemoteExtensions", resourceCulture);
            }
        }
        
        internal static string CalendarEvents {
            get {
                return ResourceManager.GetString("CalendarEvents", resourceCulture);
            }
        }
        
        /// <summary>
        /// The XML suffix is kept in capitals in the key, so the entry name must use the same
        /// capitals to match it character for character.
        /// </summary>
        internal static string CalendarEventSchedulerXML {
            get {
                return ResourceManager.GetString("CalendarEventSchedulerXML", resourceCulture);
            }
        }
        
        internal static string CalendarEventTitle {
            get {
                return ResourceManager.GetString("CalendarEventTitle", resourceCulture);
            }
        }
        
        internal static string CalendarIntegration {
            get {
                return ResourceManager.GetString("CalendarIntegration", resourceCulture);
            }
        }
        
        internal static string CalendarItemType {
            get {
                return ResourceManager.GetString("CalendarItemType", resourceCulture);
            }
        }
        
        internal static string CalendarYear {
            get {
                return ResourceManager.GetString("CalendarYear", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cancel is one of several short, general keys here; every caller that reads it gets the
        /// same entry, so editing that entry changes its text at every use.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string CancelAudienceReview {
            get {
                return ResourceManager.GetString("CancelAudienceReview", resourceCulture);
            }
        }
        
        /// <summary>
        /// CancelForcedAudienceReview and CancelAudienceReview above differ only by the word Forced
        /// and are fetched independently.
        /// </summary>
        internal static string CancelForcedAudienceReview {
            get {
                return ResourceManager.GetString("CancelForcedAudienceReview", resourceCulture);
            }
        }
        
        internal static string Cancelled {
            get {
                return ResourceManager.GetString("Cancelled", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cancelled and CancelledByUser are distinct keys; reading one never falls back to the
        /// other, because each getter passes only its own literal.
        /// </summary>
        internal static string CancelledByUser {
            get {
                return ResourceManager.GetString("CancelledByUser", resourceCulture);
            }
        }
        
        internal static string CancelRegistration {
            get {
                return ResourceManager.GetString("CancelRegistration", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Tooltip suffix is part of the key name only; the getter treats this entry the same
        /// as every other string.
        /// </summary>
        internal static string CancelTooltip {
            get {
                return ResourceManager.GetString("CancelTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cannot and CanNot in the next key are spelled differently, and each literal keeps its
        /// own spelling, so an entry must match that spelling to be found.
        /// </summary>
        internal static string CannotBeLessThanTheSelfStudyLimit {
            get {
                return ResourceManager.GetString("CannotBeLessThanTheSelfStudyLimit", resourceCulture);
            }
        }

        /// <summary>
        /// Keeps the capital N from the property name, distinct from the spelling used by
        /// CannotBeLessThanTheSelfStudyLimit and CannotFinalizeBeforeEventStart.
        /// </summary>
        internal static string CanNotExceedNumberOfRequiredCredits {
            get {
                return ResourceManager.GetString("CanNotExceedNumberOfRequiredCredits", resourceCulture);
            }
        }
        
        internal static string CannotFinalizeBeforeEventStart {
            get {
                return ResourceManager.GetString("CannotFinalizeBeforeEventStart", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns text only; despite the name, no flag or boolean decision is made here, since the
        /// property type is string.
        /// </summary>
        internal static string CanRollback {
            get {
                return ResourceManager.GetString("CanRollback", resourceCulture);
            }
        }
        
        internal static string CantAccessYourAccount {
            get {
                return ResourceManager.GetString("CantAccessYourAccount", resourceCulture);
            }
        }
        
        internal static string Capacity {
            get {
                return ResourceManager.GetString("Capacity", resourceCulture);
            }
        }
        
        /// <summary>
        /// CarryOver and CarryOverLimit are separate entries, each with its own GetString call.
        /// </summary>
        internal static string CarryOver {
            get {
                return ResourceManager.GetString("CarryOver", resourceCulture);
            }
        }
        
        internal static string CarryOverLimit {
            get {
                return ResourceManager.GetString("CarryOverLimit", resourceCulture);
            }
        }
        
        internal static string CaseSensitive {
            get {
                return ResourceManager.GetString("CaseSensitive", resourceCulture);
            }
        }
        
        internal static string Catalog {
            get {
                return ResourceManager.GetString("Catalog", resourceCulture);
            }
        }
        
        /// <summary>
        /// Catalog, Catalogs and CatalogText are three keys sharing a prefix; a typo that dropped
        /// the trailing letter from one literal would fetch a neighbouring entry instead of
        /// failing.
        /// </summary>
        internal static string Catalogs {
            get {
                return ResourceManager.GetString("Catalogs", resourceCulture);
            }
        }
        
        internal static string CatalogText {
            get {
                return ResourceManager.GetString("CatalogText", resourceCulture);
            }
        }
        
        internal static string Categories {
            get {
                return ResourceManager.GetString("Categories", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sibling of caES_Name; the two keys differ only by the letters between ca and the
        /// underscore.
        /// </summary>
        internal static string ca_Name {
            get {
                return ResourceManager.GetString("ca_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// CC, CCColon and CColon are distinct keys that differ by a single letter, so an edited
        /// literal can match the wrong entry without any error and still return text.
        /// </summary>
        internal static string CC {
            get {
                return ResourceManager.GetString("CC", resourceCulture);
            }
        }
        
        internal static string CCAssignedRepTeam {
            get {
                return ResourceManager.GetString("CCAssignedRepTeam", resourceCulture);
            }
        }
        
        /// <summary>
        /// Two capital Cs before Colon; compare CColon further down, which has one.
        /// </summary>
        internal static string CCColon {
            get {
                return ResourceManager.GetString("CCColon", resourceCulture);
            }
        }
        
        internal static string CCCreatorByDefault {
            get {
                return ResourceManager.GetString("CCCreatorByDefault", resourceCulture);
            }
        }
        
        internal static string CCCustomerByDefault {
            get {
                return ResourceManager.GetString("CCCustomerByDefault", resourceCulture);
            }
        }
        
        internal static string CCManager {
            get {
                return ResourceManager.GetString("CCManager", resourceCulture);
            }
        }
        
        /// <summary>
        /// One capital C before Colon; reading this property never returns the CCColon entry.
        /// </summary>
        internal static string CColon {
            get {
                return ResourceManager.GetString("CColon", resourceCulture);
            }
        }
        
        /// <summary>
        /// CcTheManager uses a lowercase c in its second letter, unlike CCManager above, and the
        /// literal preserves that.
        /// </summary>
        internal static string CcTheManager {
            get {
                return ResourceManager.GetString("CcTheManager", resourceCulture);
            }
        }
        
        internal static string Cell {
            get {
                return ResourceManager.GetString("Cell", resourceCulture);
            }
        }
        
        /// <summary>
        /// The trailing digit is part of the key, so Cell and Cell1 are separate entries; the digit
        /// carries no index or count in this code.
        /// </summary>
        internal static string Cell1 {
            get {
                return ResourceManager.GetString("Cell1", resourceCulture);
            }
        }
        
        /// <summary>
        /// The CEMSynch properties share a prefix with CEM_DuplicateCourseWarning below, but that
        /// one has an underscore, so its key differs in more than the suffix.
        /// </summary>
        internal static string CEMSynch {
            get {
                return ResourceManager.GetString("CEMSynch", resourceCulture);
            }
        }
        
        internal static string CEMSynchDescription {
            get {
                return ResourceManager.GetString("CEMSynchDescription", resourceCulture);
            }
        }
        
        internal static string CEMSynchFullDescription {
            get {
                return ResourceManager.GetString("CEMSynchFullDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The underscore after CEM is kept in the key exactly as in the property name.
        /// </summary>
        internal static string CEM_DuplicateCourseWarning {
            get {
                return ResourceManager.GetString("CEM_DuplicateCourseWarning", resourceCulture);
            }
        }
        
        internal static string Center {
            get {
                return ResourceManager.GetString("Center", resourceCulture);
            }
        }
        
        internal static string CenteredTitles {
            get {
                return ResourceManager.GetString("CenteredTitles", resourceCulture);
            }
        }
        
        internal static string Centers {
            get {
                return ResourceManager.GetString("Centers", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each Certificate-prefixed property reads its own entry; none depends on another having
        /// been read first.
        /// </summary>
        internal static string CertificateOfCompletion {
            get {
                return ResourceManager.GetString("CertificateOfCompletion", resourceCulture);
            }
        }
        
        internal static string CertificateOptions {
            get {
                return ResourceManager.GetString("CertificateOptions", resourceCulture);
            }
        }
        
        internal static string CertificationNumberStyle {
            get {
                return ResourceManager.GetString("CertificationNumberStyle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fetched like every other entry; the name is used only as the key string.
        /// </summary>
        internal static string CExcel {
            get {
                return ResourceManager.GetString("CExcel", resourceCulture);
            }
        }
        
        internal static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Change-prefixed keys from here through ChangeYourPreferences are unrelated lookups
        /// sharing only a naming prefix.
        /// </summary>
        internal static string ChangeFirstDayOfYear {
            get {
                return ResourceManager.GetString("ChangeFirstDayOfYear", resourceCulture);
            }
        }
        
        internal static string ChangeNotice {
            get {
                return ResourceManager.GetString("ChangeNotice", resourceCulture);
            }
        }
        
        internal static string ChangePlanDeadline {
            get {
                return ResourceManager.GetString("ChangePlanDeadline", resourceCulture);
            }
        }
        
        internal static string ChangePlanStartDate {
            get {
                return ResourceManager.GetString("ChangePlanStartDate", resourceCulture);
            }
        }
        
        internal static string ChangePropertiesForMultipleUsersAtTheSameTime {
            get {
                return ResourceManager.GetString("ChangePropertiesForMultipleUsersAtTheSameTime", resourceCulture);
            }
        }
        
        internal static string ChangeTheContentDisplayedAtTheTopOfTheHomePage {
            get {
                return ResourceManager.GetString("ChangeTheContentDisplayedAtTheTopOfTheHomePage", resourceCulture);
            }
        }
        
        /// <summary>
        /// ChangeYourPassword here and ClickToChangeYourPassword further down are different keys;
        /// callers get different entries depending on which property they read.
        /// </summary>
        internal static string ChangeYourPassword {
            get {
                return ResourceManager.GetString("ChangeYourPassword", resourceCulture);
            }
        }
        
        internal static string ChangeYourPreferences {
            get {
                return ResourceManager.GetString("ChangeYourPreferences", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends at From, so the entry holds only that much; any policy names a caller shows
        /// after it are supplied by the caller, not by this getter.
        /// </summary>
        internal static string ChangingTheElearningApprovalPolicyFrom {
            get {
                return ResourceManager.GetString("ChangingTheElearningApprovalPolicyFrom", resourceCulture);
            }
        }
        
        internal static string ChangingTheTrainingEventApprovalPolicyFrom {
            get {
                return ResourceManager.GetString("ChangingTheTrainingEventApprovalPolicyFrom", resourceCulture);
            }
        }
        
        internal static string CheckingForConflicts {
            get {
                return ResourceManager.GetString("CheckingForConflicts", resourceCulture);
            }
        }
        
        internal static string CheckThisBoxToIndicateThatYouWish {
            get {
                return ResourceManager.GetString("CheckThisBoxToIndicateThatYouWish", resourceCulture);
            }
        }
        
        internal static string CheckYourInboxAndSpamFolderForAMessageLikeThis {
            get {
                return ResourceManager.GetString("CheckYourInboxAndSpamFolderForAMessageLikeThis", resourceCulture);
            }
        }
        
        /// <summary>
        /// Choose, ChooseAMessageType and ChooseASearchType are independent; reading one does not
        /// load or cache the others.
        /// </summary>
        internal static string Choose {
            get {
                return ResourceManager.GetString("Choose", resourceCulture);
            }
        }
        
        internal static string ChooseAMessageType {
            get {
                return ResourceManager.GetString("ChooseAMessageType", resourceCulture);
            }
        }
        
        internal static string ChooseASearchType {
            get {
                return ResourceManager.GetString("ChooseASearchType", resourceCulture);
            }
        }
        
        internal static string Classic {
            get {
                return ResourceManager.GetString("Classic", resourceCulture);
            }
        }
        
        internal static string ClassLeadership {
            get {
                return ResourceManager.GetString("ClassLeadership", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Classroom-prefixed properties read separate entries; ClassroomSeatNo and
        /// ClassroomStandByNo keep No in their keys as written.
        /// </summary>
        internal static string Classroom {
            get {
                return ResourceManager.GetString("Classroom", resourceCulture);
            }
        }
        
        internal static string ClassroomLocation {
            get {
                return ResourceManager.GetString("ClassroomLocation", resourceCulture);
            }
        }
        
        internal static string ClassroomSeatNo {
            get {
                return ResourceManager.GetString("ClassroomSeatNo", resourceCulture);
            }
        }
        
        internal static string ClassroomStandByNo {
            get {
                return ResourceManager.GetString("ClassroomStandByNo", resourceCulture);
            }
        }
        
        internal static string ClassroomTrainingEvent {
            get {
                return ResourceManager.GetString("ClassroomTrainingEvent", resourceCulture);
            }
        }
        
        internal static string ClassStyle {
            get {
                return ResourceManager.GetString("ClassStyle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only text is returned; reading this property performs no index operation, because the
        /// getter does nothing but the lookup.
        /// </summary>
        internal static string CleanSearchIndexes {
            get {
                return ResourceManager.GetString("CleanSearchIndexes", resourceCulture);
            }
        }
        
        /// <summary>
        /// Clear and the Clear-prefixed keys below are all separate; ClearFilter and ClearFilters
        /// differ only by a trailing s.
        /// </summary>
        internal static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        internal static string ClearAll {
            get {
                return ResourceManager.GetString("ClearAll", resourceCulture);
            }
        }
        
        internal static string ClearDeadline {
            get {
                return ResourceManager.GetString("ClearDeadline", resourceCulture);
            }
        }
        
        internal static string ClearFilter {
            get {
                return ResourceManager.GetString("ClearFilter", resourceCulture);
            }
        }
        
        internal static string ClearFilters {
            get {
                return ResourceManager.GetString("ClearFilters", resourceCulture);
            }
        }
        
        internal static string ClearSearch {
            get {
                return ResourceManager.GetString("ClearSearch", resourceCulture);
            }
        }
        
        internal static string ClearStartDate {
            get {
                return ResourceManager.GetString("ClearStartDate", resourceCulture);
            }
        }
        
        /// <summary>
        /// The CleCpd keys use mixed case, while CLESettings, CLESiteConnectionKeys and CLESummary
        /// below use capitals; each literal keeps its own casing, and the spellings are different
        /// keys.
        /// </summary>
        internal static string CleCpdElearningHistoryImportName {
            get {
                return ResourceManager.GetString("CleCpdElearningHistoryImportName", resourceCulture);
            }
        }
        
        internal static string CleCpdElearningHistoryImportSummary {
            get {
                return ResourceManager.GetString("CleCpdElearningHistoryImportSummary", resourceCulture);
            }
        }
        
        internal static string CleCpdEventHistoryImportName {
            get {
                return ResourceManager.GetString("CleCpdEventHistoryImportName", resourceCulture);
            }
        }
        
        internal static string CleCpdEventHistoryImportSummary {
            get {
                return ResourceManager.GetString("CleCpdEventHistoryImportSummary", resourceCulture);
            }
        }
        
        /// <summary>
        /// The capital CLE prefix here differs from the Cle prefix used by the import keys just
        /// above.
        /// </summary>
        internal static string CLESettings {
            get {
                return ResourceManager.GetString("CLESettings", resourceCulture);
            }
        }
        
        internal static string CLESiteConnectionKeys {
            get {
                return ResourceManager.GetString("CLESiteConnectionKeys", resourceCulture);
            }
        }
        
        internal static string CLESummary {
            get {
                return ResourceManager.GetString("CLESummary", resourceCulture);
            }
        }
        
        /// <summary>
        /// ClickHere and the many ClickHere-prefixed properties after it each map to exactly one
        /// entry; the shared opening words are not combined by this code.
        /// </summary>
        internal static string ClickHere {
            get {
                return ResourceManager.GetString("ClickHere", resourceCulture);
            }
        }
        
        internal static string ClickHereForHelp {
            get {
                return ResourceManager.GetString("ClickHereForHelp", resourceCulture);
            }
        }
        
        internal static string ClickHereLoginUsingYourEmailAddressAndPassword {
            get {
                return ResourceManager.GetString("ClickHereLoginUsingYourEmailAddressAndPassword", resourceCulture);
            }
        }
        
        /// <summary>
        /// ClickHereToAddANewPersonToThe and ClickHereToAddANewPersonToTheDatabase are separate
        /// keys; the shorter one does not fetch a prefix of the longer entry.
        /// </summary>
        internal static string ClickHereToAddANewPersonToThe {
            get {
                return ResourceManager.GetString("ClickHereToAddANewPersonToThe", resourceCulture);
            }
        }
        
        internal static string ClickHereToAddANewPersonToTheDatabase {
            get {
                return ResourceManager.GetString("ClickHereToAddANewPersonToTheDatabase", resourceCulture);
            }
        }
        
        internal static string ClickHereToApplyChangesWithoutLeavingThisEditor {
            get {
                return ResourceManager.GetString("ClickHereToApplyChangesWithoutLeavingThisEditor", resourceCulture);
            }
        }
        
        internal static string ClickHereToBeginEditing {
            get {
                return ResourceManager.GetString("ClickHereToBeginEditing", resourceCulture);
            }
        }
        
        internal static string ClickHereToCancelAnyChangesAndCloseThisWindow {
            get {
                return ResourceManager.GetString("ClickHereToCancelAnyChangesAndCloseThisWindow", resourceCulture);
            }
        }
        
        internal static string ClickHereToCancelYourRegistration {
            get {
                return ResourceManager.GetString("ClickHereToCancelYourRegistration", resourceCulture);
            }
        }
        
        internal static string ClickHereToCloseWindow {
            get {
                return ResourceManager.GetString("ClickHereToCloseWindow", resourceCulture);
            }
        }
        
        internal static string ClickHereToCopySelectedPeopleToAnother {
            get {
                return ResourceManager.GetString("ClickHereToCopySelectedPeopleToAnother", resourceCulture);
            }
        }
        
        internal static string ClickHereToDeclineToRateThisCourse {
            get {
                return ResourceManager.GetString("ClickHereToDeclineToRateThisCourse", resourceCulture);
            }
        }
        
        internal static string ClickHereToDeleteThisPersonalPlan {
            get {
                return ResourceManager.GetString("ClickHereToDeleteThisPersonalPlan", resourceCulture);
            }
        }
        
        internal static string ClickHereToDropThisELearning {
            get {
                return ResourceManager.GetString("ClickHereToDropThisELearning", resourceCulture);
            }
        }
        
        internal static string ClickHereToEditTheDeadlineDateForThisLearner {
            get {
                return ResourceManager.GetString("ClickHereToEditTheDeadlineDateForThisLearner", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is taken as written, including the word order EditYourForThis, so an entry must
        /// use that exact name to be found.
        /// </summary>
        internal static string ClickHereToEditYourForThisLearningPlan {
            get {
                return ResourceManager.GetString("ClickHereToEditYourForThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string ClickHereToGoTo {
            get {
                return ResourceManager.GetString("ClickHereToGoTo", resourceCulture);
            }
        }
        
        internal static string ClickHereToMoveSelectedPeopleToAnother {
            get {
                return ResourceManager.GetString("ClickHereToMoveSelectedPeopleToAnother", resourceCulture);
            }
        }
        
        internal static string ClickHereToOptOutOfThisLearningPlan {
            get {
                return ResourceManager.GetString("ClickHereToOptOutOfThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string ClickHereToRefreshThePage {
            get {
                return ResourceManager.GetString("ClickHereToRefreshThePage", resourceCulture);
            }
        }
        
        internal static string ClickHereToRegisterForThisEvent {
            get {
                return ResourceManager.GetString("ClickHereToRegisterForThisEvent", resourceCulture);
            }
        }
        
        internal static string ClickHereToRemoveSelectedPeopleFromThe {
            get {
                return ResourceManager.GetString("ClickHereToRemoveSelectedPeopleFromThe", resourceCulture);
            }
        }
        
        internal static string ClickHereToRestoreTheDefaultLayout {
            get {
                return ResourceManager.GetString("ClickHereToRestoreTheDefaultLayout", resourceCulture);
            }
        }
        
        internal static string ClickHereToRetrievePassword {
            get {
                return ResourceManager.GetString("ClickHereToRetrievePassword", resourceCulture);
            }
        }
        
        internal static string ClickHereToSaveChangesAndCloseThisWindow {
            get {
                return ResourceManager.GetString("ClickHereToSaveChangesAndCloseThisWindow", resourceCulture);
            }
        }
        
        internal static string ClickHereToSaveChangesAndCreateANewEvent {
            get {
                return ResourceManager.GetString("ClickHereToSaveChangesAndCreateANewEvent", resourceCulture);
            }
        }
        
        internal static string ClickHereToSaveChangesAndCreateANewTrainingCourse {
            get {
                return ResourceManager.GetString("ClickHereToSaveChangesAndCreateANewTrainingCourse", resourceCulture);
            }
        }
        
        internal static string ClickHereToSaveChangesAndDisplayThisItemInTheCalendar {
            get {
                return ResourceManager.GetString("ClickHereToSaveChangesAndDisplayThisItemInTheCalendar", resourceCulture);
            }
        }
        
        internal static string ClickHereToSaveYourChangesAndPublishThemToAllUsers {
            get {
                return ResourceManager.GetString("ClickHereToSaveYourChangesAndPublishThemToAllUsers", resourceCulture);
            }
        }
        
        internal static string ClickHereToSendMail {
            get {
                return ResourceManager.GetString("ClickHereToSendMail", resourceCulture);
            }
        }
        
        internal static string ClickHereToSendPage {
            get {
                return ResourceManager.GetString("ClickHereToSendPage", resourceCulture);
            }
        }
        
        internal static string ClickHereToUpdateNow {
            get {
                return ResourceManager.GetString("ClickHereToUpdateNow", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends at The, and this getter only returns that entry's stored text, adding
        /// nothing after it.
        /// </summary>
        internal static string ClickOKToCompleteThe {
            get {
                return ResourceManager.GetString("ClickOKToCompleteThe", resourceCulture);
            }
        }
        
        internal static string ClickOKToUnregisterFromELearningPackage {
            get {
                return ResourceManager.GetString("ClickOKToUnregisterFromELearningPackage", resourceCulture);
            }
        }
        
        internal static string ClickOnAnItemToExploreAudience {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreAudience", resourceCulture);
            }
        }
        
        /// <summary>
        /// ClickOnAnItemToExploreAudience and ClickOnAnItemToExploreAudience1 are two entries; the
        /// numbered form is read only through this property.
        /// </summary>
        internal static string ClickOnAnItemToExploreAudience1 {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreAudience1", resourceCulture);
            }
        }
        
        internal static string ClickOnAnItemToExploreCredits {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreCredits", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pairing as the Audience keys: Credits and Credits1 are independent lookups.
        /// </summary>
        internal static string ClickOnAnItemToExploreCredits1 {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreCredits1", resourceCulture);
            }
        }
        
        internal static string ClickOnAnItemToExploreRegulators {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreRegulators", resourceCulture);
            }
        }
        
        /// <summary>
        /// Regulators1 is its own entry, separate from Regulators above.
        /// </summary>
        internal static string ClickOnAnItemToExploreRegulators1 {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreRegulators1", resourceCulture);
            }
        }
        
        internal static string ClickOnAnItemToExploreSponsor {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreSponsor", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sponsor1 is read on its own; reading Sponsor does not return it.
        /// </summary>
        internal static string ClickOnAnItemToExploreSponsor1 {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreSponsor1", resourceCulture);
            }
        }
        
        internal static string ClickOnAnItemToExploreTag {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreTag", resourceCulture);
            }
        }
        
        /// <summary>
        /// Tag1 completes the five numbered pairs in this group; each of the ten properties
        /// performs its own lookup.
        /// </summary>
        internal static string ClickOnAnItemToExploreTag1 {
            get {
                return ResourceManager.GetString("ClickOnAnItemToExploreTag1", resourceCulture);
            }
        }
        
        internal static string ClickOnItemsBelowToCustomize {
            get {
                return ResourceManager.GetString("ClickOnItemsBelowToCustomize", resourceCulture);
            }
        }
        
        internal static string ClickOnTheItemsInTheSlide {
            get {
                return ResourceManager.GetString("ClickOnTheItemsInTheSlide", resourceCulture);
            }
        }
        
        internal static string ClickPrintToPrintYourRegistrationOrCloseWindowToExit {
            get {
                return ResourceManager.GetString("ClickPrintToPrintYourRegistrationOrCloseWindowToExit", resourceCulture);
            }
        }
        
        internal static string ClickPrintToPrintYourRegistrationOrOKToGoToLearningCenter {
            get {
                return ResourceManager.GetString("ClickPrintToPrintYourRegistrationOrOKToGoToLearningCenter", resourceCulture);
            }
        }
        
        internal static string ClickSelectToSpecifyANewVersion {
            get {
                return ResourceManager.GetString("ClickSelectToSpecifyANewVersion", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key spells strong twice, with different capitalisation, and the literal keeps both
        /// forms as written.
        /// </summary>
        internal static string ClickStrongOKstrong {
            get {
                return ResourceManager.GetString("ClickStrongOKstrong", resourceCulture);
            }
        }
        
        internal static string ClickTheSendButtonToNotifyTheSelectedRecipients {
            get {
                return ResourceManager.GetString("ClickTheSendButtonToNotifyTheSelectedRecipients", resourceCulture);
            }
        }
        
        /// <summary>
        /// Extends the key above by OfThis; the two are separate entries, and a caller must pick
        /// the property whose text it needs.
        /// </summary>
        internal static string ClickTheSendButtonToNotifyTheSelectedRecipientsOfThis {
            get {
                return ResourceManager.GetString("ClickTheSendButtonToNotifyTheSelectedRecipientsOfThis", resourceCulture);
            }
        }
        
        internal static string ClickTheSendButtonToRequestFeedback {
            get {
                return ResourceManager.GetString("ClickTheSendButtonToRequestFeedback", resourceCulture);
            }
        }
        
        internal static string ClickToChangeYourPassword {
            get {
                return ResourceManager.GetString("ClickToChangeYourPassword", resourceCulture);
            }
        }
        
        internal static string ClickToChangeYourPreferences {
            get {
                return ResourceManager.GetString("ClickToChangeYourPreferences", resourceCulture);
            }
        }
        
        internal static string ClickToSelectAll {
            get {
                return ResourceManager.GetString("ClickToSelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ClickToUpdateYour keys from here through WorkOrderPreferences each read a distinct
        /// entry with the same culture argument.
        /// </summary>
        internal static string ClickToUpdateYourActivityPreferences {
            get {
                return ResourceManager.GetString("ClickToUpdateYourActivityPreferences", resourceCulture);
            }
        }
        
        internal static string ClickToUpdateYourAudienceMemberships {
            get {
                return ResourceManager.GetString("ClickToUpdateYourAudienceMemberships", resourceCulture);
            }
        }
        
        internal static string ClickToUpdateYourProfile {
            get {
                return ResourceManager.GetString("ClickToUpdateYourProfile", resourceCulture);
            }
        }
        
        internal static string ClickToUpdateYourWorkOrderPreferences {
            get {
                return ResourceManager.GetString("ClickToUpdateYourWorkOrderPreferences", resourceCulture);
            }
        }
        
        internal static string ClientName {
            get {
                return ResourceManager.GetString("ClientName", resourceCulture);
            }
        }
        
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        /// Close and Closed are separate keys, as are CloseEditorOnSave and the Closes-prefixed
        /// keys that follow.
        /// </summary>
        internal static string Closed {
            get {
                return ResourceManager.GetString("Closed", resourceCulture);
            }
        }
        
        internal static string CloseEditorOnSave {
            get {
                return ResourceManager.GetString("CloseEditorOnSave", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Closes keys in this block are all distinct lookups; this getter returns text only,
        /// and no hours or minutes value is computed or substituted here.
        /// </summary>
        internal static string ClosesAtStartTime {
            get {
                return ResourceManager.GetString("ClosesAtStartTime", resourceCulture);
            }
        }
        
        internal static string ClosesHourBeforeStartTime {
            get {
                return ResourceManager.GetString("ClosesHourBeforeStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// ClosesHoursBeforeStartTime and its numbered variants 1, 2 and 3 below are four separate
        /// entries; the digit only tells the keys apart.
        /// </summary>
        internal static string ClosesHoursBeforeStartTime {
            get {
                return ResourceManager.GetString("ClosesHoursBeforeStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// First numbered variant of ClosesHoursBeforeStartTime, read by its own GetString call.
        /// </summary>
        internal static string ClosesHoursBeforeStartTime1 {
            get {
                return ResourceManager.GetString("ClosesHoursBeforeStartTime1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second numbered variant; reading it never returns the text of
        /// ClosesHoursBeforeStartTime1.
        /// </summary>
        internal static string ClosesHoursBeforeStartTime2 {
            get {
                return ResourceManager.GetString("ClosesHoursBeforeStartTime2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Third numbered variant; the four Hours keys share no state beyond ResourceManager and
        /// resourceCulture.
        /// </summary>
        internal static string ClosesHoursBeforeStartTime3 {
            get {
                return ResourceManager.GetString("ClosesHoursBeforeStartTime3", resourceCulture);
            }
        }
        
        /// <summary>
        /// Singular Day here and plural Days in the next two keys are different entries.
        /// </summary>
        internal static string ClosesHoursDayBeforeStartTime {
            get {
                return ResourceManager.GetString("ClosesHoursDayBeforeStartTime", resourceCulture);
            }
        }
        
        internal static string ClosesHoursDaysBeforeStartTime {
            get {
                return ResourceManager.GetString("ClosesHoursDaysBeforeStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// Numbered variant of ClosesHoursDaysBeforeStartTime with its own entry.
        /// </summary>
        internal static string ClosesHoursDaysBeforeStartTime1 {
            get {
                return ResourceManager.GetString("ClosesHoursDaysBeforeStartTime1", resourceCulture);
            }
        }
        
        /// <summary>
        /// ClosesMinutesBeforeStartTime and its variants 1 to 3 follow the same scheme as the Hours
        /// set above: four separate keys.
        /// </summary>
        internal static string ClosesMinutesBeforeStartTime {
            get {
                return ResourceManager.GetString("ClosesMinutesBeforeStartTime", resourceCulture);
            }
        }
        
        internal static string ClosesMinutesBeforeStartTime1 {
            get {
                return ResourceManager.GetString("ClosesMinutesBeforeStartTime1", resourceCulture);
            }
        }
        
        internal static string ClosesMinutesBeforeStartTime2 {
            get {
                return ResourceManager.GetString("ClosesMinutesBeforeStartTime2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the Minutes variants; as with the others, the digit is part of the key literal.
        /// </summary>
        internal static string ClosesMinutesBeforeStartTime3 {
            get {
                return ResourceManager.GetString("ClosesMinutesBeforeStartTime3", resourceCulture);
            }
        }
        
        internal static string ClosesWeekBeforeStartTime {
            get {
                return ResourceManager.GetString("ClosesWeekBeforeStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// CloseThisWindow and CloseWindow are separate entries even though both end in Window.
        /// </summary>
        internal static string CloseThisWindow {
            get {
                return ResourceManager.GetString("CloseThisWindow", resourceCulture);
            }
        }
        
        internal static string CloseWindow {
            get {
                return ResourceManager.GetString("CloseWindow", resourceCulture);
            }
        }
        
        internal static string ClosureSLA {
            get {
                return ResourceManager.GetString("ClosureSLA", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Colon-suffixed key is separate from ClosureSLA above, so each form needs its own
        /// entry.
        /// </summary>
        internal static string ClosureSLAColon {
            get {
                return ResourceManager.GetString("ClosureSLAColon", resourceCulture);
            }
        }
        
        internal static string Collapse {
            get {
                return ResourceManager.GetString("Collapse", resourceCulture);
            }
        }
        
        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends at For, and this getter returns only that entry's text, with nothing
        /// appended.
        /// </summary>
        internal static string ColorCodingFor {
            get {
                return ResourceManager.GetString("ColorCodingFor", resourceCulture);
            }
        }
        
        internal static string ColoredLinks {
            get {
                return ResourceManager.GetString("ColoredLinks", resourceCulture);
            }
        }
        
        internal static string Command {
            get {
                return ResourceManager.GetString("Command", resourceCulture);
            }
        }
        
        internal static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        internal static string CommentNotProvided {
            get {
                return ResourceManager.GetString("CommentNotProvided", resourceCulture);
            }
        }
        
        /// <summary>
        /// CommentNotProvided and CommentNotPublished share a prefix but are fetched independently.
        /// </summary>
        internal static string CommentNotPublished {
            get {
                return ResourceManager.GetString("CommentNotPublished", resourceCulture);
            }
        }
        
        internal static string Compact {
            get {
                return ResourceManager.GetString("Compact", resourceCulture);
            }
        }
        
        internal static string Company {
            get {
                return ResourceManager.GetString("Company", resourceCulture);
            }
        }
        
        internal static string CompanyInfo {
            get {
                return ResourceManager.GetString("CompanyInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// Complete and Complete1 are distinct keys, as are Completed, Completed3 and Completed4
        /// below.
        /// </summary>
        internal static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }
        
        internal static string Complete1 {
            get {
                return ResourceManager.GetString("Complete1", resourceCulture);
            }
        }
        
        internal static string Completed {
            get {
                return ResourceManager.GetString("Completed", resourceCulture);
            }
        }
        
        /// <summary>
        /// The digit is part of the key, so this reads only the entry with the exact name
        /// Completed3.
        /// </summary>
        internal static string Completed3 {
            get {
                return ResourceManager.GetString("Completed3", resourceCulture);
            }
        }
        
        internal static string Completed4 {
            get {
                return ResourceManager.GetString("Completed4", resourceCulture);
            }
        }
        
        /// <summary>
        /// CompletedSuccessfully and CompletedUnsuccessfully differ by two letters; mixing up the
        /// literals would show the other entry without any error.
        /// </summary>
        internal static string CompletedSuccessfully {
            get {
                return ResourceManager.GetString("CompletedSuccessfully", resourceCulture);
            }
        }
        
        internal static string CompletedUnsuccessfully {
            get {
                return ResourceManager.GetString("CompletedUnsuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last property in this class; like each one before it, the text comes from a single
        /// GetString call with resourceCulture and is not stored.
        /// </summary>
        internal static string Completion {
            get {
                return ResourceManager.GetString("Completion", resourceCulture);
            }
        }
    }
}
