<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.TrainingCourseAttachmentRouter" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Course content</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
