<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.spoc.TrainingResources" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Training Resources</title>
</head>
<body>
    <form id="form" runat="server">

    </form>
</body>
</html>
