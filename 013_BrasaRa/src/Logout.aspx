<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Logout" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Logout</title>
</head>
<body>
    <form id="form1" runat="server">
        <p><asp:Localize ID="locLogoutComplete" runat="server" Text="You have been logged out." /></p>
        <asp:Panel ID="pnlIntegratedLoginOptions" runat="server" Visible="false">
            <asp:HyperLink ID="lnkIntegratedLogin" runat="server" NavigateUrl="~/LoginViaWindows.aspx">Log in with your network account</asp:HyperLink>
            <asp:HyperLink ID="lnkAnonLogin" runat="server" NavigateUrl="~/Login/">Log in</asp:HyperLink>
        </asp:Panel>
    </form>
</body>
</html>
