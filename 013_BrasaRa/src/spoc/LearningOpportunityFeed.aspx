<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.LearningOpportunityFeed" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Learning Opportunity Feed</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
