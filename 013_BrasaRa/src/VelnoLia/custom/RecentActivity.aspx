<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.custom.RecentActivity" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Recent Activity</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="chkIncludePictures" runat="server" />
        <asp:CheckBox ID="IncludeActivitiesForEveryone" runat="server" />
        <asp:DropDownList ID="TagOperator" runat="server"><asp:ListItem Value="OR" Text="Any tag" /><asp:ListItem Value="AND" Text="All tags" /></asp:DropDownList>
        <asp:CheckBoxList ID="cblTags" runat="server" OnDataBinding="cblTags_DataBinding" />
        <asp:CheckBoxList ID="cblActivityTypes" runat="server" OnDataBinding="cblActivityTypes_DataBinding" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" />
        <asp:Literal ID="litTransformedXml" runat="server" />
        <asp:Button ID="lnkMoreButton" runat="server" Text="More" />
        <asp:HiddenField ID="HdnNumItemsDesired" runat="server" />
    </form>
</body>
</html>
