/*
 * Logs the user out through SAML.Utilities.InitiateLogout, passing on the ReturnURL query value.
 */
using System;
using BrasaRa.DataObjects;
using System.Web.UI.WebControls;
using BrasaRa.SAML;
using BrasaRa.WebComponents;

namespace BrasaRa
{
    public partial class Logout : SS_BasePage
    {
        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            var returnUrl = Request.QueryString["ReturnURL"].ToStringOrDefault("");
            // Empty or whitespace values, and any address containing /SAML/SLOService.aspx, are
            // passed on as null.
            if (string.IsNullOrWhiteSpace(returnUrl)
                || returnUrl.Contains("/SAML/SLOService.aspx"))
            {
                returnUrl = null;
            }
            var loginSaml = new SAML.Utilities();
            loginSaml.InitiateLogout(Response, returnUrl);
        }

        #endregion
    }
}
