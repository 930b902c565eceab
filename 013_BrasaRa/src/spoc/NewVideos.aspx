<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.NewVideos" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>New Videos</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
