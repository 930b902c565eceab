<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.custom.ToDoList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>To Do List</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="litTransformedXml" runat="server" />
    </form>
</body>
</html>
