<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.SearchCriteriaUC" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<asp:DropDownList ID="ddlFilter" runat="server" DataTextField="DisplayName" DataValueField="FieldName" AutoPostBack="true" OnSelectedIndexChanged="ddlFilter_SelectedIndexChanged" />
<asp:RadioButton ID="rbIs" runat="server" GroupName="rbIsIsNot" Text="is" Checked="true" />
<asp:RadioButton ID="rbIsNot" runat="server" GroupName="rbIsIsNot" Text="is not" />
<telerik:RadComboBox ID="ComboBox1" runat="server" AllowCustomText="true" EnableLoadOnDemand="true" />
<asp:TextBox ID="TextBox1" runat="server" />
