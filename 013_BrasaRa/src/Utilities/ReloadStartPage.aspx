<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Utilities.ReloadStartPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>VelreVio</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
