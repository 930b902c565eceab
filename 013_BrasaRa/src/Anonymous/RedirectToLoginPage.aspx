<%@ Page Language="C#" AutoEventWireup="true" %>
<%-- Where the site sends a request for the login page (Global.asax.helpers.cs PreserveHashOnFormsAuthenticationRedirect,
     Learner/login.aspx): the browser goes on to the login page with its own address, the hash included, as the return address. --%>
<!DOCTYPE html>
<html>
<head>
    <title>Sign in</title>
    <script>window.location.replace("<%= ResolveUrl(System.Web.Security.FormsAuthentication.LoginUrl) %>?ReturnUrl=" + encodeURIComponent(window.location.pathname + window.location.search + window.location.hash));</script>
</head>
<body>
</body>
</html>
