<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SAML.Admin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SAML Administration</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="lblHeader" runat="server" /></h1>
        <p>Certificate file (PFX): <asp:TextBox ID="txtUSCertPath" runat="server" /></p>
        <p>Password: <asp:TextBox ID="txtUSPassword" runat="server" TextMode="Password" /></p>
        <asp:Button ID="btnSaveCert" runat="server" Text="Save certificate" OnClick="btnSaveCert_Click" />
    </form>
</body>
</html>
