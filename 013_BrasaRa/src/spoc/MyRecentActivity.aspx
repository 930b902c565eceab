<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.MyRecentActivity" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>My Recent Activity</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
