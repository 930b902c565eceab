<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.LearningSite.NewPlans" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>New Plans</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="litTransformedXml" runat="server" />
        <asp:Button ID="lnkMoreButton" runat="server" Text="More" />
        <asp:HiddenField ID="HdnNumItemsDesired" runat="server" />
    </form>
</body>
</html>
