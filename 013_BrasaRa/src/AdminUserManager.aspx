<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.AdminUserManager" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="DatePickerUC" Src="~/UserControls/DatePickerUC.ascx" %>
<%@ Register TagPrefix="uc" TagName="PersonComboBoxUC" Src="~/UserControls/PersonComboBoxUC.ascx" %>
<%@ Register TagPrefix="uc" TagName="TimeZoneComboBoxUC" Src="~/UserControls/TimeZoneComboBoxUC.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Admin User Manager</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadStyleSheetManager ID="RadStyleSheetManager1" runat="server" />
        <input type="button" id="btnUsers" runat="server" />
        <input type="button" id="btnCreateUser" runat="server" />
        <div id="divUsers" runat="server"></div>
        <asp:CheckBox ID="cbSelectAllUsers" runat="server" />
        <asp:CheckBoxList ID="cblUsers" runat="server" />
        <asp:Panel ID="RolePanel" runat="server"></asp:Panel>
        <asp:Localize ID="locCompany" runat="server" />
        <asp:RadioButton ID="rbCompanyUnChanged" runat="server" GroupName="rbCompany" />
        <asp:RadioButton ID="rbCompanySelected" runat="server" GroupName="rbCompanySelected" />
        <asp:DropDownList ID="lstCompanies" runat="server" />
        <asp:RadioButton ID="rbCompanyChanged" runat="server" GroupName="rbCompany" />
        <asp:TextBox ID="txtCompany" runat="server" />
        <asp:Localize ID="locLocation" runat="server" />
        <asp:RadioButton ID="rbLocationUnChanged" runat="server" GroupName="rbLocation" />
        <asp:RadioButton ID="rbLocationSelected" runat="server" GroupName="rbLocationSelected" />
        <asp:DropDownList ID="lstLocations" runat="server" />
        <asp:Localize ID="locSection" runat="server" />
        <asp:RadioButton ID="rbSectionUnChanged" runat="server" GroupName="rbSection" />
        <asp:RadioButton ID="rbSectionSelected" runat="server" GroupName="rbSectionSelected" />
        <asp:DropDownList ID="lstSections" runat="server" />
        <asp:RadioButton ID="rbSectionChanged" runat="server" GroupName="rbSection" />
        <asp:TextBox ID="txtSection" runat="server" />
        <asp:Localize ID="locDepartment" runat="server" />
        <asp:RadioButton ID="rbDepartmentUnChanged" runat="server" GroupName="rbDepartment" />
        <asp:RadioButton ID="rbDepartmentSelected" runat="server" GroupName="rbDepartmentSelected" />
        <asp:DropDownList ID="lstDepartments" runat="server" />
        <asp:RadioButton ID="rbDepartmentChanged" runat="server" GroupName="rbDepartment" />
        <asp:TextBox ID="txtDepartment" runat="server" />
        <asp:Localize ID="locJobTitle" runat="server" />
        <asp:RadioButton ID="rbJobTitleUnChanged" runat="server" GroupName="rbJobTitle" />
        <asp:RadioButton ID="rbJobTitleSelected" runat="server" GroupName="rbJobTitleSelected" />
        <asp:DropDownList ID="lstJobTitles" runat="server" />
        <asp:RadioButton ID="rbJobTitleChanged" runat="server" GroupName="rbJobTitle" />
        <asp:TextBox ID="txtJobTitle" runat="server" />
        <asp:Localize ID="locManager" runat="server" />
        <asp:RadioButton ID="rbManagerUnchanged" runat="server" GroupName="rbManager" />
        <asp:RadioButton ID="rbManagerSelected" runat="server" GroupName="rbManagerSelected" />
        <uc:PersonComboBoxUC ID="managerComboBox" runat="server" />
        <asp:Localize ID="locDateHired" runat="server" />
        <asp:RadioButton ID="rbDateHiredUnchanged" runat="server" GroupName="rbDateHired" />
        <asp:RadioButton ID="rbDateHiredSelected" runat="server" GroupName="rbDateHiredSelected" />
        <uc:DatePickerUC ID="dateHiredPicker" runat="server" />
        <asp:Localize ID="locAccount" runat="server" />
        <asp:RadioButton ID="rbAccountStatusUnChanged" runat="server" GroupName="rbAccountStatus" />
        <asp:RadioButton ID="rbAccountEnabled" runat="server" GroupName="rbAccountEnabled" />
        <asp:RadioButton ID="rbAccountDisabled" runat="server" GroupName="rbAccountDisabled" />
        <asp:Localize ID="locTimeZone" runat="server" />
        <asp:RadioButton ID="rbTimeZoneUnChanged" runat="server" GroupName="rbTimeZone" />
        <asp:RadioButton ID="rbTimeZoneSelected" runat="server" GroupName="rbTimeZoneSelected" />
        <uc:TimeZoneComboBoxUC ID="TimeZoneComboBox" runat="server" />
        <asp:Panel ID="USRolePanel" runat="server"></asp:Panel>
        <asp:Localize ID="locUSAdministrator" runat="server" />
        <asp:RadioButton ID="rbUSAdministratorUnChanged" runat="server" GroupName="rbUSAdministrator" />
        <asp:RadioButton ID="rbUSAdministratorGranted" runat="server" GroupName="rbUSAdministrator" />
        <asp:RadioButton ID="rbUSAdministratorDenied" runat="server" GroupName="rbUSAdministrator" />
        <asp:Localize ID="locAudienceMgr" runat="server" />
        <asp:RadioButton ID="rbUSAudienceMgrUnChanged" runat="server" GroupName="rbUSAudienceMgr" />
        <asp:RadioButton ID="rbUSAudienceMgrGranted" runat="server" GroupName="rbUSAudienceMgr" />
        <asp:RadioButton ID="rbUSAudienceMgrDenied" runat="server" GroupName="rbUSAudienceMgr" />
        <asp:Localize ID="locDepartmentMgr" runat="server" />
        <asp:RadioButton ID="rbUSDepartmentMgrUnChanged" runat="server" GroupName="rbUSDepartmentMgr" />
        <asp:RadioButton ID="rbUSDepartmentMgrGranted" runat="server" GroupName="rbUSDepartmentMgr" />
        <asp:RadioButton ID="rbUSDepartmentMgrDenied" runat="server" GroupName="rbUSDepartmentMgr" />
        <asp:Localize ID="locCreditMgr" runat="server" />
        <asp:RadioButton ID="rbUSCreditMgrUnChanged" runat="server" GroupName="rbUSCreditMgr" />
        <asp:RadioButton ID="rbUSCreditMgrGranted" runat="server" GroupName="rbUSCreditMgr" />
        <asp:RadioButton ID="rbUSCreditMgrDenied" runat="server" GroupName="rbUSCreditMgr" />
        <asp:Localize ID="locCatalogMgr" runat="server" />
        <asp:RadioButton ID="rbUSCatalogMgrUnChanged" runat="server" GroupName="rbUSCatalogMgr" />
        <asp:RadioButton ID="rbUSCatalogMgrGranted" runat="server" GroupName="rbUSCatalogMgr" />
        <asp:RadioButton ID="rbUSCatalogMgrDenied" runat="server" GroupName="rbUSCatalogMgr" />
        <asp:Localize ID="locLPMgr" runat="server" />
        <asp:RadioButton ID="rbUSLearningPlanMgrUnChanged" runat="server" GroupName="rbUSLearningPlanMgr" />
        <asp:RadioButton ID="rbUSLearningPlanMgrGranted" runat="server" GroupName="rbUSLearningPlanMgr" />
        <asp:RadioButton ID="rbUSLearningPlanMgrDenied" runat="server" GroupName="rbUSLearningPlanMgr" />
        <asp:Localize ID="locScheduler" runat="server" />
        <asp:RadioButton ID="rbUSSchedulerUnChanged" runat="server" GroupName="rbUSScheduler" />
        <asp:RadioButton ID="rbUSSchedulerGranted" runat="server" GroupName="rbUSScheduler" />
        <asp:RadioButton ID="rbUSSchedulerDenied" runat="server" GroupName="rbUSScheduler" />
        <asp:Localize ID="locInstructor" runat="server" />
        <asp:RadioButton ID="rbUSInstructorUnChanged" runat="server" GroupName="rbUSInstructor" />
        <asp:RadioButton ID="rbUSInstructorGranted" runat="server" GroupName="rbUSInstructor" />
        <asp:RadioButton ID="rbUSInstructorDenied" runat="server" GroupName="rbUSInstructor" />
        <asp:Localize ID="locUSReporter" runat="server" />
        <asp:RadioButton ID="rbUSReporterUnChanged" runat="server" GroupName="rbUSReporter" />
        <asp:RadioButton ID="rbUSReporterGranted" runat="server" GroupName="rbUSReporter" />
        <asp:RadioButton ID="rbUSReporterDenied" runat="server" GroupName="rbUSReporter" />
        <asp:Panel ID="SSRolePanel" runat="server"></asp:Panel>
        <asp:Localize ID="locSSAdministrator" runat="server" />
        <asp:RadioButton ID="rbSSAdministratorUnChanged" runat="server" GroupName="rbSSAdministrator" />
        <asp:RadioButton ID="rbSSAdministratorGranted" runat="server" GroupName="rbSSAdministrator" />
        <asp:RadioButton ID="rbSSAdministratorDenied" runat="server" GroupName="rbSSAdministrator" />
        <asp:Localize ID="locOperator" runat="server" />
        <asp:RadioButton ID="rbSSOperatorUnChanged" runat="server" GroupName="rbSSOperator" />
        <asp:RadioButton ID="rbSSOperatorGranted" runat="server" GroupName="rbSSOperator" />
        <asp:RadioButton ID="rbSSOperatorDenied" runat="server" GroupName="rbSSOperator" />
        <asp:Localize ID="locSSReporter" runat="server" />
        <asp:RadioButton ID="rbSSReporterUnChanged" runat="server" GroupName="rbSSReporter" />
        <asp:RadioButton ID="rbSSReporterGranted" runat="server" GroupName="rbSSReporter" />
        <asp:RadioButton ID="rbSSReporterDenied" runat="server" GroupName="rbSSReporter" />
        <asp:Localize ID="locCourtesyCaller" runat="server" />
        <asp:RadioButton ID="rbSSCourtesyCallerUnChanged" runat="server" GroupName="rbSSCourtesyCaller" />
        <asp:RadioButton ID="rbSSCourtesyCallerGranted" runat="server" GroupName="rbSSCourtesyCaller" />
        <asp:RadioButton ID="rbSSCourtesyCallerDenied" runat="server" GroupName="rbSSCourtesyCaller" />
        <asp:Localize ID="locAlertMgr" runat="server" />
        <asp:RadioButton ID="rbSSAlertMgrUnChanged" runat="server" GroupName="rbSSAlertMgr" />
        <asp:RadioButton ID="rbSSAlertMgrGranted" runat="server" GroupName="rbSSAlertMgr" />
        <asp:RadioButton ID="rbSSAlertMgrDenied" runat="server" GroupName="rbSSAlertMgr" />
        <asp:Localize ID="locServerMgr" runat="server" />
        <asp:RadioButton ID="rbSSServerMgrUnChanged" runat="server" GroupName="rbSSServerMgr" />
        <asp:RadioButton ID="rbSSServerMgrGranted" runat="server" GroupName="rbSSServerMgr" />
        <asp:RadioButton ID="rbSSServerMgrDenied" runat="server" GroupName="rbSSServerMgr" />
        <asp:Localize ID="locNoteMgr" runat="server" />
        <asp:RadioButton ID="rbSSNoteMgrUnChanged" runat="server" GroupName="rbSSNoteMgr" />
        <asp:RadioButton ID="rbSSNoteMgrGranted" runat="server" GroupName="rbSSNoteMgr" />
        <asp:RadioButton ID="rbSSNoteMgrDenied" runat="server" GroupName="rbSSNoteMgr" />
        <asp:Localize ID="locUSThirdPartyCreditEditor" runat="server" />
        <asp:RadioButton ID="rbUSThirdPartyCreditEditorUnChanged" runat="server" GroupName="rbUSThirdPartyCreditEditor" />
        <asp:RadioButton ID="rbUSThirdPartyCreditEditorGranted" runat="server" GroupName="rbUSThirdPartyCreditEditor" />
        <asp:RadioButton ID="rbUSThirdPartyCreditEditorDenied" runat="server" GroupName="rbUSThirdPartyCreditEditor" />
        <asp:Localize ID="locUser" runat="server" />
        <asp:RadioButton ID="rbUserUnChanged" runat="server" GroupName="rbUser" />
        <asp:RadioButton ID="rbUserGranted" runat="server" GroupName="rbUser" />
        <asp:RadioButton ID="rbUserDenied" runat="server" GroupName="rbUser" />
        <asp:Localize ID="locIsAnonymous" runat="server" />
        <asp:RadioButton ID="rbHideMyNameAndPictureUnchanged" runat="server" GroupName="rbHideMyNameAndPicture" />
        <asp:RadioButton ID="rbHideMyNameAndPictureYes" runat="server" GroupName="rbHideMyNameAndPicture" />
        <asp:RadioButton ID="rbHideMyNameAndPictureNo" runat="server" GroupName="rbHideMyNameAndPicture" />
        <asp:Localize ID="locHideMyELearningCompletions" runat="server" />
        <asp:RadioButton ID="rbHideMyELearningCompletionsUnchanged" runat="server" GroupName="rbHideMyELearningCompletions" />
        <asp:RadioButton ID="rbHideMyELearningCompletionsYes" runat="server" GroupName="rbHideMyELearningCompletions" />
        <asp:RadioButton ID="rbHideMyELearningCompletionsNo" runat="server" GroupName="rbHideMyELearningCompletions" />
        <asp:Localize ID="locHideMyTrainingCourseFeedback" runat="server" />
        <asp:RadioButton ID="rbHideMyTrainingCourseFeedbackUnchanged" runat="server" GroupName="rbHideMyTrainingCourseFeedback" />
        <asp:RadioButton ID="rbHideMyTrainingCourseFeedbackYes" runat="server" GroupName="rbHideMyTrainingCourseFeedback" />
        <asp:RadioButton ID="rbHideMyTrainingCourseFeedbackNo" runat="server" GroupName="rbHideMyTrainingCourseFeedback" />
        <asp:Localize ID="locHideMyELearningViews" runat="server" />
        <asp:RadioButton ID="rbHideMyELearningViewsUnchanged" runat="server" GroupName="rbHideMyELearningViews" />
        <asp:RadioButton ID="rbHideMyELearningViewsYes" runat="server" GroupName="rbHideMyELearningViews" />
        <asp:RadioButton ID="rbHideMyELearningViewsNo" runat="server" GroupName="rbHideMyELearningViews" />
        <asp:Localize ID="locHideMyEventAttendance" runat="server" />
        <asp:RadioButton ID="rbHideMyEventAttendanceUnchanged" runat="server" GroupName="rbHideMyEventAttendance" />
        <asp:RadioButton ID="rbHideMyEventAttendanceYes" runat="server" GroupName="rbHideMyEventAttendance" />
        <asp:RadioButton ID="rbHideMyEventAttendanceNo" runat="server" GroupName="rbHideMyEventAttendance" />
        <asp:Localize ID="locHideMyEventRegistrations" runat="server" />
        <asp:RadioButton ID="rbHideMyEventRegistrationsUnchanged" runat="server" GroupName="rbHideMyEventRegistrations" />
        <asp:RadioButton ID="rbHideMyEventRegistrationsYes" runat="server" GroupName="rbHideMyEventRegistrations" />
        <asp:RadioButton ID="rbHideMyEventRegistrationsNo" runat="server" GroupName="rbHideMyEventRegistrations" />
        <asp:Localize ID="locHideMyAttachmentViews" runat="server" />
        <asp:RadioButton ID="rbHideMyAttachmentViewsUnchanged" runat="server" GroupName="rbHideMyAttachmentViews" />
        <asp:RadioButton ID="rbHideMyAttachmentViewsYes" runat="server" GroupName="rbHideMyAttachmentViews" />
        <asp:RadioButton ID="rbHideMyAttachmentViewsNo" runat="server" GroupName="rbHideMyAttachmentViews" />
        <asp:Localize ID="Localize12" runat="server" />
        <asp:RadioButton ID="rbHideMyInstructorFeedbackUnchanged" runat="server" GroupName="rbHideMyInstructorFeedback" />
        <asp:RadioButton ID="rbHideMyInstructorFeedbackYes" runat="server" GroupName="rbHideMyInstructorFeedback" />
        <asp:RadioButton ID="rbHideMyInstructorFeedbackNo" runat="server" GroupName="rbHideMyInstructorFeedback" />
        <asp:Localize ID="locHideMyLearningPlanCompletions" runat="server" />
        <asp:RadioButton ID="rbHideMyLearningPlanCompletionsUnchanged" runat="server" GroupName="rbHideMyLearningPlanCompletions" />
        <asp:RadioButton ID="rbHideMyLearningPlanCompletionsYes" runat="server" GroupName="rbHideMyLearningPlanCompletions" />
        <asp:RadioButton ID="rbHideMyLearningPlanCompletionsNo" runat="server" GroupName="rbHideMyLearningPlanCompletions" />
        <asp:Localize ID="locHideMyLearningPlanEnrollments" runat="server" />
        <asp:RadioButton ID="rbHideMyLearningPlanEnrollmentsUnchanged" runat="server" GroupName="rbHideMyLearningPlanEnrollments" />
        <asp:RadioButton ID="rbHideMyLearningPlanEnrollmentsYes" runat="server" GroupName="rbHideMyLearningPlanEnrollments" />
        <asp:RadioButton ID="rbHideMyLearningPlanEnrollmentsNo" runat="server" GroupName="rbHideMyLearningPlanEnrollments" />
        <asp:Localize ID="locHideMyWishLists" runat="server" />
        <asp:RadioButton ID="rbHideMyWishListsUnchanged" runat="server" GroupName="rbHideMyWishLists" />
        <asp:RadioButton ID="rbHideMyWishListsYes" runat="server" GroupName="rbHideMyWishLists" />
        <asp:RadioButton ID="rbHideMyWishListsNo" runat="server" GroupName="rbHideMyWishLists" />
        <asp:Localize ID="locHideNetworkELearningCompletions" runat="server" />
        <asp:RadioButton ID="rbHideNetworkELearningCompletionsUnchanged" runat="server" GroupName="rbHideNetworkELearningCompletions" />
        <asp:RadioButton ID="rbHideNetworkELearningCompletionsYes" runat="server" GroupName="rbHideNetworkELearningCompletions" />
        <asp:RadioButton ID="rbHideNetworkELearningCompletionsNo" runat="server" GroupName="rbHideNetworkELearningCompletions" />
        <asp:Localize ID="locHideNetworkTrainingCourseFeedback" runat="server" />
        <asp:RadioButton ID="rbHideNetworkTrainingCourseFeedbackUnchanged" runat="server" GroupName="rbHideNetworkTrainingCourseFeedback" />
        <asp:RadioButton ID="rbHideNetworkTrainingCourseFeedbackYes" runat="server" GroupName="rbHideNetworkTrainingCourseFeedback" />
        <asp:RadioButton ID="rbHideNetworkTrainingCourseFeedbackNo" runat="server" GroupName="rbHideNetworkTrainingCourseFeedback" />
        <asp:Localize ID="locHideNetworkELearningViews" runat="server" />
        <asp:RadioButton ID="rbHideNetworkELearningViewsUnchanged" runat="server" GroupName="rbHideNetworkELearningViews" />
        <asp:RadioButton ID="rbHideNetworkELearningViewsYes" runat="server" GroupName="rbHideNetworkELearningViews" />
        <asp:RadioButton ID="rbHideNetworkELearningViewsNo" runat="server" GroupName="rbHideNetworkELearningViews" />
        <asp:Localize ID="locHideNetworkEventAttendance" runat="server" />
        <asp:RadioButton ID="rbHideNetworkEventAttendanceUnchanged" runat="server" GroupName="rbHideNetworkEventAttendance" />
        <asp:RadioButton ID="rbHideNetworkEventAttendanceYes" runat="server" GroupName="rbHideNetworkEventAttendance" />
        <asp:RadioButton ID="rbHideNetworkEventAttendanceNo" runat="server" GroupName="rbHideNetworkEventAttendance" />
        <asp:Localize ID="locHideNetworkEventRegistrations" runat="server" />
        <asp:RadioButton ID="rbHideNetworkEventRegistrationsUnchanged" runat="server" GroupName="rbHideNetworkEventRegistrations" />
        <asp:RadioButton ID="rbHideNetworkEventRegistrationsYes" runat="server" GroupName="rbHideNetworkEventRegistrations" />
        <asp:RadioButton ID="rbHideNetworkEventRegistrationsNo" runat="server" GroupName="rbHideNetworkEventRegistrations" />
        <asp:Localize ID="locHideNetworkAttachmentViews" runat="server" />
        <asp:RadioButton ID="rbHideNetworkAttachmentViewsUnchanged" runat="server" GroupName="rbHideNetworkAttachmentViews" />
        <asp:RadioButton ID="rbHideNetworkAttachmentViewsYes" runat="server" GroupName="rbHideNetworkAttachmentViews" />
        <asp:RadioButton ID="rbHideNetworkAttachmentViewsNo" runat="server" GroupName="rbHideNetworkAttachmentViews" />
        <asp:Localize ID="Localize13" runat="server" />
        <asp:RadioButton ID="rbHideNetworkInstructorFeedbackUnchanged" runat="server" GroupName="rbHideNetworkInstructorFeedback" />
        <asp:RadioButton ID="rbHideNetworkInstructorFeedbackYes" runat="server" GroupName="rbHideNetworkInstructorFeedback" />
        <asp:RadioButton ID="rbHideNetworkInstructorFeedbackNo" runat="server" GroupName="rbHideNetworkInstructorFeedback" />
        <asp:Localize ID="locHideNetworkLearningPlanCompletions" runat="server" />
        <asp:RadioButton ID="rbHideNetworkLearningPlanCompletionsUnchanged" runat="server" GroupName="rbHideNetworkLearningPlanCompletions" />
        <asp:RadioButton ID="rbHideNetworkLearningPlanCompletionsYes" runat="server" GroupName="rbHideNetworkLearningPlanCompletions" />
        <asp:RadioButton ID="rbHideNetworkLearningPlanCompletionsNo" runat="server" GroupName="rbHideNetworkLearningPlanCompletions" />
        <asp:Localize ID="locHideNetworkLearningPlanEnrollments" runat="server" />
        <asp:RadioButton ID="rbHideNetworkLearningPlanEnrollmentsUnchanged" runat="server" GroupName="rbHideNetworkLearningPlanEnrollments" />
        <asp:RadioButton ID="rbHideNetworkLearningPlanEnrollmentsYes" runat="server" GroupName="rbHideNetworkLearningPlanEnrollments" />
        <asp:RadioButton ID="rbHideNetworkLearningPlanEnrollmentsNo" runat="server" GroupName="rbHideNetworkLearningPlanEnrollments" />
        <asp:Localize ID="locHideNetworkWishLists" runat="server" />
        <asp:RadioButton ID="rbHideNetworkWishListsUnchanged" runat="server" GroupName="rbHideNetworkWishLists" />
        <asp:RadioButton ID="rbHideNetworkWishListsYes" runat="server" GroupName="rbHideNetworkWishLists" />
        <asp:RadioButton ID="rbHideNetworkWishListsNo" runat="server" GroupName="rbHideNetworkWishLists" />
        <asp:RadioButton ID="rbIncludeEveryonesActivitiesUnchanged" runat="server" GroupName="rbIncludeEveryonesActivities" />
        <asp:RadioButton ID="rbIncludeEveryonesActivitiesYes" runat="server" GroupName="rbIncludeEveryonesActivities" />
        <asp:RadioButton ID="rbIncludeEveryonesActivitiesNo" runat="server" GroupName="rbIncludeEveryonesActivities" />
        <asp:Localize ID="Localize1" runat="server" />
        <asp:RadioButton ID="rbHideAudienceCreationsUnchanged" runat="server" GroupName="rbHideAudienceCreations" />
        <asp:RadioButton ID="rbHideAudienceCreationsYes" runat="server" GroupName="rbHideAudienceCreations" />
        <asp:RadioButton ID="rbHideAudienceCreationsNo" runat="server" GroupName="rbHideAudienceCreations" />
        <asp:Localize ID="Localize2" runat="server" />
        <asp:RadioButton ID="rbHideAudienceUpdatesUnchanged" runat="server" GroupName="rbHideAudienceUpdates" />
        <asp:RadioButton ID="rbHideAudienceUpdatesYes" runat="server" GroupName="rbHideAudienceUpdates" />
        <asp:RadioButton ID="rbHideAudienceUpdatesNo" runat="server" GroupName="rbHideAudienceUpdates" />
        <asp:Localize ID="Localize3" runat="server" />
        <asp:RadioButton ID="rbHideCourseCreationsUnchanged" runat="server" GroupName="rbHideCourseCreations" />
        <asp:RadioButton ID="rbHideCourseCreationsYes" runat="server" GroupName="rbHideCourseCreations" />
        <asp:RadioButton ID="rbHideCourseCreationsNo" runat="server" GroupName="rbHideCourseCreations" />
        <asp:Localize ID="Localize4" runat="server" />
        <asp:RadioButton ID="rbHideCourseUpdatesUnchanged" runat="server" GroupName="rbHideCourseUpdates" />
        <asp:RadioButton ID="rbHideCourseUpdatesYes" runat="server" GroupName="rbHideCourseUpdates" />
        <asp:RadioButton ID="rbHideCourseUpdatesNo" runat="server" GroupName="rbHideCourseUpdates" />
        <asp:Localize ID="Localize5" runat="server" />
        <asp:RadioButton ID="rbHideEventCreationsUnchanged" runat="server" GroupName="rbHideEventCreations" />
        <asp:RadioButton ID="rbHideEventCreationsYes" runat="server" GroupName="rbHideEventCreations" />
        <asp:RadioButton ID="rbHideEventCreationsNo" runat="server" GroupName="rbHideEventCreations" />
        <asp:Localize ID="Localize6" runat="server" />
        <asp:RadioButton ID="rbHideEventUpdatesUnchanged" runat="server" GroupName="rbHideEventUpdates" />
        <asp:RadioButton ID="rbHideEventUpdatesYes" runat="server" GroupName="rbHideEventUpdates" />
        <asp:RadioButton ID="rbHideEventUpdatesNo" runat="server" GroupName="rbHideEventUpdates" />
        <asp:Localize ID="Localize7" runat="server" />
        <asp:RadioButton ID="rbHideLearningPlanCreationsUnchanged" runat="server" GroupName="rbHideLearningPlanCreations" />
        <asp:RadioButton ID="rbHideLearningPlanCreationsYes" runat="server" GroupName="rbHideLearningPlanCreations" />
        <asp:RadioButton ID="rbHideLearningPlanCreationsNo" runat="server" GroupName="rbHideLearningPlanCreations" />
        <asp:Localize ID="Localize8" runat="server" />
        <asp:RadioButton ID="rbHideLearningPlanUpdatesUnchanged" runat="server" GroupName="rbHideLearningPlanUpdates" />
        <asp:RadioButton ID="rbHideLearningPlanUpdatesYes" runat="server" GroupName="rbHideLearningPlanUpdates" />
        <asp:RadioButton ID="rbHideLearningPlanUpdatesNo" runat="server" GroupName="rbHideLearningPlanUpdates" />
        <asp:Localize ID="Localize9" runat="server" />
        <asp:RadioButton ID="rbHideResourceUploadsUnchanged" runat="server" GroupName="rbHideResourceUploads" />
        <asp:RadioButton ID="rbHideResourceUploadsYes" runat="server" GroupName="rbHideResourceUploads" />
        <asp:RadioButton ID="rbHideResourceUploadsNo" runat="server" GroupName="rbHideResourceUploads" />
        <asp:Localize ID="Localize10" runat="server" />
        <asp:RadioButton ID="rbHideTagCreationsUnchanged" runat="server" GroupName="rbHideTagCreations" />
        <asp:RadioButton ID="rbHideTagCreationsYes" runat="server" GroupName="rbHideTagCreations" />
        <asp:RadioButton ID="rbHideTagCreationsNo" runat="server" GroupName="rbHideTagCreations" />
        <asp:Localize ID="Localize11" runat="server" />
        <asp:RadioButton ID="rbHideTagUpdatesUnchanged" runat="server" GroupName="rbHideTagUpdates" />
        <asp:RadioButton ID="rbHideTagUpdatesYes" runat="server" GroupName="rbHideTagUpdates" />
        <asp:RadioButton ID="rbHideTagUpdatesNo" runat="server" GroupName="rbHideTagUpdates" />
        <asp:Localize ID="locEventApproval" runat="server" />
        <asp:RadioButton ID="rbEventApprovalUnchanged" runat="server" GroupName="rbEventApproval" />
        <asp:RadioButton ID="rbEventApprovalChanged" runat="server" GroupName="rbEventApproval" />
        <asp:DropDownList ID="ddlEventApproval" runat="server" />
        <asp:Localize ID="locElearningApproval" runat="server" />
        <asp:RadioButton ID="rbElearningApprovalUnchanged" runat="server" GroupName="rbElearningApproval" />
        <asp:RadioButton ID="rbElearningApprovalChanged" runat="server" GroupName="rbElearningApproval" />
        <asp:DropDownList ID="ddlElearningApproval" runat="server" />
        <asp:Button ID="btnOK" runat="server" Text="OK" OnClick="btnOK_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        <asp:Button ID="btnPreview" runat="server" Text="Preview" OnClick="btnPreview_Click" />
        <asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <input type="hidden" id="txtAddUserID" runat="server" />
        <input type="hidden" id="txtPreviewResults" runat="server" />
        <input type="hidden" id="hdnNewLocationID" runat="server" />
        <telerik:RadWindow ID="radWindowPreview" runat="server" />
        <asp:Literal ID="litPreview" runat="server" />
    </form>
</body>
</html>
