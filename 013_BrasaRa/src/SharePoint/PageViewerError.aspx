<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.SharePoint.PageViewerError" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Error</title>
</head>
<body>

</body>
</html>
