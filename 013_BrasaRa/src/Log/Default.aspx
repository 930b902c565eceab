<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Log.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Log</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnReset" runat="server" Text="Restart logging" OnClick="btnReset_Click" />
        <div style="font-family: monospace"><asp:Literal ID="litLog" runat="server" /></div>
    </form>
</body>
</html>
