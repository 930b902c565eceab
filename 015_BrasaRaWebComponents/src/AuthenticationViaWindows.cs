/*
 * Signs in the Windows-authenticated request user by stripping any domain from the logon name,
 * checking that a matching User record exists, then calling the shared network-alias sign-in.
 */
using System;
using System.Web;

using BrasaRa.DataObjects;

namespace BrasaRa.WebComponents
{
    public static class AuthenticationViaWindows
    {
        public static bool Enabled { get { return (new BrasaRa.DataObjects.SystemConfiguration()).IsWindowsIntegratedAuthenticationEnabled; } }
        /// <summary>
        /// False when the request carries no Windows logon identity, so SignIn rejects the request
        /// before any user lookup.
        /// </summary>
        public static bool IsAuthenticated { get { if (HttpContext.Current.Request.LogonUserIdentity == null) { return false; } return HttpContext.Current.Request.LogonUserIdentity.IsAuthenticated; } }

        public static void SignIn()
        {
            if (!IsAuthenticated)
            {
                throw new Exception("Anonymous Authentication is enabled for LoginViaWindows.aspx.  Windows Authentication is required.");
            }

            // get our network alias
            string networkAlias = "";
            if (HttpContext.Current.Request.LogonUserIdentity != null)
            {
                networkAlias = HttpContext.Current.Request.LogonUserIdentity.Name;
            }

            // skip any domain
            if (networkAlias.Contains(@"\"))
            {
                // Keeps only the text after the first backslash, so "DOMAIN\name" becomes "name".
                networkAlias = networkAlias.Substring(networkAlias.IndexOf(@"\") + 1);
            }

            // make sure we have a valid user
            User user = new User(new User.UserArguments { NetworkAlias = networkAlias });
            if (!user.Retrieved)
            {
                throw new Exception(networkAlias + " is not a valid user");
            }

            // sign in
            try
            {
                Authentication.SignInWithNetworkAlias(networkAlias, false);
            }
            catch (Exception ex)
            {
                // A failure whose message equals the "LoginFailed" resource is swallowed and
                // SignIn returns normally; any other exception is rethrown with its stack intact.
                if (ex.Message != DataUtils.GetGlobalResource("LoginFailed"))
                {
                    throw;
                }
            }
        }
    }
}
