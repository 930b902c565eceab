<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.FeaturedPlans" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Featured Plans</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
