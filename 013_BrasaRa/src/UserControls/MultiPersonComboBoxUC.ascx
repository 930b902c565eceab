<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.MultiPersonComboBoxUC" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<asp:Label ID="lblLabel" runat="server" AssociatedControlID="ComboBox1" />
<telerik:RadComboBox ID="ComboBox1" runat="server" AllowCustomText="true" EnableLoadOnDemand="true" />
<asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" Rows="3" />
