<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Learner.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Login</title>
</head>
<body>
    <form id="form1" runat="server">

    </form>
</body>
</html>
