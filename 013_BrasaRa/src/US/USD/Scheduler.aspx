<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.US.USD.Scheduler" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="OptionsPanelHeadingUC" Src="~/UserControls/OptionsPanelHeadingUC.ascx" %>
<%@ Register TagPrefix="uc" TagName="OfficeLocationDropDownList" Src="~/UserControls/OfficeLocationDropDownList.ascx" %>
<%@ Register TagPrefix="uc" TagName="GridLoadingPanelUC" Src="~/UserControls/GridLoadingPanelUC.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Scheduler</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadStyleSheetManager ID="RadStyleSheetManager1" runat="server" />
        <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server"><asp:Literal ID="Literal1" runat="server" /></telerik:RadCodeBlock>
        <uc:GridLoadingPanelUC ID="loadingPanel" runat="server" />
        <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server">
            <uc:OptionsPanelHeadingUC ID="options1" runat="server" />
            <p><asp:Localize ID="locMsg" runat="server" Text="Plan events from learner demand." /> <asp:Literal ID="locationDisplay" runat="server" /></p>
            <p>
                <telerik:RadComboBox ID="cbTrainingCourseFilters" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbTrainingCourseFilters_SelectedIndexChanged">
                    <ItemTemplate><telerik:RadTreeView ID="RadTreeView1" runat="server" /></ItemTemplate>
                    <Items><telerik:RadComboBoxItem Text="" Value="" /></Items>
                </telerik:RadComboBox>
                <asp:TextBox ID="cbTrainingCourseFilters_value" runat="server" style="display:none" />
            </p>
            <p>
                <asp:RadioButton ID="rbWishList" runat="server" GroupName="ForecastType" Checked="true" AutoPostBack="true" OnCheckedChanged="rbgForecastType_SelectedIndexChanged" />
                <asp:Label ID="Label2" runat="server" AssociatedControlID="rbWishList" Text="Courses requested by at least" />
                <asp:DropDownList ID="lstWishListCount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstWishListCount_SelectedIndexChanged">
                    <asp:ListItem Value="1" /><asp:ListItem Value="2" /><asp:ListItem Value="5" /><asp:ListItem Value="10" /><asp:ListItem Value="25" />
                </asp:DropDownList>
                <asp:Label ID="Label1" runat="server" Text="in" />
                <uc:OfficeLocationDropDownList ID="officeLocationDropDownListWishList" runat="server" />
            </p>
            <p>
                <asp:RadioButton ID="rbAttendance" runat="server" GroupName="ForecastType" AutoPostBack="true" OnCheckedChanged="rbgForecastType_SelectedIndexChanged" />
                <asp:DropDownList ID="lstScheduledDays" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstScheduledDays_SelectedIndexChanged">
                    <asp:ListItem Value="-1" /><asp:ListItem Value="-7" /><asp:ListItem Value="-30" Selected="True" /><asp:ListItem Value="-90" /><asp:ListItem Value="-365" />
                </asp:DropDownList>
                <asp:Label ID="lblPercent" runat="server" Text="at most" />
                <asp:DropDownList ID="lstScheduledPercent" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstScheduledPercent_SelectedIndexChanged">
                    <asp:ListItem Value="25" /><asp:ListItem Value="50" Selected="True" /><asp:ListItem Value="75" /><asp:ListItem Value="100" />
                </asp:DropDownList>
                <asp:Label ID="lblIn" runat="server" Text="in" />
                <uc:OfficeLocationDropDownList ID="officeLocationDropDownListAttendance" runat="server" />
            </p>
            <p><asp:CheckBox ID="chkHideScheduled" runat="server" Text="Hide courses with events scheduled" AutoPostBack="true" OnCheckedChanged="lstWishListCount_SelectedIndexChanged" /></p>
            <asp:GridView ID="dtgSchedulingData" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSorting="dtgSchedulingData_Sort">
                <Columns>
                    <asp:TemplateField HeaderText="Course" SortExpression="CourseTitle">
                        <ItemTemplate><%# ShowCourseTypeIcon((bool)Eval("IsAssessment"), (bool)Eval("ElearningCourse"), (bool)Eval("InstructorLed")) %> <%# Eval("Details") %></ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="RequestCount" HeaderText="Requests" SortExpression="RequestCount" />
                    <asp:TemplateField HeaderText="Events" SortExpression="EventCount">
                        <ItemTemplate><%# getEventText(Eval("EventCount").ToString()) %></ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Schedule">
                        <ItemTemplate><a <%# getCalendarEventEditorURL(Eval("TrainingCourseID").ToString(), (string)Eval("CourseTitle")) %>><%# ShowAddEventButton() %></a></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:GridView ID="dtgAttendanceData" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSorting="dtgAttendanceData_Sort">
                <Columns>
                    <asp:TemplateField HeaderText="Course" SortExpression="CourseTitle">
                        <ItemTemplate><%# ShowCourseTypeIcon((bool)Eval("IsAssessment"), (bool)Eval("ElearningCourse"), (bool)Eval("InstructorLed")) %> <a target="_blank" href='<%# getCalendarEventURL(Eval("CalendarEventID").ToString()) %>'><%# HttpUtility.HtmlEncode(Eval("CourseTitle")) %></a></ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Starts" SortExpression="StartTime">
                        <ItemTemplate><%# GetLocalTime(Eval("StartTime")) %></ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="Location" HeaderText="Location" SortExpression="Location" />
                    <asp:BoundField DataField="Registered" HeaderText="Registered" SortExpression="Registered" />
                    <asp:BoundField DataField="Capacity" HeaderText="Seats" SortExpression="Capacity" />
                    <asp:BoundField DataField="PercentFull" HeaderText="% full" SortExpression="PercentFull" />
                    <asp:TemplateField HeaderText="Events to come" SortExpression="NumEvents">
                        <ItemTemplate><%# getEventText(Eval("NumEvents").ToString()) %></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <table id="tblNone" runat="server"><tr><td><asp:Localize ID="locNone" runat="server" Text="No courses match." /></td></tr></table>
        </telerik:RadAjaxPanel>
        <input type="hidden" id="txtWindowDescription" runat="server" />
        <asp:Image ID="imgDockIcon" runat="server" Visible="false" />
        <asp:Image ID="imgDocumentAplus16" runat="server" ImageUrl="~/Shared/Images/document_aplus_16.png" Visible="false" />
        <asp:Image ID="imgMonitor216" runat="server" ImageUrl="~/Shared/Images/monitor2_16.png" AlternateText="e-learning" Visible="false" />
        <asp:Image ID="imgPresentationChart16" runat="server" ImageUrl="~/Shared/Images/presentation_chart_16.png" AlternateText="instructor-led" Visible="false" />
        <asp:Image ID="imgBoth16" runat="server" ImageUrl="~/Shared/Images/both_16.png" AlternateText="blended" Visible="false" />
        <asp:Image ID="imgUpArrow" runat="server" ImageUrl="~/Shared/Images/up_arrow.png" AlternateText="ascending" Visible="false" />
        <asp:Image ID="imgDownArrow" runat="server" ImageUrl="~/Shared/Images/down_arrow.png" AlternateText="descending" Visible="false" />
        <asp:Image ID="imgDateTimeAdd16" runat="server" ImageUrl="~/Shared/Images/date_time_add_16.png" AlternateText="schedule" Visible="false" />
    </form>
</body>
</html>
