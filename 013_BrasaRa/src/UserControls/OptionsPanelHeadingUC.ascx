<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.OptionsPanelHeadingUC" %>
<asp:Literal ID="stylesForPageHeader" runat="server" />
<h1 id="H1" runat="server"><asp:Literal ID="Literal1" runat="server" /><asp:Image ID="imgDown" runat="server" /><asp:Image ID="imgWarning" runat="server" Visible="false" /></h1>
