<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.custom.MyRecentActivity" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>My Recent Activity</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="chkIncludePictures" runat="server" />
        <asp:CheckBoxList ID="cblActivityTypes" runat="server" OnDataBinding="cblActivityTypes_DataBinding" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" />
        <asp:Literal ID="litTransformedXml" runat="server" />
        <asp:Button ID="lnkMoreButton" runat="server" Text="More" />
        <asp:HiddenField ID="HdnNumItemsDesired" runat="server" />
    </form>
</body>
</html>
