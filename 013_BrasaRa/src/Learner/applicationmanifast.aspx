<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Learner.ManifestJson" ContentType="application/manifest+json" %>{
  "name": "<%= HttpUtility.JavaScriptStringEncode(Name) %>",
  "short_name": "<%= HttpUtility.JavaScriptStringEncode(ShortName) %>",
  "start_url": "<%= HttpUtility.JavaScriptStringEncode(StartUrl) %>",
  "display": "<%= HttpUtility.JavaScriptStringEncode(Display) %>"
}
