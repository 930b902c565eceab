<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrasaRa.Login.Default" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Login</title>
    <link rel="icon" href="<%= FavIcon %>" />
    <link rel="apple-touch-icon" href="<%= AppleTouchIcon %>" />
    <link rel="stylesheet" href="<%= DistPath %>styles.Common.css" />
    <link rel="stylesheet" href="<%= DistPath %>styles.Login.css" />
</head>
<body>
    <div id="app"></div>
    <noscript>
        <form method="post" action="<%= VelreVioRoot %>Login/">
            <input type="email" name="txtEmail" />
            <input type="password" name="txtPassword" />
            <input type="checkbox" name="chkAutomaticLogin" />
            <input type="submit" value="Log in" />
        </form>
    </noscript>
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
            resources: <%= Resources %>,
            model: <%= Model %>
        };
    </script>
    <script src="<%= LanguageResourcesSrc %>"></script>
    <script src="<%= DistPath %>entry.Login.js"></script>
</body>
</html>
