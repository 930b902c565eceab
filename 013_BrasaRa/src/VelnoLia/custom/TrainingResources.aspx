<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.custom.TrainingResources" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Training Resources</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="IncludeELearningResources" runat="server" />
        <asp:CheckBox ID="IncludeFileResources" runat="server" />
        <asp:CheckBox ID="IncludeLinkResources" runat="server" />
        <asp:CheckBox ID="IncludeCourseTitles" runat="server" />
        <asp:CheckBox ID="IncludeCoursesWithoutResources" runat="server" />
        <asp:DropDownList ID="TagOperator" runat="server"><asp:ListItem Value="OR" Text="Any tag" /><asp:ListItem Value="AND" Text="All tags" /></asp:DropDownList>
        <asp:CheckBoxList ID="cblTags" runat="server" OnDataBinding="cblTags_DataBinding" />
        <asp:TextBox ID="TxtSearch" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" />
        <asp:Literal ID="litTransformedXml" runat="server" />
        <asp:Button ID="lnkMoreButton" runat="server" Text="More" />
        <asp:HiddenField ID="HdnNumItemsDesired" runat="server" />
    </form>
</body>
</html>
