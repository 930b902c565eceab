<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.TrainingEvents" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Training Events</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
