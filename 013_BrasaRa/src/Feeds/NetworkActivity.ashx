<%@ WebHandler Language="C#" Class="BrasaRa.Feeds.NetworkActivity" %>
