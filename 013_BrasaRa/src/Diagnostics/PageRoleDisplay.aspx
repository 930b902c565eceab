<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Diagnostics.PageRoleDisplay" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Page Role Display</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="prtable" runat="server"></table>
    </form>
</body>
</html>
