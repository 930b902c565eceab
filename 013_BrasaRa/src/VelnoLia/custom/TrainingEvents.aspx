<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.custom.TrainingEvents" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Training Events</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="IncludeEventDescriptions" runat="server" />
        <asp:CheckBox ID="IncludeOnlineClasses" runat="server" />
        <asp:CheckBox ID="IncludeFullClasses" runat="server" />
        <asp:DropDownList ID="TagOperator" runat="server"><asp:ListItem Value="OR" Text="Any tag" /><asp:ListItem Value="AND" Text="All tags" /></asp:DropDownList>
        <asp:CheckBoxList ID="cblTags" runat="server" OnDataBinding="cblTags_DataBinding" />
        <asp:CheckBoxList ID="cblOfficeLocations" runat="server" OnDataBinding="cblOfficeLocations_DataBinding" />
        <asp:TextBox ID="TxtSearch" runat="server" />
        <asp:TextBox ID="TxtNumFutureDays" runat="server" Text="60" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" />
        <asp:Literal ID="litTransformedXml" runat="server" />
        <asp:Button ID="lnkMoreButton" runat="server" Text="More" />
        <asp:HiddenField ID="HdnNumItemsDesired" runat="server" />
    </form>
</body>
</html>
