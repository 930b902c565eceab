<%@ WebHandler Language="C#" Class="BrasaRa.Utilities.PLITemplateHandler" %>
