<%@ WebService Language="C#" Class="BrasaRa.WebServices.SharePointV2" %>
