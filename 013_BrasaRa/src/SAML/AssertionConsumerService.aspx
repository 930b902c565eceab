<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SAML.AssertionConsumerService" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SAML</title>
</head>
<body>

</body>
</html>
