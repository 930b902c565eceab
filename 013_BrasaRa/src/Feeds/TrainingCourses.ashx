<%@ WebHandler Language="C#" Class="BrasaRa.Feeds.TrainingCourses" %>
