<%@ Application Language="C#" Inherits="TorsaNor.Engine.api.util.EngineApplication" %>
