<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.US.USD.Reports.CleNyTearEndReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>New York CLE Year-End Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>New York CLE Provider Year-End Report <%= Year %> (due <%= NextYear %>)</h1>
        <p>Year <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" /></p>
        <h2>Provider</h2>
        <p>Name <asp:TextBox ID="txtName" runat="server" /></p>
        <p>Address <asp:TextBox ID="txtAddress" runat="server" /></p>
        <p>Contact <asp:TextBox ID="txtContact" runat="server" /></p>
        <p>Telephone <asp:TextBox ID="txtPhone" runat="server" /></p>
        <p>E-mail <asp:TextBox ID="txtEmail" runat="server" /></p>
        <h2>Programs by format</h2>
        <table>
            <tr><td>1. Live classroom programs in New York</td><td><asp:Label ID="Label1" runat="server" /></td></tr>
            <tr><td>1. Live classroom programs outside New York</td><td><asp:Label ID="Label2" runat="server" /></td></tr>
            <tr><td>2. Fully interactive videoconference</td><td><asp:Label ID="Label3" runat="server" /></td></tr>
            <tr><td>3. Live lecture at another site</td><td><asp:Label ID="Label4" runat="server" /></td></tr>
            <tr><td>4. Live webcast</td><td><asp:Label ID="Label5" runat="server" /></td></tr>
            <tr><td>5. Recorded</td><td><asp:Label ID="Label6" runat="server" /></td></tr>
            <tr><td>6. Other (<asp:TextBox ID="txtOtherFormat" runat="server" />)</td><td><asp:Label ID="Label7" runat="server" /></td></tr>
        </table>
        <h2>Credit categories and financial aid</h2>
        <table>
            <tr><td>8a. Programs with ethics and professionalism credit</td><td><asp:Label ID="Label8a" runat="server" /></td></tr>
            <tr><td>8b. Programs with diversity, inclusion and elimination of bias credit</td><td><asp:Label ID="Label8b" runat="server" /></td></tr>
            <tr><td>9a. Financial aid requests</td><td><asp:Label ID="Label9a" runat="server" /></td></tr>
            <tr><td>9b. Financial aid granted</td><td><asp:Label ID="Label9b" runat="server" /></td></tr>
        </table>
        <h2>From 2023</h2>
        <table>
            <tr><td>8a. Ethics and professionalism</td><td><asp:Label ID="Label8a2023" runat="server" /></td></tr>
            <tr><td>8b. Diversity, inclusion and elimination of bias</td><td><asp:Label ID="Label8b2023" runat="server" /></td></tr>
            <tr><td>8c. Cybersecurity, privacy and data protection - ethics</td><td><asp:Label ID="Label8c2023" runat="server" /></td></tr>
            <tr><td>8d. Cybersecurity, privacy and data protection - general</td><td><asp:Label ID="Label8d2023" runat="server" /></td></tr>
            <tr><td>9a. Financial aid requests</td><td><asp:Label ID="Label9a2023" runat="server" /></td></tr>
            <tr><td>9b. Financial aid granted</td><td><asp:Label ID="Label9b2023" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
