<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.PlansInProgress" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Plans In Progress</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
