<%@ WebHandler Language="C#" Class="BrasaRa.Utilities.CertificateTemplateHandler" %>
