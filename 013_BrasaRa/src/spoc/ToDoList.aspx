<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.ToDoList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>To Do List</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
