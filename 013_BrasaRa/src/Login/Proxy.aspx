<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Login.Proxy" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Login</title>
</head>
<body>

</body>
</html>
