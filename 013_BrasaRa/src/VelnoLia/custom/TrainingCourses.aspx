<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.VelnoLia.custom.TrainingCourses" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Training Courses</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="IncludeCourseDescriptions" runat="server" />
        <asp:DropDownList ID="CourseTypes" runat="server"><asp:ListItem Value="0" Text="All courses" /><asp:ListItem Value="1" Text="E-learning" /><asp:ListItem Value="2" Text="Instructor-led" /></asp:DropDownList>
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
