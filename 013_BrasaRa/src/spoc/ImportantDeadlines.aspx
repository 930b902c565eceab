<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.ImportantDeadlines" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Important Deadlines</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
