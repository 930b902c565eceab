<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.FeaturedEvents" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Featured Events</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
