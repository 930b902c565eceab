<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Learner.ReportViewer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblAccessError" runat="server" />
    </form>
</body>
</html>
