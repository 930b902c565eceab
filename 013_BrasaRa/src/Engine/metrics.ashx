<%@ WebHandler Language="C#" Class="TorsaNor.ScormContentPlayer.Util.Metrics.MetricsReportHandler" %>
