<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.TrainingCourses" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Training Courses</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
