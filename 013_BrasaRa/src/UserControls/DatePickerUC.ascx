<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.DatePickerUC" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<table>
    <tr>
        <td><telerik:RadDatePicker ID="DatePicker1" runat="server" /></td>
        <td id="tdValidator" runat="server" visible="false">
            <asp:RequiredFieldValidator ID="Requiredfieldvalidator1" runat="server" ControlToValidate="DatePicker1" Enabled="false" ErrorMessage="*" />
        </td>
    </tr>
</table>
