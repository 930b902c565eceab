<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.US.USD.Reports.CleActivityTable" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>New York CLE Activity Table</title>
    <style>table { border-collapse: collapse; } td { border: 1px solid; } .td-centered { text-align: center; } .td-pad-left { padding-left: 4px; } .td-footer { border: none; }</style>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hdnSaving" runat="server" />
        <h1>CLE Activity Table</h1>
        <p>Year <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" /> Provider <asp:TextBox ID="txtProvider" runat="server" /></p>
        <table>
            <tr><th>Program</th><th>Newly admitted</th><th>Ethics</th><th>Diversity</th><th>Cyber ethics</th><th>Cyber general</th><th>Date</th><th>Live fee</th><th>Recorded fee</th><th>Other fee</th><th>Aid requests</th><th>Aid granted</th></tr>
            <asp:Repeater ID="rptProgramRows" runat="server" OnItemDataBound="rptProgramRows_ItemDataBound">
                <ItemTemplate>
                    <tr>
                        <td><asp:HiddenField ID="hdnID" runat="server" Value='<%# Eval("ID") %>' /><%# HttpUtility.HtmlEncode(Eval("Name")) %></td>
                        <td>Y <asp:Label ID="lbNewAttyYes" runat="server" /> N <asp:Label ID="lbNewAttyNo" runat="server" /></td>
                        <td>Y <asp:Label ID="lbEthicsYes" runat="server" /> N <asp:Label ID="lbEthicsNo" runat="server" /></td>
                        <td>Y <asp:Label ID="lbDiversityYes" runat="server" /> N <asp:Label ID="lbDiversityNo" runat="server" /></td>
                        <td>Y <asp:Label ID="lblCyberEthicsYes" runat="server" /> N <asp:Label ID="lblCyberEthicsNo" runat="server" /></td>
                        <td>Y <asp:Label ID="lblCyberGeneralYes" runat="server" /> N <asp:Label ID="lblCyberGeneralNo" runat="server" /></td>
                        <td><asp:Label ID="lbDate" runat="server" /></td>
                        <td><asp:TextBox ID="txtFeeForLive" runat="server" Text='<%# Eval("AverageFeeForLiveParticipants") %>' /></td>
                        <td><asp:TextBox ID="txtFeeForRec" runat="server" Text='<%# Eval("AverageFeeForRecordedParticipants") %>' /></td>
                        <td><asp:TextBox ID="txtFeeForOther" runat="server" Visible='<%# Year < 2023 %>' Text='<%# Eval("AverageFeeForOtherParticipants") %>' /><asp:TextBox ID="txtFeeForOtherNew" runat="server" Visible='<%# Year >= 2023 %>' Text='<%# Eval("AverageFeeForOtherParticipants") %>' /></td>
                        <td><asp:TextBox ID="txtAidRequests" runat="server" Text='<%# Eval("NumberOfFinancialAidRequests") %>' /></td>
                        <td><asp:TextBox ID="txtAidGranted" runat="server" Text='<%# Eval("NumberOfFinancialAidGranted") %>' /></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClientClick="document.getElementById('hdnSaving').value='true';" OnClick="btnSave_Click" />
        <h2>Printable table</h2>
        <div id="divPrint" runat="server"></div>
    </form>
</body>
</html>
