<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.AdminDataImport" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Data Import</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="divLoading" runat="server" style="display: none"><asp:Label ID="lblLoading" runat="server" Text="Loading..." /></div>
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadStyleSheetManager ID="RadStyleSheetManager1" runat="server" />
        <telerik:RadWindowManager ID="rwmMain" runat="server">
            <telerik:RadWindow ID="rdwErrors" runat="server" Title="Validation errors" NavigateUrl="~/AdminDataImportErrorWindow.aspx" Modal="true" />
        </telerik:RadWindowManager>
        <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server">
            <script type="text/javascript">
                function showValidationErrors() {
                    var w = document.getElementById('<%= rdwErrors.ClientID %>');
                    w.style.display = 'block';
                    return false;
                }
            </script>
            <h1><%= PageStateSummary %></h1>
        </telerik:RadCodeBlock>
        <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" OnAjaxRequest="RadAjaxManager1_AjaxRequest" />
        <input type="hidden" id="hdnCurrentStep" runat="server" />

        <asp:Panel ID="pnlStart" runat="server">
            <asp:Label ID="Label1" runat="server" Text="What would you like to do?" />
            <ul>
                <li><asp:LinkButton ID="btnGetImportTemplate" runat="server" Text="Get an import template" OnClick="btnGetImportTemplate_Click" CausesValidation="false" /><asp:Literal ID="Literal1" runat="server" Text=" - a CSV file with the columns of an import" /></li>
                <li><asp:LinkButton ID="btnImport" runat="server" Text="Import data" OnClick="btnImport_Click" CausesValidation="false" /><asp:Literal ID="Literal2" runat="server" Text=" - validate and import a CSV file" /></li>
                <li><asp:LinkButton ID="btnShowExport" runat="server" Text="Export data" OnClick="btnShowExport_Click" CausesValidation="false" /><asp:Literal ID="Literal3" runat="server" Text=" - the current data as a CSV file" /></li>
                <li><asp:LinkButton ID="btnRestore" runat="server" Text="Roll back an import" OnClick="btnRestore_Click" CausesValidation="false" /><asp:Literal ID="Literal4" runat="server" Text=" - remove the rows an import added" /></li>
            </ul>
        </asp:Panel>

        <asp:Panel ID="pnlImportType" runat="server">
            <asp:Literal ID="Literal5" runat="server" Text="Import type: " />
            <asp:DropDownList ID="ddlImportType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlImport_Changed" />
            <asp:RequiredFieldValidator ID="rfvImportType" runat="server" ControlToValidate="ddlImportType" ErrorMessage="Select an import type." Display="Dynamic" />
            <asp:PlaceHolder ID="plhImportFile" runat="server">
                <p>
                    <asp:Literal ID="Literal6" runat="server" Text="File (CSV): " />
                    <telerik:RadUpload ID="ruImportFile" runat="server" MaxFileInputsCount="1" />
                    <telerik:RadProgressManager ID="rpmImportFile" runat="server" />
                    <telerik:RadProgressArea ID="rpaImportFile" runat="server" />
                    <asp:CustomValidator ID="cvUpload" runat="server" OnServerValidate="ValidateImportFile" ErrorMessage="Choose a file to import." Display="Dynamic" />
                    <asp:Label ID="lblInvalidImportFile" runat="server" Visible="false" Text="The file could not be read as CSV." />
                </p>
            </asp:PlaceHolder>
            <asp:RadioButtonList ID="rblExportData" runat="server" />
            <asp:Label ID="lblImportSummary" runat="server" />
            <asp:PlaceHolder ID="plhImportParams" runat="server">
                <asp:Label ID="Label2" runat="server" Text="Options:" />
                <asp:CheckBoxList ID="cblImportParams" runat="server" />
            </asp:PlaceHolder>
            <asp:PlaceHolder ID="plhImportTempPath" runat="server">
                <asp:Label ID="lblImportTempLabel" runat="server" Text="Folder of the files to import: " />
                <asp:TextBox ID="tbxImportTempPath" runat="server" />
                <asp:CustomValidator ID="cvfImportPathValidator" runat="server" OnServerValidate="ValidateTempImportPath" ErrorMessage="The folder does not exist." Display="Dynamic" />
                <asp:Label ID="lblImportTempWarning" runat="server" />
            </asp:PlaceHolder>
        </asp:Panel>

        <asp:Panel ID="pnlError" runat="server">
            <asp:Label ID="Label3" runat="server" Text="The file cannot be imported: " />
            <asp:Label ID="lblError" runat="server" />
        </asp:Panel>

        <asp:Panel ID="pnlReviewValidation" runat="server">
            <asp:Literal ID="Literal7" runat="server" Text="Validation: " />
            <asp:Label ID="lblValidationCounts" runat="server" />
            <asp:PlaceHolder ID="plhValidateErrorSummary" runat="server">
                <p>
                    <asp:Literal ID="litViewErrorData" runat="server" Text="Some rows have errors and will not be imported. " />
                    <a id="lnkViewErrors" href="AdminDataImportErrorWindow.aspx" onclick="return showValidationErrors();">View the errors</a> |
                    <asp:LinkButton ID="btnShowErrorRows" runat="server" Text="Download the rows with errors" OnClick="btnShowErrorRows_Click" CausesValidation="false" />
                </p>
            </asp:PlaceHolder>
            <asp:RadioButtonList ID="rblFilterResults" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblFilterResults_Change" RepeatDirection="Horizontal">
                <asp:ListItem Value="All" Text="All" Selected="True" />
                <asp:ListItem Value="Errors" Text="Errors" />
                <asp:ListItem Value="Updated" Text="Updates" />
                <asp:ListItem Value="New" Text="New" />
            </asp:RadioButtonList>
            <asp:Literal ID="Literal8" runat="server" />
            <asp:LinkButton ID="lnkExport" runat="server" Visible="false" />
            <telerik:RadGrid ID="rgdResultDetails" runat="server" AllowPaging="true" PageSize="10" OnNeedDataSource="rgdResultDetails_NeedDataSource"
                OnItemCreated="rgdResultDetails_ItemCreated" OnItemDataBound="rgdResultDetails_ItemDataBound" />
            <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
        </asp:Panel>

        <asp:Panel ID="pnlUpdateColumns" runat="server">
            <p>Columns to write to rows that are updated:</p>
            <asp:CheckBoxList ID="cblColumns" runat="server" />
        </asp:Panel>

        <asp:Panel ID="pnlImportResults" runat="server">
            <asp:Literal ID="Literal9" runat="server" Text="Import results: " />
            <asp:Label ID="lblImportCounts" runat="server" />
            <asp:LinkButton ID="btnShowResultingErrors" runat="server" Text="Download the rows not imported" OnClick="btnShowResultingErrors_Click" CausesValidation="false" />
        </asp:Panel>

        <asp:Panel ID="pnlRestoreList" runat="server">
            <asp:Literal ID="Literal10" runat="server" Text="Imports: " />
            <asp:RadioButton ID="rbListAll" runat="server" GroupName="rbRestore" Text="All" Checked="true" AutoPostBack="true" OnCheckedChanged="rblRestore_CheckedChanged" />
            <asp:RadioButton ID="rbOnlyRollback" runat="server" GroupName="rbRestore" Text="Only those that can be rolled back" AutoPostBack="true" OnCheckedChanged="rblRestore_CheckedChanged" />
            <telerik:RadGrid ID="rgdDataImports" runat="server" AllowPaging="true" PageSize="20" AutoGenerateColumns="false" OnNeedDataSource="rdgDataImports_NeedData" OnItemCommand="rgdDataImports_ItemCommand">
                <MasterTableView DataKeyNames="ID" NoMasterRecordsText="No imports.">
                    <Columns>
                        <telerik:GridBoundColumn DataField="ImportDate" HeaderText="Date" />
                        <telerik:GridBoundColumn DataField="ImportTypeName" HeaderText="Type" />
                        <telerik:GridBoundColumn DataField="ImportedByFullName" HeaderText="Imported by" />
                        <telerik:GridBoundColumn DataField="WasRolledBack" HeaderText="Rolled back" />
                        <telerik:GridButtonColumn CommandName="Restore" Text="Select" UniqueName="RestoreColumn" />
                    </Columns>
                </MasterTableView>
            </telerik:RadGrid>
        </asp:Panel>

        <asp:Panel ID="pnlRestore" runat="server">
            <table>
                <tr><td><asp:Literal ID="Literal11" runat="server" Text="Imported on" /></td><td><asp:Label ID="lblImportDate" runat="server" /></td></tr>
                <tr><td><asp:Literal ID="Literal12" runat="server" Text="Imported by" /></td><td><asp:Label ID="lblImportedBy" runat="server" /></td></tr>
                <tr><td><asp:Literal ID="Literal13" runat="server" Text="Type" /></td><td><asp:Label ID="lblImportTypeName" runat="server" /></td></tr>
                <tr id="trRolledBack" runat="server">
                    <td><asp:Literal ID="Literal14" runat="server" Text="Rolled back on" /></td><td><asp:Label ID="lblRestoredDate" runat="server" /></td>
                    <td><asp:Literal ID="Literal15" runat="server" Text="by" /></td><td><asp:Label ID="lblRestoredBy" runat="server" /></td>
                </tr>
                <tr><td><asp:Literal ID="Literal16" runat="server" Text="Rows" /></td><td><asp:Label ID="lblSavedImportCounts" runat="server" /></td></tr>
            </table>
        </asp:Panel>

        <asp:Panel ID="pnlRestoreResults" runat="server">
            <asp:Literal ID="Literal17" runat="server" Text="Rollback results: " />
            <asp:Label ID="lblInsertRollbackCount" runat="server" />
            <asp:Label ID="lblErrorRollbackCount" runat="server" />
            <asp:Repeater ID="rptRollbackErrors" runat="server">
                <HeaderTemplate><table><tr><th>Row</th><th>Error</th></tr></HeaderTemplate>
                <ItemTemplate><tr><td><%# Eval("RowNumber") %></td><td><%# Server.HtmlEncode((string)Eval("Message")) %></td></tr></ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </asp:Panel>

        <asp:Panel ID="pnlButtons" runat="server">
            <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" CausesValidation="false" />
            <asp:Button ID="btnNewImport" runat="server" Text="New import" OnClick="btnNew_Click" CausesValidation="false" />
            <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
            <asp:Button ID="btnRollback" runat="server" Text="Roll back" OnClick="btnRollback_Click" CausesValidation="false" />
            <asp:Button ID="btnMenu" runat="server" Text="Menu" OnClick="btnMenu_Click" CausesValidation="false" />
        </asp:Panel>
    </form>
</body>
</html>
