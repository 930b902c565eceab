<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.ChangeLog.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Change Log</title>
</head>
<body>
    <h1><%= Heading %></h1>
    <div class="change-log"><%= ChangeLog %></div>
</body>
</html>
