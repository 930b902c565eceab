<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.AdminDataImportErrorWindow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Validation errors</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Repeater ID="rptValidationErrors" runat="server">
            <HeaderTemplate><table class="errors"><tr><th>Row</th><th>Column</th><th>Error</th></tr></HeaderTemplate>
            <ItemTemplate><tr><td><%# Eval("RowNumber") %></td><td><%# Server.HtmlEncode((string)Eval("ColumnName")) %></td><td><%# Server.HtmlEncode((string)Eval("Message")) %></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
