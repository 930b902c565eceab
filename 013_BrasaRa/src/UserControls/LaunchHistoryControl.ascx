<%@ Control Language="C#" AutoEventWireup="true" Inherits="BrasaRa.UserControls.LaunchHistoryControl" %>

