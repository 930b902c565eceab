<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.LearningActivityFeed" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Learning Activity Feed</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
