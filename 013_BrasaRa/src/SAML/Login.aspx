<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SAML.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SAML Login</title>
</head>
<body>

</body>
</html>
