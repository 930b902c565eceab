<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SAML.SLOService" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SAML Logout</title>
</head>
<body>
</body>
</html>
