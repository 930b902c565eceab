<%@ WebService Language="C#" Class="BrasaRa.WebServices.Training" %>
