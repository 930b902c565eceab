<%@ WebService Language="C#" Class="BrasaRa.WebServices.SkillSite" %>
