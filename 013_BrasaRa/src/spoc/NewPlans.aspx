<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.NewPlans" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>New Plans</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
