<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Manager.ComponentShim" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Manager</title>
</head>
<body>

</body>
</html>
