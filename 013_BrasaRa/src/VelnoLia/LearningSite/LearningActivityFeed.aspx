<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.LearningSite.LearningActivityFeed" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Learning Activity Feed</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="chkIncludePictures" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" />
        <asp:Literal ID="litTransformedXml" runat="server" />
        <asp:Button ID="lnkMoreButton" runat="server" Text="More" />
        <asp:HiddenField ID="HdnNumItemsDesired" runat="server" />
    </form>
</body>
</html>
