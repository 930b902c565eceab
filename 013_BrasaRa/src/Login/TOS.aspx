<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Login.TOS" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Terms of Service</title>
</head>
<body>
    <form id="formTOS" runat="server">
        <div><%= TermsOfService %></div>
        <input type="hidden" id="urlIncludingHash" runat="server" />
        <% if (RequireAcceptance) { %><asp:Button ID="btnAccept" runat="server" Text="Accept" OnClick="formTOS_Submit" /><% } %>
        <script>document.getElementById("urlIncludingHash").value = window.location.href;</script>
    </form>
</body>
</html>
