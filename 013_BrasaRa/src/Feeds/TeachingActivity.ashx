<%@ WebHandler Language="C#" Class="BrasaRa.Feeds.TeachingActivity" %>
