<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SharePoint.PageViewer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Page Viewer</title>
</head>
<body>
    <form id="form1" runat="server">

    </form>
</body>
</html>
