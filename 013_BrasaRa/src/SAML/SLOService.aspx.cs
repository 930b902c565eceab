using System;
using System.Web.UI;
using ComponentSpace.SAML2;
using Profiscience.DataAccess;
using BrasaRa.WebComponents;

namespace BrasaRa.SAML
{
    /// <summary>
    /// The SAML 2 Single Logout service.
    /// </summary>
    public partial class SLOService : Page
    {
        /// <summary>
        /// The identity provider's answer to the LogoutRequest that Utilities.InitiateLogout sent (or its own LogoutRequest):
        /// the user is no longer signed in through SAML, is signed out here too and goes to the login page, with the relay
        /// state as the page to return to. A message that cannot be read is logged, and the sign-out still happens.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            bool isRequest;
            string logoutReason, partnerIdP, relayState = null;
            try
            {
                SAMLServiceProvider.ReceiveSLO(Request, out isRequest, out logoutReason, out partnerIdP, out relayState);
            }
            catch (Exception ex)
            {
                Logger.Error("SLOService: " + ex.Message);
            }

            if (User.Identity.IsAuthenticated)
            {
                new Framework().session.currentUser.preferences.SamlAuthenticated = false;
            }
            new Utilities().InitiateLogout(Response, relayState);
        }
    }
}
