<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Where the site sends a plain http request when it always uses SSL (Global.asax.helpers.cs TransitionToHttps): the browser goes on
     to the same address, the hash included, over https. --%>
<!DOCTYPE html>
<html>
<head>
    <title>Redirecting</title>
    <script>window.location.replace("https://" + window.location.host + window.location.pathname + window.location.search + window.location.hash);</script>
</head>
<body>
</body>
</html>
