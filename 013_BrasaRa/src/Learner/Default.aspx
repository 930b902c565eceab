<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Learner.Default" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>VelreVio</title>
    <link rel="icon" href="<%= FavIcon %>" />
    <link rel="apple-touch-icon" href="<%= AppleTouchIcon %>" />
    <link rel="stylesheet" href="<%= DistPath %>styles.Common.css" />
    <link rel="stylesheet" href="<%= DistPath %>styles.Learner.css" />
</head>
<body>
    <div id="app"></div>
    <script>
        window.VelreVio = {
            version: "<%= Version %>",
            showWebPartBrowserWarning: <%= ShowWebPartBrowserWarning %>,
            denyInternetExplorer8: <%= DenyInternetExplorer8 %>,
            denyInternetExplorer9: <%= DenyInternetExplorer9 %>,
            denyInternetExplorer10: <%= DenyInternetExplorer10 %>,
            denyInternetExplorer: <%= DenyInternetExplorer %>,
            internetExplorerMessage: "<%= HttpUtility.JavaScriptStringEncode(InternetExplorerMessage ?? "") %>",
            globals: <%= Globals %>,
            resources: <%= Resources %>
        };
    </script>
    <script src="<%= LanguageResourcesSrc %>"></script>
    <script src="<%= DistPath %>entry.Learner.js"></script>
</body>
</html>
