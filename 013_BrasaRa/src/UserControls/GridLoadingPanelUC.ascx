<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.GridLoadingPanelUC" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
