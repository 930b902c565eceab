<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.OfficeLocationDropDownList" %>
<asp:DropDownList ID="ddlLocation" runat="server" OnSelectedIndexChanged="ddlLocation_SelectedIndexChanged" />
