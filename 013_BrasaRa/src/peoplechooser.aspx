<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.PeopleChooser" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="PersonComboBoxUC" Src="~/UserControls/PersonComboBoxUC.ascx" %>
<%@ Register TagPrefix="uc" TagName="MultiPersonComboBoxUC" Src="~/UserControls/MultiPersonComboBoxUC.ascx" %>
<%@ Register TagPrefix="uc" TagName="SearchCriteriaUC" Src="~/UserControls/SearchCriteriaUC.ascx" %>
<%@ Register TagPrefix="uc" TagName="GridLoadingPanelUC" Src="~/UserControls/GridLoadingPanelUC.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Choose People</title>
    <asp:Literal ID="litImageDefinitions" runat="server" />
    <script type="text/javascript">
        function addFilter(n) {
            document.getElementById('trFilter' + n).style.display = '';
            document.getElementById('hdnFilterDisplay' + n).value = '';
            document.getElementById('lnkAdd' + n).style.display = 'none';
            return false;
        }
        function setSelectedSearch(id) {
            document.getElementById('hdnSelectedSearchID').value = id;
            document.getElementById('btnExecuteSearch').disabled = false;
            document.getElementById('btnViewCriteria').disabled = false;
        }
        function checkAll(on) {
            var boxes = document.getElementsByName('cbUser');
            for (var i = 0; i < boxes.length; i++) { boxes[i].checked = on; }
        }
        function collectChosen() {
            var boxes = document.getElementsByName('cbUser'), list = '';
            for (var i = 0; i < boxes.length; i++) { if (boxes[i].checked) { list += boxes[i].value; } }
            document.getElementById('hdnIDList').value = list;
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadStyleSheetManager ID="RadStyleSheetManager1" runat="server" />
        <uc:GridLoadingPanelUC ID="loadingPanel" runat="server" />
        <h1><asp:Literal ID="Literal3" runat="server" Text="Choose People" /></h1>

        <div id="divChooseSearchType" runat="server">
            <table>
                <tr id="QuickFind" runat="server">
                    <td><asp:Localize ID="locNumber" runat="server" Text="Find a person: " /></td>
                    <td><uc:PersonComboBoxUC ID="PersonComboBox" runat="server" /></td>
                </tr>
            </table>
            <asp:Literal ID="Literal4" runat="server" Text="Or search for people: " />
            <asp:LinkButton ID="btnSavedSearch" runat="server" Text="Use a saved search" OnClick="btnSavedSearch_OnClick" />
            <asp:LinkButton ID="btnNewSearch" runat="server" Text="New search" OnClick="btnNewSearch_OnClick" />
            <asp:Button ID="Button4" runat="server" Text="Cancel" OnClientClick="window.close(); return false;" />
        </div>

        <div id="divSavedSearches" runat="server" style="display: none">
            <telerik:RadAjaxPanel ID="rap1" runat="server">
                <asp:RadioButton ID="rbMySearches" runat="server" GroupName="rbSearchType" Text="My searches" Checked="true" AutoPostBack="true" OnCheckedChanged="rbSearchType_OnCheckedChanged" />
                <asp:RadioButton ID="rbAllSearches" runat="server" GroupName="rbSearchType" Text="All searches" AutoPostBack="true" OnCheckedChanged="rbSearchType_OnCheckedChanged" />
                <telerik:RadGrid ID="RadGrid1" runat="server" AllowPaging="true" PageSize="10" AutoGenerateColumns="false" OnNeedDataSource="RadGrid1_NeedDataSource"
                    OnItemDataBound="RadGrid1_ItemDataBound" OnItemCreated="RadGrid1_ItemCreated" OnDeleteCommand="RadGrid1_OnDelete">
                    <MasterTableView DataKeyNames="ID,CanDelete" NoMasterRecordsText="No saved searches.">
                        <Columns>
                            <telerik:GridTemplateColumn UniqueName="SearchColumn" HeaderText="Search">
                                <ItemTemplate><%# GetFormattedSearch(Eval("Name"), Eval("UserName"), Eval("ID")) %></ItemTemplate>
                            </telerik:GridTemplateColumn>
                            <telerik:GridButtonColumn UniqueName="DeleteColumn" ButtonType="ImageButton" CommandName="Delete" Text="Delete" />
                        </Columns>
                    </MasterTableView>
                </telerik:RadGrid>
            </telerik:RadAjaxPanel>
            <asp:Button ID="btnExecuteSearch" runat="server" Text="Search" Enabled="false" OnClick="btnExecuteSearch_Click" />
            <asp:Button ID="btnViewCriteria" runat="server" Text="View criteria" Enabled="false" OnClick="btnViewCriteria_Click" />
            <asp:Button ID="btnBackToSearchOptions1" runat="server" Text="Back" OnClick="btnBackToSearchOptions_OnClick" />
            <asp:Button ID="Button2" runat="server" Text="Cancel" OnClientClick="window.close(); return false;" />
        </div>

        <div id="divSearch" runat="server" style="display: none">
            <div id="divIncludeDisabled" runat="server">
                <asp:Literal ID="Literal13" runat="server" Text="Include: " />
                <asp:RadioButton ID="rbIncludeEnabled" runat="server" GroupName="rbInclude" Text="Enabled users" Checked="true" />
                <asp:RadioButton ID="rbIncludeDisabled" runat="server" GroupName="rbInclude" Text="Disabled users" />
                <asp:RadioButton ID="rbIncludeBoth" runat="server" GroupName="rbInclude" Text="Both" />
            </div>
            <table>
                <tr id="trNewHire" runat="server">
                    <td>
                        <asp:RadioButton ID="rbAllEmployees" runat="server" GroupName="rbHire" Text="All employees" Checked="true" />
                        <asp:RadioButton ID="rbNewHires" runat="server" GroupName="rbHire" Text="Hired in the last" />
                        <telerik:RadNumericTextBox ID="numDaysSinceHired" runat="server" Value="30" /> days
                    </td>
                </tr>
            </table>
            <table id="tblFilters" runat="server">
                <tr id="trFilter0" runat="server"><td><uc:SearchCriteriaUC ID="SearchCriteria0" runat="server" /></td><td><asp:Image ID="Image1" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd1" runat="server" href="#" onclick="return addFilter(1);"><asp:Image ID="imgAdd1" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter1" runat="server" style="display: none"><td><asp:Literal ID="Literal1" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria1" runat="server" /></td><td><asp:Image ID="Image2" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd2" runat="server" href="#" onclick="return addFilter(2);"><asp:Image ID="imgAdd2" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter2" runat="server" style="display: none"><td><asp:Literal ID="Literal2" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria2" runat="server" /></td><td><asp:Image ID="Image3" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd3" runat="server" href="#" onclick="return addFilter(3);"><asp:Image ID="imgAdd3" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter3" runat="server" style="display: none"><td><asp:Literal ID="Literal11" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria3" runat="server" /></td><td><asp:Image ID="Image4" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd4" runat="server" href="#" onclick="return addFilter(4);"><asp:Image ID="imgAdd4" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter4" runat="server" style="display: none"><td><asp:Literal ID="Literal5" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria4" runat="server" /></td><td><asp:Image ID="Image5" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd5" runat="server" href="#" onclick="return addFilter(5);"><asp:Image ID="imgAdd5" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter5" runat="server" style="display: none"><td><asp:Literal ID="Literal6" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria5" runat="server" /></td><td><asp:Image ID="Image6" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd6" runat="server" href="#" onclick="return addFilter(6);"><asp:Image ID="imgAdd6" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter6" runat="server" style="display: none"><td><asp:Literal ID="Literal7" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria6" runat="server" /></td><td><asp:Image ID="Image7" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd7" runat="server" href="#" onclick="return addFilter(7);"><asp:Image ID="imgAdd7" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter7" runat="server" style="display: none"><td><asp:Literal ID="Literal8" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria7" runat="server" /></td><td><asp:Image ID="Image8" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd8" runat="server" href="#" onclick="return addFilter(8);"><asp:Image ID="imgAdd8" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter8" runat="server" style="display: none"><td><asp:Literal ID="Literal9" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria8" runat="server" /></td><td><asp:Image ID="Image9" runat="server" ImageUrl="~/images/spacer.gif" AlternateText="" /></td><td><a id="lnkAdd9" runat="server" href="#" onclick="return addFilter(9);"><asp:Image ID="imgAdd9" runat="server" ImageUrl="~/images/add.gif" AlternateText="Add a criterion" /></a></td></tr>
                <tr id="trFilter9" runat="server" style="display: none"><td><asp:Literal ID="Literal10" runat="server" Text="and " /><uc:SearchCriteriaUC ID="SearchCriteria9" runat="server" /></td><td></td><td></td></tr>
            </table>
            <uc:MultiPersonComboBoxUC ID="ExclusionsComboBox" runat="server" />
            <uc:MultiPersonComboBoxUC ID="AdditionsComboBox" runat="server" />
            <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_OnClick" />
            <asp:Button ID="btnBackToSavedSearches" runat="server" Text="Back" OnClick="btnBackToSavedSearches_OnClick" />
            <asp:Button ID="btnBackToSearchOptions2" runat="server" Text="Back" OnClick="btnBackToSearchOptions_OnClick" />
            <asp:Button ID="Button1" runat="server" Text="Cancel" OnClientClick="window.close(); return false;" />
        </div>

        <div id="divSearchResults" runat="server" style="display: none">
            <asp:Literal ID="Literal12" runat="server" Text="Results: " />
            <asp:Literal ID="litSearchResults" runat="server" />
            <input type="button" id="btnSelectAll" runat="server" value="Select all" onclick="checkAll(true);" />
            <input type="button" id="btnClearAll" runat="server" value="Clear all" onclick="checkAll(false);" />
            <asp:Repeater ID="rptSearchResults" runat="server">
                <HeaderTemplate><ul class="people"></HeaderTemplate>
                <ItemTemplate><li><label><input type="checkbox" name="cbUser" checked="checked" value="<%# Server.HtmlEncode(GetReturnValue(Eval("ID"), Eval("UserLabel"), Eval("WorkPhone"))) %>" /> <%# Server.HtmlEncode((string)Eval("UserLabel")) %></label></li></ItemTemplate>
                <FooterTemplate></ul></FooterTemplate>
            </asp:Repeater>
            <asp:RadioButton ID="rbDoNotSaveSearch" runat="server" GroupName="rbSave" Text="Do not save this search" Checked="true" />
            <asp:RadioButton ID="rbSaveSearch" runat="server" GroupName="rbSave" Text="Save this search as " />
            <asp:TextBox ID="txtSavedSearchName" runat="server" />
            <asp:Button ID="btnOK" runat="server" Text="OK" OnClientClick="return collectChosen();" OnClick="btnOK_OnClick" />
            <asp:Button ID="btnBackToSearch" runat="server" Text="Back" OnClick="btnBackToSearch_OnClick" />
            <asp:Button ID="btnBackToSavedSearches1" runat="server" Text="Back" OnClick="btnBackToSavedSearches_OnClick" />
        </div>

        <input type="hidden" id="hdnFilterDisplay0" runat="server" value="" />
        <input type="hidden" id="hdnFilterDisplay1" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay2" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay3" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay4" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay5" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay6" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay7" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay8" runat="server" value="none" />
        <input type="hidden" id="hdnFilterDisplay9" runat="server" value="none" />
        <input type="hidden" id="hdnSelectedSearchID" runat="server" value="-1" />
        <input type="hidden" id="hdnMode" runat="server" />
        <input type="hidden" id="hdnExclusionIDs" runat="server" />
        <input type="hidden" id="hdnAdditionIDs" runat="server" />
        <input type="hidden" id="hdnSearchIsLoaded" runat="server" value="False" />
        <input type="hidden" id="hdnIDList" runat="server" />
    </form>
    <% if (returnNow) { %>
    <div id="chosen" data-value="<%= Server.HtmlEncode(returnValue) %>"></div>
    <script type="text/javascript">
        if (window.opener && window.opener.peopleChosen) { window.opener.peopleChosen(document.getElementById('chosen').getAttribute('data-value')); }
        window.returnValue = document.getElementById('chosen').getAttribute('data-value');
        window.close();
    </script>
    <% } %>
</body>
</html>
