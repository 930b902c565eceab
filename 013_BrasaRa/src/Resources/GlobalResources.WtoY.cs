/*
 * Exposes a run of localized text entries as read-only static properties on GlobalResources, with
 * keys from WidgetLearningActivityDefaultTitle through YouHaveRequestedApprovalForThisCourse. Each
 * property has only a getter, and each getter passes its own name as the key, along with the
 * class's resourceCulture, to ResourceManager.GetString, then returns the result unchanged.
 * Nothing is stored or cached here, so the culture in effect at each read decides the text, and
 * two reads of the same property can differ if resourceCulture changes between them. No call order
 * is needed: any property can be read at any time without first running anything in this code.
 */
namespace Resources {
    internal partial class GlobalResources {
        
        /// <summary>
        /// The string literal passed to GetString has to match the resource entry's key, and the
        /// compiler does not check it against the property name. Renaming this property alone keeps
        /// the old key. Editing only the literal changes which entry is fetched, and no build error
        /// flags the mismatch.
        /// </summary>
        internal static string WidgetLearningActivityDefaultTitle {
            get {
                // resourceCulture is read at the moment of the call, not captured once. Setting it
                // before this read changes which culture's text comes back, and a later read picks
                // up any newer value.
                return ResourceManager.GetString("WidgetLearningActivityDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each widget's default title has its own key. Translating or rewording the new-courses
        /// title leaves the learning-activity and on-demand titles as they are.
        /// </summary>
        internal static string WidgetNewCoursesDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetNewCoursesDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup key is the literal "WidgetNewOnDemandDefaultTitle", the same spelling as the
        /// property. Both must change together for the property to keep reaching the same entry.
        /// </summary>
        internal static string WidgetNewOnDemandDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetNewOnDemandDefaultTitle", resourceCulture);
            }
        }
        
        internal static string WidgetPlansProgressDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetPlansProgressDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter takes no arguments and has no setter, so callers can only read this text.
        /// Changing what it returns means changing the resource entry, not this class.
        /// </summary>
        internal static string WidgetSpacing {
            get {
                return ResourceManager.GetString("WidgetSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Because the property is internal, only code in the same assembly can read it. The text
        /// is still produced by a fresh GetString call on every access.
        /// </summary>
        internal static string WidgetStyling {
            get {
                return ResourceManager.GetString("WidgetStyling", resourceCulture);
            }
        }
        
        internal static string WidgetTeachingActivityDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetTeachingActivityDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// No trimming, encoding or formatting happens here. The string comes back exactly as
        /// GetString produced it, so any markup or line breaks in the entry reach the caller
        /// untouched.
        /// </summary>
        internal static string WidgetTextboxBodyDefaultContent {
            get {
                return ResourceManager.GetString("WidgetTextboxBodyDefaultContent", resourceCulture);
            }
        }
        
        /// <summary>
        /// The title and body defaults for the textbox widget are two separate keys. A caller that
        /// needs both reads two properties, which makes two independent lookups.
        /// </summary>
        internal static string WidgetTextboxTitleDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetTextboxTitleDefaultTitle", resourceCulture);
            }
        }
        
        internal static string WidgetTrendingOnDemandDefaultTitle {
            get {
                return ResourceManager.GetString("WidgetTrendingOnDemandDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the property's exact spelling, including the "Strongstrong" part. Changing
        /// the spelling on either side would make the lookup ask for a different entry.
        /// </summary>
        internal static string WillBeAutomaticallyEnrolledInStrongstrongUpon {
            get {
                return ResourceManager.GetString("WillBeAutomaticallyEnrolledInStrongstrongUpon", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter inserts no values into the text. Whatever the entry contains is returned as
        /// is, and any substitution into it is up to the code that reads this property.
        /// </summary>
        internal static string WillBeChangedFromTo {
            get {
                return ResourceManager.GetString("WillBeChangedFromTo", resourceCulture);
            }
        }
        
        internal static string WillBeDeletedForThisUser {
            get {
                return ResourceManager.GetString("WillBeDeletedForThisUser", resourceCulture);
            }
        }
        
        internal static string WillHelpYouTrackYourProgressTowardsCompletionOfThis {
            get {
                return ResourceManager.GetString("WillHelpYouTrackYourProgressTowardsCompletionOfThis", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two WillNotBeSent reasons live under separate keys. Neither getter inspects any
        /// state, so the caller decides which reason applies and reads that property.
        /// </summary>
        internal static string WillNotBeSentBecauseFeedbackWasAlreadyProvided {
            get {
                return ResourceManager.GetString("WillNotBeSentBecauseFeedbackWasAlreadyProvided", resourceCulture);
            }
        }
        
        internal static string WillNotBeSentBecauseTheLearnerDeclined {
            get {
                return ResourceManager.GetString("WillNotBeSentBecauseTheLearnerDeclined", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading this property has no effect beyond the lookup. It can be read as often as
        /// needed, and every read repeats the GetString call.
        /// </summary>
        internal static string WindowsIntegratedLogin {
            get {
                return ResourceManager.GetString("WindowsIntegratedLogin", resourceCulture);
            }
        }
        
        /// <summary>
        /// WishList and WishLists are two keys. The getters take no count, so the choice between
        /// singular and plural is made by whoever reads them.
        /// </summary>
        internal static string WishList {
            get {
                return ResourceManager.GetString("WishList", resourceCulture);
            }
        }
        
        internal static string WishLists {
            get {
                return ResourceManager.GetString("WishLists", resourceCulture);
            }
        }
        
        /// <summary>
        /// Withdraw and the three longer withdraw texts below are independent entries. Rewording
        /// one entry leaves the others' text unchanged.
        /// </summary>
        internal static string Withdraw {
            get {
                return ResourceManager.GetString("Withdraw", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here, this one reads no plan or employee data. It returns only the
        /// text stored under its key.
        /// </summary>
        internal static string WithdrawEmployeeFromThisLearningPlan {
            get {
                return ResourceManager.GetString("WithdrawEmployeeFromThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string WithdrawFromLearningPlan {
            get {
                return ResourceManager.GetString("WithdrawFromLearningPlan", resourceCulture);
            }
        }
        
        internal static string WithdrawFromThisLearningPlan {
            get {
                return ResourceManager.GetString("WithdrawFromThisLearningPlan", resourceCulture);
            }
        }
        
        /// <summary>
        /// The digit in this name is part of the key and nothing more. No date span is computed
        /// here, so the 2 in the key feeds no date logic in this getter.
        /// </summary>
        internal static string WithinTheLast2Years {
            get {
                return ResourceManager.GetString("WithinTheLast2Years", resourceCulture);
            }
        }
        
        internal static string WithinTheLast3Years {
            get {
                return ResourceManager.GetString("WithinTheLast3Years", resourceCulture);
            }
        }
        
        /// <summary>
        /// WithinTheLastYear, WithinTheLast2Years and WithinTheLast3Years are three separate
        /// lookups. A caller offering all three options reads all three properties.
        /// </summary>
        internal static string WithinTheLastYear {
            get {
                return ResourceManager.GetString("WithinTheLastYear", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key "WOClosed" keeps its two leading capitals. Keep the literal identical to the
        /// property name when touching either one.
        /// </summary>
        internal static string WOClosed {
            get {
                return ResourceManager.GetString("WOClosed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Work and Work1 below are distinct keys. The trailing 1 makes Work1 its own entry, so one
        /// cannot stand in for the other, and the two may hold different text.
        /// </summary>
        internal static string Work {
            get {
                return ResourceManager.GetString("Work", resourceCulture);
            }
        }
        
        /// <summary>
        /// The literal "Work1" must keep its suffix. Dropping the 1 would make this property fetch
        /// the same entry as Work.
        /// </summary>
        internal static string Work1 {
            get {
                return ResourceManager.GetString("Work1", resourceCulture);
            }
        }
        
        internal static string Working {
            get {
                return ResourceManager.GetString("Working", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only the text under the key is returned. This getter creates no category and looks up no
        /// existing categories.
        /// </summary>
        internal static string WorkOrderDefaultCategory {
            get {
                return ResourceManager.GetString("WorkOrderDefaultCategory", resourceCulture);
            }
        }
        
        internal static string WorkOrderEscalations {
            get {
                return ResourceManager.GetString("WorkOrderEscalations", resourceCulture);
            }
        }
        
        internal static string WorkOrderHistory {
            get {
                return ResourceManager.GetString("WorkOrderHistory", resourceCulture);
            }
        }
        
        internal static string WorkOrderModuleSetup {
            get {
                return ResourceManager.GetString("WorkOrderModuleSetup", resourceCulture);
            }
        }
        
        internal static string WorkOrderPreferences {
            get {
                return ResourceManager.GetString("WorkOrderPreferences", resourceCulture);
            }
        }
        
        /// <summary>
        /// WorkOrders and WorkOrders1 follow the same pattern as Work and Work1: two keys, fetched
        /// separately, each with its own entry.
        /// </summary>
        internal static string WorkOrders {
            get {
                return ResourceManager.GetString("WorkOrders", resourceCulture);
            }
        }
        
        internal static string WorkOrders1 {
            get {
                return ResourceManager.GetString("WorkOrders1", resourceCulture);
            }
        }
        
        internal static string WorkOrdersAssignedToMyTeam {
            get {
                return ResourceManager.GetString("WorkOrdersAssignedToMyTeam", resourceCulture);
            }
        }
        
        /// <summary>
        /// WorkOrderSource and WorkOrderSourceColon are separate entries. The colon variant is not
        /// built by appending a character to this text.
        /// </summary>
        internal static string WorkOrderSource {
            get {
                return ResourceManager.GetString("WorkOrderSource", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter adds nothing to the looked-up value. Any punctuation in the result comes
        /// from the resource entry itself.
        /// </summary>
        internal static string WorkOrderSourceColon {
            get {
                return ResourceManager.GetString("WorkOrderSourceColon", resourceCulture);
            }
        }
        
        internal static string WorkOrderTrendAnalysis {
            get {
                return ResourceManager.GetString("WorkOrderTrendAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is the literal "WOStrongOpenstrong", spelled as the property is. It is unrelated
        /// in code to WOClosed above, even though the names share a prefix.
        /// </summary>
        internal static string WOStrongOpenstrong {
            get {
                return ResourceManager.GetString("WOStrongOpenstrong", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "that event" and "those events" prompts are two keys. No list of events reaches the
        /// getter, so the caller picks the property that fits.
        /// </summary>
        internal static string WouldYouLikeToCancelYourRegistationForThatEvent {
            get {
                return ResourceManager.GetString("WouldYouLikeToCancelYourRegistationForThatEvent", resourceCulture);
            }
        }
        
        internal static string WouldYouLikeToCancelYourRegistationForThoseEvents {
            get {
                return ResourceManager.GetString("WouldYouLikeToCancelYourRegistationForThoseEvents", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter returns the prompt text only. It records no answer and triggers nothing.
        /// </summary>
        internal static string WouldYouLikeToProceedAnyway {
            get {
                return ResourceManager.GetString("WouldYouLikeToProceedAnyway", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned string is whatever the entry holds. Offering the choice the text describes,
        /// and acting on it, happens outside this getter.
        /// </summary>
        internal static string WouldYouLikeToReplaceThisOrJustAddNewRegistrants {
            get {
                return ResourceManager.GetString("WouldYouLikeToReplaceThisOrJustAddNewRegistrants", resourceCulture);
            }
        }
        
        internal static string WouldYouLikeToSendAnotherEmailRequesting {
            get {
                return ResourceManager.GetString("WouldYouLikeToSendAnotherEmailRequesting", resourceCulture);
            }
        }
        
        internal static string WriteAComment {
            get {
                return ResourceManager.GetString("WriteAComment", resourceCulture);
            }
        }
        
        internal static string WriteAMessage {
            get {
                return ResourceManager.GetString("WriteAMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Despite its name, this getter builds, opens or checks nothing. It returns the text held
        /// under the "WWWGoogleCom" key, like every other property here.
        /// </summary>
        internal static string WWWGoogleCom {
            get {
                return ResourceManager.GetString("WWWGoogleCom", resourceCulture);
            }
        }
        
        /// <summary>
        /// The letters in this name belong only to the key. No credit counts are passed in or
        /// filled in by this getter.
        /// </summary>
        internal static string WXYCreditsZOfWhichMustBeParticipatoryCredits {
            get {
                return ResourceManager.GetString("WXYCreditsZOfWhichMustBeParticipatoryCredits", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key includes the trailing 1 exactly. "XandYAreAheadOfYou1" is the only string this
        /// property ever looks up.
        /// </summary>
        internal static string XandYAreAheadOfYou1 {
            get {
                return ResourceManager.GetString("XandYAreAheadOfYou1", resourceCulture);
            }
        }
        
        /// <summary>
        /// XHasThisBadge, XAndYHaveThisBadge, XYAndZHaveThisBadge and XYZAndNOthersHaveThisBadge1
        /// are four separate keys. None of them takes an argument, so any choice among them is made
        /// by the caller.
        /// </summary>
        internal static string XAndYHaveThisBadge {
            get {
                return ResourceManager.GetString("XAndYHaveThisBadge", resourceCulture);
            }
        }
        
        internal static string XCreditsNeeded {
            get {
                return ResourceManager.GetString("XCreditsNeeded", resourceCulture);
            }
        }
        
        internal static string XDays {
            get {
                return ResourceManager.GetString("XDays", resourceCulture);
            }
        }
        
        internal static string XEvents {
            get {
                return ResourceManager.GetString("XEvents", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "made visible" and "made not visible" messages are two keys. The getter changes no
        /// visibility; it only returns the message text.
        /// </summary>
        internal static string XExistingItemsWereMadeNotVisibleIn {
            get {
                return ResourceManager.GetString("XExistingItemsWereMadeNotVisibleIn", resourceCulture);
            }
        }
        
        internal static string XExistingItemsWereMadeVisibleIn {
            get {
                return ResourceManager.GetString("XExistingItemsWereMadeVisibleIn", resourceCulture);
            }
        }
        
        internal static string XFull {
            get {
                return ResourceManager.GetString("XFull", resourceCulture);
            }
        }
        
        internal static string XHasThisBadge {
            get {
                return ResourceManager.GetString("XHasThisBadge", resourceCulture);
            }
        }
        
        internal static string XIsAheadOfYou {
            get {
                return ResourceManager.GetString("XIsAheadOfYou", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter validates no course type. The text is returned regardless of any course
        /// data, and checking is done wherever the message is used.
        /// </summary>
        internal static string XIsNotAValidCourseType {
            get {
                return ResourceManager.GetString("XIsNotAValidCourseType", resourceCulture);
            }
        }
        
        internal static string XofYUsersHaveCompletedThisPlan {
            get {
                return ResourceManager.GetString("XofYUsersHaveCompletedThisPlan", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key starts with a lowercase x, unlike the X-prefixed keys around it. The literal
        /// keeps that spelling so it matches the property name character for character.
        /// </summary>
        internal static string xPeriodsAgo {
            get {
                return ResourceManager.GetString("xPeriodsAgo", resourceCulture);
            }
        }
        
        internal static string XSubscriptions {
            get {
                return ResourceManager.GetString("XSubscriptions", resourceCulture);
            }
        }
        
        internal static string XUsers {
            get {
                return ResourceManager.GetString("XUsers", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends in 11, so "XYAndZAreAheadOfYou11" and a key without the digits would be two
        /// separate lookups. The suffix must stay on both the property and the literal.
        /// </summary>
        internal static string XYAndZAreAheadOfYou11 {
            get {
                return ResourceManager.GetString("XYAndZAreAheadOfYou11", resourceCulture);
            }
        }
        
        internal static string XYAndZHaveThisBadge {
            get {
                return ResourceManager.GetString("XYAndZHaveThisBadge", resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing is cancelled here. The getter only fetches the message stored under this key,
        /// with no values filled in.
        /// </summary>
        internal static string XYWillBeCancelledTheRegistrantsWill {
            get {
                return ResourceManager.GetString("XYWillBeCancelledTheRegistrantsWill", resourceCulture);
            }
        }
        
        internal static string XYZAndNOthersAreAheadOfYou {
            get {
                return ResourceManager.GetString("XYZAndNOthersAreAheadOfYou", resourceCulture);
            }
        }
        
        /// <summary>
        /// XYZAndNOthersHaveThisBadge1 carries a 1 suffix that XYZAndNOthersAreAheadOfYou above
        /// does not. Each literal matches only its own property name.
        /// </summary>
        internal static string XYZAndNOthersHaveThisBadge1 {
            get {
                return ResourceManager.GetString("XYZAndNOthersHaveThisBadge1", resourceCulture);
            }
        }
        /// <summary>
        /// The three Yahoo entries are fetched separately. Reading one does not load or return the
        /// others through this code.
        /// </summary>
        internal static string YahooReplaceCurrentPage {
            get {
                return ResourceManager.GetString("YahooReplaceCurrentPage", resourceCulture);
            }
        }
        
        internal static string YahooSeparateWindow {
            get {
                return ResourceManager.GetString("YahooSeparateWindow", resourceCulture);
            }
        }
        
        internal static string YahooWithMoreOptions {
            get {
                return ResourceManager.GetString("YahooWithMoreOptions", resourceCulture);
            }
        }
        
        /// <summary>
        /// Even a one-word key like Year is looked up through ResourceManager on every read. A loop
        /// that reads it repeatedly makes one lookup per access.
        /// </summary>
        internal static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
        
        /// <summary>
        /// Yes is looked up with the current resourceCulture like every other key. If
        /// resourceCulture changes between two reads, the two reads can return different text.
        /// </summary>
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter only returns the label. Whether anything is remembered depends on code that
        /// reads the user's choice, not on this property.
        /// </summary>
        internal static string YesRememberMeNextTime {
            get {
                return ResourceManager.GetString("YesRememberMeNextTime", resourceCulture);
            }
        }
        
        internal static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is only confirmation text. Reading the property updates no learning plans.
        /// </summary>
        internal static string YesUpdateTheseLearningPlansToo {
            get {
                return ResourceManager.GetString("YesUpdateTheseLearningPlansToo", resourceCulture);
            }
        }
        
        internal static string YouAddedTheFollowingCourses {
            get {
                return ResourceManager.GetString("YouAddedTheFollowingCourses", resourceCulture);
            }
        }
        
        /// <summary>
        /// The learner-specific delete message is a different key, not this text with a name added.
        /// The getter supplies no learner.
        /// </summary>
        internal static string YouAreAboutToDeleteTheLearningPlan {
            get {
                return ResourceManager.GetString("YouAreAboutToDeleteTheLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouAreAboutToDeleteTheLearningPlanForLearner {
            get {
                return ResourceManager.GetString("YouAreAboutToDeleteTheLearningPlanForLearner", resourceCulture);
            }
        }
        
        internal static string YouAreAboutToDropTheCourse {
            get {
                return ResourceManager.GetString("YouAreAboutToDropTheCourse", resourceCulture);
            }
        }
        
        /// <summary>
        /// The self-withdraw and withdraw-a-learner messages are separate keys. The caller picks
        /// one based on who is being withdrawn, because this getter receives no user.
        /// </summary>
        internal static string YouAreAboutToWithdrawFromTheLearningPlan {
            get {
                return ResourceManager.GetString("YouAreAboutToWithdrawFromTheLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouAreAboutToWithdrawLearnerFromLearningPlan {
            get {
                return ResourceManager.GetString("YouAreAboutToWithdrawLearnerFromLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouAreAlmostSignedIn {
            get {
                return ResourceManager.GetString("YouAreAlmostSignedIn", resourceCulture);
            }
        }
        
        /// <summary>
        /// Single-event and multi-event versions of this message are two keys. As with the other
        /// singular and plural pairs, no count reaches the getter.
        /// </summary>
        internal static string YouAreAlreadyRegisteredForTheFollowingEvent {
            get {
                return ResourceManager.GetString("YouAreAlreadyRegisteredForTheFollowingEvent", resourceCulture);
            }
        }
        
        internal static string YouAreAlreadyRegisteredForTheFollowingEvents {
            get {
                return ResourceManager.GetString("YouAreAlreadyRegisteredForTheFollowingEvents", resourceCulture);
            }
        }
        
        internal static string YouAreCurrentlyOnStandbyForThisEvent {
            get {
                return ResourceManager.GetString("YouAreCurrentlyOnStandbyForThisEvent", resourceCulture);
            }
        }
        
        internal static string YouAreCurrentlyRegisteredForTheFollowingELearningCourses {
            get {
                return ResourceManager.GetString("YouAreCurrentlyRegisteredForTheFollowingELearningCourses", resourceCulture);
            }
        }
        
        internal static string YouAreCurrentlyRegisteredOrOnStandbyForTheFollowingUpc {
            get {
                return ResourceManager.GetString("YouAreCurrentlyRegisteredOrOnStandbyForTheFollowingUpc", resourceCulture);
            }
        }
        
        /// <summary>
        /// The 8 appears only in the key. Nothing here sets or reads a viewing range, so changing
        /// the range elsewhere does not change which text this property returns.
        /// </summary>
        internal static string YouAreCurrentlyViewingTheNext8Weeks {
            get {
                return ResourceManager.GetString("YouAreCurrentlyViewingTheNext8Weeks", resourceCulture);
            }
        }
        
        internal static string YouAreInEditMode {
            get {
                return ResourceManager.GetString("YouAreInEditMode", resourceCulture);
            }
        }
        
        internal static string YouAreNotCurrentlyRegisteredForAnyELearningCourses {
            get {
                return ResourceManager.GetString("YouAreNotCurrentlyRegisteredForAnyELearningCourses", resourceCulture);
            }
        }
        
        internal static string YouAreRegisteredToAttendThisEvent {
            get {
                return ResourceManager.GetString("YouAreRegisteredToAttendThisEvent", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two "YouCanAddItemsToThisWidget" hints are separate entries. Each getter returns its
        /// own text unchanged.
        /// </summary>
        internal static string YouCanAddItemsToThisWidgetByAddingNewEventsInInstructorSite {
            get {
                return ResourceManager.GetString("YouCanAddItemsToThisWidgetByAddingNewEventsInInstructorSite", resourceCulture);
            }
        }
        
        internal static string YouCanAddItemsToThisWidgetByTaggingThemAsFeaturedInInstructorSite {
            get {
                return ResourceManager.GetString("YouCanAddItemsToThisWidgetByTaggingThemAsFeaturedInInstructorSite", resourceCulture);
            }
        }
        
        /// <summary>
        /// Long keys are passed verbatim. The getter applies no length limit, and the literal must
        /// stay character-for-character equal to the property name.
        /// </summary>
        internal static string YouCanCancelYourRegistrationForThatEventAndRegisterForThisOneInsteadOrRetake {
            get {
                return ResourceManager.GetString("YouCanCancelYourRegistrationForThatEventAndRegisterForThisOneInsteadOrRetake", resourceCulture);
            }
        }
        
        internal static string YouCanCancelYourRegistrationForThoseEventsAndRegisterForThisOneInsteadOrRetake {
            get {
                return ResourceManager.GetString("YouCanCancelYourRegistrationForThoseEventsAndRegisterForThisOneInsteadOrRetake", resourceCulture);
            }
        }
        
        internal static string YouCanChooseToShowOrHideIndividualResourcesFromTheLe {
            get {
                return ResourceManager.GetString("YouCanChooseToShowOrHideIndividualResourcesFromTheLe", resourceCulture);
            }
        }
        
        internal static string YouCanCustomizeYourExperience {
            get {
                return ResourceManager.GetString("YouCanCustomizeYourExperience", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two search-scope hints differ only in the rest of the key. Reading one never falls
        /// back to the other in this code.
        /// </summary>
        internal static string YouCanLimitYourSearchScopeToFindCoursesPlansOrUsers {
            get {
                return ResourceManager.GetString("YouCanLimitYourSearchScopeToFindCoursesPlansOrUsers", resourceCulture);
            }
        }
        
        internal static string YouCanLimitYourSearchScopeToFindVideosEventsCoursesFilesOrLinks {
            get {
                return ResourceManager.GetString("YouCanLimitYourSearchScopeToFindVideosEventsCoursesFilesOrLinks", resourceCulture);
            }
        }
        
        internal static string YouCanNoLongerLeaveFeedbackForThisItem {
            get {
                return ResourceManager.GetString("YouCanNoLongerLeaveFeedbackForThisItem", resourceCulture);
            }
        }
        
        internal static string YouCannotAddThisUserBecauseYouAreNotTheirDirectManager1 {
            get {
                return ResourceManager.GetString("YouCannotAddThisUserBecauseYouAreNotTheirDirectManager1", resourceCulture);
            }
        }
        
        /// <summary>
        /// The literal ends exactly as the property name does. Any rename must update both sides
        /// together so the property still reaches the same entry.
        /// </summary>
        internal static string YouCannotChangeRegistrantsForThisTrainingEventDueToDep {
            get {
                return ResourceManager.GetString("YouCannotChangeRegistrantsForThisTrainingEventDueToDep", resourceCulture);
            }
        }
        
        internal static string YouCannotChangeTheNameOfExternalCredits {
            get {
                return ResourceManager.GetString("YouCannotChangeTheNameOfExternalCredits", resourceCulture);
            }
        }
        
        internal static string YouCannotChangeYourRegistrationStatusForThisEvent {
            get {
                return ResourceManager.GetString("YouCannotChangeYourRegistrationStatusForThisEvent", resourceCulture);
            }
        }
        
        internal static string YouCannotComposeEmailForThisTrainingCourseDueToDepartm {
            get {
                return ResourceManager.GetString("YouCannotComposeEmailForThisTrainingCourseDueToDepartm", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "not a personal learning plan" refusals for copy, delete, drop and edit are separate
        /// keys. Each action reads its own property, and this getter performs no check on the plan.
        /// </summary>
        internal static string YouCannotCopyThisLearningPlanBecauseItIsNotAPersonalLearningPlan {
            get {
                return ResourceManager.GetString("YouCannotCopyThisLearningPlanBecauseItIsNotAPersonalLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouCannotCopyThisLearningPlanDueToDepartmentalSecurity {
            get {
                return ResourceManager.GetString("YouCannotCopyThisLearningPlanDueToDepartmentalSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotCopyThisTrainingEventDueToDepartmentalSecurity {
            get {
                return ResourceManager.GetString("YouCannotCopyThisTrainingEventDueToDepartmentalSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotDeleteThisLearningPlanBecauseItIsNotAPersonalLearningPlan {
            get {
                return ResourceManager.GetString("YouCannotDeleteThisLearningPlanBecauseItIsNotAPersonalLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouCannotDeleteThisLearningPlanDueToDepartmentalSecurit {
            get {
                return ResourceManager.GetString("YouCannotDeleteThisLearningPlanDueToDepartmentalSecurit", resourceCulture);
            }
        }
        
        internal static string YouCannotDeleteThisLearningPlanSinceYouDidNotCreateIt {
            get {
                return ResourceManager.GetString("YouCannotDeleteThisLearningPlanSinceYouDidNotCreateIt", resourceCulture);
            }
        }
        
        internal static string YouCannotDeleteThisTrainingCourseDueToDepartmentalSecur {
            get {
                return ResourceManager.GetString("YouCannotDeleteThisTrainingCourseDueToDepartmentalSecur", resourceCulture);
            }
        }
        
        /// <summary>
        /// Role-based and departmental refusals for the same action are different keys, so a caller
        /// signals which rule blocked the action by choosing the property. No security check is
        /// performed in this getter.
        /// </summary>
        internal static string YouCannotDeleteThisTrainingCourseDueToRoleSecurity {
            get {
                return ResourceManager.GetString("YouCannotDeleteThisTrainingCourseDueToRoleSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotDeleteThisTrainingEventDueToDepartmentalSecuri {
            get {
                return ResourceManager.GetString("YouCannotDeleteThisTrainingEventDueToDepartmentalSecuri", resourceCulture);
            }
        }
        
        internal static string YouCannotDeleteThisTrainingEventDueToRoleSecurity {
            get {
                return ResourceManager.GetString("YouCannotDeleteThisTrainingEventDueToRoleSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotDropACourseFromThisLearningPlanBecauseItIsNotAPersonalLearningPlan {
            get {
                return ResourceManager.GetString("YouCannotDropACourseFromThisLearningPlanBecauseItIsNotAPersonalLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouCannotDropACourseFromThisLearningPlanSinceYouDidNotCreateTheLearningPlan {
            get {
                return ResourceManager.GetString("YouCannotDropACourseFromThisLearningPlanSinceYouDidNotCreateTheLearningPlan", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter checks no agency and no department. It returns the text for its key whatever
        /// the caller's rights are.
        /// </summary>
        internal static string YouCannotEditThisAgencyDueToDepartmentalSecurity {
            get {
                return ResourceManager.GetString("YouCannotEditThisAgencyDueToDepartmentalSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotEditThisLearningPlanBecauseItIsNotAPersonalLearningPlan {
            get {
                return ResourceManager.GetString("YouCannotEditThisLearningPlanBecauseItIsNotAPersonalLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouCannotEditThisLearningPlanDueToDepartmentalSecurity {
            get {
                return ResourceManager.GetString("YouCannotEditThisLearningPlanDueToDepartmentalSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotEditThisLearningPlanSinceYouDidNotCreateIt {
            get {
                return ResourceManager.GetString("YouCannotEditThisLearningPlanSinceYouDidNotCreateIt", resourceCulture);
            }
        }
        
        internal static string YouCannotEditThisTrainingCourseDueToDepartmentalSecurit {
            get {
                return ResourceManager.GetString("YouCannotEditThisTrainingCourseDueToDepartmentalSecurit", resourceCulture);
            }
        }
        
        internal static string YouCannotEditThisTrainingEventDueToDepartmentalSecurity {
            get {
                return ResourceManager.GetString("YouCannotEditThisTrainingEventDueToDepartmentalSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotEditThisTrainingEventDueToRoleSecurity {
            get {
                return ResourceManager.GetString("YouCannotEditThisTrainingEventDueToRoleSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotMakeChangesToThis {
            get {
                return ResourceManager.GetString("YouCannotMakeChangesToThis", resourceCulture);
            }
        }
        
        /// <summary>
        /// Two attendance messages differ by key, one with TrainingEvent and one without. Each is
        /// looked up independently, and both are returned unformatted.
        /// </summary>
        internal static string YouCannotRecordAttendanceForThisEventDueToDepartmental {
            get {
                return ResourceManager.GetString("YouCannotRecordAttendanceForThisEventDueToDepartmental", resourceCulture);
            }
        }
        
        internal static string YouCannotRecordAttendanceForThisTrainingEventDueToDepa {
            get {
                return ResourceManager.GetString("YouCannotRecordAttendanceForThisTrainingEventDueToDepa", resourceCulture);
            }
        }
        
        /// <summary>
        /// Add and remove refusals are separate keys, and the add variant carries a 1 suffix that
        /// this one lacks. Each literal matches only its own property.
        /// </summary>
        internal static string YouCannotRemoveThisUserBecauseYouAreNotTheirDirectManager {
            get {
                return ResourceManager.GetString("YouCannotRemoveThisUserBecauseYouAreNotTheirDirectManager", resourceCulture);
            }
        }
        
        internal static string YouCannotScheduleANewTrainingEventForDueToDepartme {
            get {
                return ResourceManager.GetString("YouCannotScheduleANewTrainingEventForDueToDepartme", resourceCulture);
            }
        }
        
        internal static string YouCannotScheduleThisTrainingCourseDueToDepartmentalSec {
            get {
                return ResourceManager.GetString("YouCannotScheduleThisTrainingCourseDueToDepartmentalSec", resourceCulture);
            }
        }
        
        internal static string YouCannotSendAReminderForAnEventThatHasAlreadyOccurre {
            get {
                return ResourceManager.GetString("YouCannotSendAReminderForAnEventThatHasAlreadyOccurre", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "1" suffix is part of the key. The departmental and role variants of this refusal
        /// are two distinct entries.
        /// </summary>
        internal static string YouCannotSendInvitationsOrMessagesDueToDepartmentalSecurity1 {
            get {
                return ResourceManager.GetString("YouCannotSendInvitationsOrMessagesDueToDepartmentalSecurity1", resourceCulture);
            }
        }
        
        internal static string YouCannotSendInvitationsOrMessagesDueToRoleSecurity {
            get {
                return ResourceManager.GetString("YouCannotSendInvitationsOrMessagesDueToRoleSecurity", resourceCulture);
            }
        }
        
        internal static string YouCannotSendRemindersForThisTrainingEventDueToDepartm {
            get {
                return ResourceManager.GetString("YouCannotSendRemindersForThisTrainingEventDueToDepartm", resourceCulture);
            }
        }
        
        /// <summary>
        /// The removed-event and self-registration refusals are separate keys. The getter reads no
        /// event state to choose between them.
        /// </summary>
        internal static string YouCannotSignUpForThisEventBecauseTheEventHasBeenRemoved {
            get {
                return ResourceManager.GetString("YouCannotSignUpForThisEventBecauseTheEventHasBeenRemoved", resourceCulture);
            }
        }
        
        internal static string YouCannotSignUpForThisEventBecauseTheSelfregistration {
            get {
                return ResourceManager.GetString("YouCannotSignUpForThisEventBecauseTheSelfregistration", resourceCulture);
            }
        }
        
        internal static string YouCanSignInEvenIfYouDontKnowYourPassword {
            get {
                return ResourceManager.GetString("YouCanSignInEvenIfYouDontKnowYourPassword", resourceCulture);
            }
        }
        
        internal static string YouCanUseThisPageToMergeOfficeLocations {
            get {
                return ResourceManager.GetString("YouCanUseThisPageToMergeOfficeLocations", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three deadline messages, for adding, removing or changing a deadline, are separate
        /// keys. Comparing old and new deadlines to pick one happens outside these getters, which
        /// take no dates.
        /// </summary>
        internal static string YouChangedTheDeadlineFromNoDeadlineToX {
            get {
                return ResourceManager.GetString("YouChangedTheDeadlineFromNoDeadlineToX", resourceCulture);
            }
        }
        
        internal static string YouChangedTheDeadlineFromXToNoDeadline {
            get {
                return ResourceManager.GetString("YouChangedTheDeadlineFromXToNoDeadline", resourceCulture);
            }
        }
        
        internal static string YouChangedTheDeadlineFromXtoY {
            get {
                return ResourceManager.GetString("YouChangedTheDeadlineFromXtoY", resourceCulture);
            }
        }
        
        internal static string YouChangedTheNameFromXtoY {
            get {
                return ResourceManager.GetString("YouChangedTheNameFromXtoY", resourceCulture);
            }
        }
        
        /// <summary>
        /// The start-date messages mirror the three deadline ones. Each returns its raw text, and
        /// no dates are inserted here.
        /// </summary>
        internal static string YouChangedTheStartDateFromNoStartDateToX {
            get {
                return ResourceManager.GetString("YouChangedTheStartDateFromNoStartDateToX", resourceCulture);
            }
        }
        
        internal static string YouChangedTheStartDateFromXToNoStartDate {
            get {
                return ResourceManager.GetString("YouChangedTheStartDateFromXToNoStartDate", resourceCulture);
            }
        }
        
        internal static string YouChangedTheStartDateFromXtoY {
            get {
                return ResourceManager.GetString("YouChangedTheStartDateFromXtoY", resourceCulture);
            }
        }
        
        /// <summary>
        /// YouCompletedThis, YouCompletedThisCourse and YouCompletedThisPlan are independent
        /// entries. Rewording one leaves the other two unchanged.
        /// </summary>
        internal static string YouCompletedThis {
            get {
                return ResourceManager.GetString("YouCompletedThis", resourceCulture);
            }
        }
        
        internal static string YouCompletedThisCourse {
            get {
                return ResourceManager.GetString("YouCompletedThisCourse", resourceCulture);
            }
        }
        
        internal static string YouCompletedThisPlan {
            get {
                return ResourceManager.GetString("YouCompletedThisPlan", resourceCulture);
            }
        }
        
        internal static string YouDoNotHaveAccessToTheRequestedPagePleaseContactT {
            get {
                return ResourceManager.GetString("YouDoNotHaveAccessToTheRequestedPagePleaseContactT", resourceCulture);
            }
        }
        
        internal static string YouDontHaveAnyAchievementsYet {
            get {
                return ResourceManager.GetString("YouDontHaveAnyAchievementsYet", resourceCulture);
            }
        }
        
        internal static string YouHave {
            get {
                return ResourceManager.GetString("YouHave", resourceCulture);
            }
        }
        
        internal static string YouHaveBeenAssignedSeatNumber {
            get {
                return ResourceManager.GetString("YouHaveBeenAssignedSeatNumber", resourceCulture);
            }
        }
        
        internal static string YouHaveCancelledYourRegistrationForThisEvent {
            get {
                return ResourceManager.GetString("YouHaveCancelledYourRegistrationForThisEvent", resourceCulture);
            }
        }
        
        internal static string YouHaveChangedTheLocationTemplate {
            get {
                return ResourceManager.GetString("YouHaveChangedTheLocationTemplate", resourceCulture);
            }
        }
        
        internal static string YouHaveChangedTheTimeParametersForThisEvent {
            get {
                return ResourceManager.GetString("YouHaveChangedTheTimeParametersForThisEvent", resourceCulture);
            }
        }
        
        /// <summary>
        /// YouHaveCompletedThisCourse is not linked in code to YouCompletedThisCourse above.
        /// Editing one entry leaves the other's text as it was.
        /// </summary>
        internal static string YouHaveCompletedThisCourse {
            get {
                return ResourceManager.GetString("YouHaveCompletedThisCourse", resourceCulture);
            }
        }
        
        internal static string YouHaveCompletedThisPlan {
            get {
                return ResourceManager.GetString("YouHaveCompletedThisPlan", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is the literal "YouHavenNotSavedYourChangesClickSaveThenTryAga", spelled exactly
        /// as the property. Both must be changed together to stay matched.
        /// </summary>
        internal static string YouHavenNotSavedYourChangesClickSaveThenTryAga {
            get {
                return ResourceManager.GetString("YouHavenNotSavedYourChangesClickSaveThenTryAga", resourceCulture);
            }
        }
        
        internal static string YouHaveNotBeenGrantedCreditForThisThirdPartyTraining {
            get {
                return ResourceManager.GetString("YouHaveNotBeenGrantedCreditForThisThirdPartyTraining", resourceCulture);
            }
        }
        
        internal static string YouHaveNotCompletedThePrereqs {
            get {
                return ResourceManager.GetString("YouHaveNotCompletedThePrereqs", resourceCulture);
            }
        }
        
        /// <summary>
        /// The course prerequisite message and its ContinueAnyway variant are separate keys.
        /// Offering to continue depends on which property the caller reads, not on any logic in
        /// this getter.
        /// </summary>
        internal static string YouHaveNotMetThePrerequisitesForThisCourse {
            get {
                return ResourceManager.GetString("YouHaveNotMetThePrerequisitesForThisCourse", resourceCulture);
            }
        }
        
        internal static string YouHaveNotMetThePrerequisitesForThisCourseContinueAnyway {
            get {
                return ResourceManager.GetString("YouHaveNotMetThePrerequisitesForThisCourseContinueAnyway", resourceCulture);
            }
        }
        
        /// <summary>
        /// The learning-plan prerequisite message has its own key, separate from the course one. It
        /// is looked up with the same resourceCulture on every read.
        /// </summary>
        internal static string YouHaveNotMetThePrerequisitesForThisLearningPlan {
            get {
                return ResourceManager.GetString("YouHaveNotMetThePrerequisitesForThisLearningPlan", resourceCulture);
            }
        }
        
        internal static string YouHaventAchievedAny {
            get {
                return ResourceManager.GetString("YouHaventAchievedAny", resourceCulture);
            }
        }
        
        internal static string YouHaveRequestedApprovalForThisClass {
            get {
                return ResourceManager.GetString("YouHaveRequestedApprovalForThisClass", resourceCulture);
            }
        }
        
        /// <summary>
        /// The class and course approval messages are separate keys. This getter, like every getter
        /// here, returns GetString's result directly, including null if that is what the lookup
        /// produces.
        /// </summary>
        internal static string YouHaveRequestedApprovalForThisCourse {
            get {
                return ResourceManager.GetString("YouHaveRequestedApprovalForThisCourse", resourceCulture);
            }
        }
    }
}
