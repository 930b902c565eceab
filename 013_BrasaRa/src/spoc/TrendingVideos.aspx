<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.TrendingVideos" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Trending Videos</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
