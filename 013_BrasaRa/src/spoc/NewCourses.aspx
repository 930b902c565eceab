<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.NewCourses" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>New Courses</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
