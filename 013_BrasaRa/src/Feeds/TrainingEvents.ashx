<%@ WebHandler Language="C#" Class="BrasaRa.Feeds.TrainingEvents" %>
