<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.LoginViaWindows" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Login</title>
</head>
<body>
    <p><%= HttpUtility.HtmlEncode(Status) %></p>
    <%= Script %>
</body>
</html>
