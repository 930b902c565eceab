<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Diagnostics.PageRoleCoverage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Page Role Coverage</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="startDirTB" runat="server" />
        <asp:Button ID="launchB" runat="server" Text="launchB" OnClick="launchB_Click" />
        <asp:Label ID="outputL" runat="server" />
        <asp:Label ID="lblPagesWithNoRoles" runat="server" />
    </form>
</body>
</html>
