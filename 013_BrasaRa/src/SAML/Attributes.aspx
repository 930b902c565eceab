<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SAML.Attributes" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SAML Attributes</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="attributesDiv" runat="server">
            <asp:Repeater ID="attributesRepeater" runat="server">
                <HeaderTemplate><table></HeaderTemplate>
                <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode(Eval("Key")) %></td><td><%# HttpUtility.HtmlEncode(Eval("Value")) %></td></tr></ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </div>
    </form>
</body>
</html>
