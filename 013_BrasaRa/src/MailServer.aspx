<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.MailServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Mail</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
