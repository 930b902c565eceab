<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Learner.Player" %>
