<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.AccessDenied" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Access Denied</title>
</head>
<body>
    <h1 id="h1" runat="server">Access Denied</h1>
    <p id="reason" runat="server">You do not have access to the requested page.</p>
    <p><asp:HyperLink ID="lnkBack" runat="server" NavigateUrl="javascript:history.back()">Back</asp:HyperLink></p>
</body>
</html>
