<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.BestRatedVideos" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Best Rated Videos</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
