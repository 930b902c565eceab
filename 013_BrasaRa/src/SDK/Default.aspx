<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SDK.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SDK</title>
</head>
<body>
    <h1 id="h1" runat="server">VelreVio SDK API</h1>
</body>
</html>
