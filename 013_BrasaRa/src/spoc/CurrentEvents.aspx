<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.CurrentEvents" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Current Events</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
