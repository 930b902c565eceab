<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.FeaturedVideos" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Featured Videos</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
