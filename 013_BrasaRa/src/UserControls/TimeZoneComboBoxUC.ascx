<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.TimeZoneComboBoxUC" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<telerik:RadComboBox ID="ComboBox1" runat="server" AllowCustomText="true" EnableLoadOnDemand="true" />
