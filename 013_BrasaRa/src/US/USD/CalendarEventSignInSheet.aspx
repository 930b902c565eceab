<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.US.USD.CalendarEventSignInSheet" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Sign-in Sheet</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <h1>Sign-in sheet: <%= HttpUtility.HtmlEncode(CalendarEvent.Title) %></h1>
        <asp:UpdatePanel ID="panelUpdatePrint" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:RadioButtonList ID="rblTemplateType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblTemplateType_OnSelectedIndexChanged">
                    <asp:ListItem Value="0" Selected="True">Built-in templates</asp:ListItem>
                    <asp:ListItem Value="1">Custom templates</asp:ListItem>
                </asp:RadioButtonList>
                <p>Template <asp:DropDownList ID="ddlSignInSheetTemplates" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSignInSheetTemplates_OnSelectedIndexChanged" /></p>
                <p>Blank rows for speakers <asp:TextBox ID="txtNumAdditionalSpeakers" runat="server" Text="0" /></p>
                <p>Blank rows for attendees <asp:TextBox ID="txtNumAdditionalAttendees" runat="server" Text="0" /></p>
                <asp:RadioButtonList ID="rblAttendeeFilter" runat="server">
                    <asp:ListItem Value="0" Selected="True">All attendees</asp:ListItem>
                    <asp:ListItem Value="1">Only members of the audience</asp:ListItem>
                </asp:RadioButtonList>
                <asp:DropDownList ID="ddlAudienceSelector" runat="server" />
                <asp:Button ID="btnDownloadSignInSheet" runat="server" Text="Download sign-in sheet" OnClick="btnDownloadSignInSheet_Click" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Panel ID="pnlCustom" runat="server">
            <asp:UpdatePanel ID="panelUpdateCustom" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <h2>Templates</h2>
                    <asp:RadioButtonList ID="rblCustomTemplate" runat="server" AutoPostBack="true">
                        <asp:ListItem Value="0" Selected="True">Built-in</asp:ListItem>
                        <asp:ListItem Value="1">Custom</asp:ListItem>
                    </asp:RadioButtonList>
                    <asp:DropDownList ID="ddlTemplate" runat="server" />
                    <asp:Button ID="btnCustomDownloadTemplate" runat="server" Text="Download template" OnClick="btnCustomDownloadTemplate_OnClick" />
                    <asp:Button ID="btnCustomDeleteTemplate" runat="server" Text="Delete template" OnClientClick="return confirm('Delete this template?');" OnClick="btnCustomDeleteTemplate_OnClick" />
                    <asp:LinkButton ID="btnConfirmDelete" runat="server" Visible="false" OnClick="btnCustomDeleteTemplate_OnClick">Delete</asp:LinkButton>
                    <asp:LinkButton ID="btnDeleteCancel" runat="server" Visible="false">Cancel</asp:LinkButton>
                </ContentTemplate>
            </asp:UpdatePanel>
            <h2>New custom template (a .zip holding Classroom.docx and Online.docx)</h2>
            <telerik:RadAsyncUpload ID="radUploadTemplate" runat="server" />
            <asp:LinkButton ID="btnCancel" runat="server">Cancel</asp:LinkButton>
            <asp:Button ID="btnCreateTemplate" runat="server" Text="Create template" OnClick="btnCreateTemplate_Click" />
        </asp:Panel>
    </form>
</body>
</html>
