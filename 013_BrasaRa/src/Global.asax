<%@ Application Language="C#" Inherits="BrasaRa.Global" %>
