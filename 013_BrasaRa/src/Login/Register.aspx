<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Login.Register" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Register</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="reason" runat="server"></div>
    </form>
</body>
</html>
