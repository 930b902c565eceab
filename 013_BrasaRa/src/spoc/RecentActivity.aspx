<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.RecentActivity" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Recent Activity</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
