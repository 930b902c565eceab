<%@ Page Language="C#" AutoEventWireup="true" Inherits="TorsaNor.ScormContentPlayer.WebControls.UploadPage, TorsaNor.Engine" %>
<%-- Takes an uploaded course zip (field "Filedata") into the engine's upload folder. --%>
<html>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
