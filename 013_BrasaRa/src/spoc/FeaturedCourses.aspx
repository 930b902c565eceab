<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.FeaturedCourses" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Featured Courses</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
