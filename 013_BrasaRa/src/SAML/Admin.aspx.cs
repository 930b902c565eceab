/*
 * Lets an administrator import a certificate file into storage, and on every render shows whether
 * the SAML configuration validates and whether a certificate is already stored. The save happens
 * in the button's click handler, which runs before Page_PreRender in the page lifecycle, so the
 * header on a postback is worked out after that postback's save.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.SAML
{
    public class Admin : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lblHeader;
        protected TextBox txtUSCertPath;
        protected TextBox txtUSPassword;
        protected Button btnSaveCert;

        protected SamlData SamlData = new SamlData();

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // isValid becomes true only when ValidateSamlConfig returns without throwing;
            // otherwise the exception message stays in the header and no certificate check runs.
            bool isValid = false;
            try
            {
                SamlData.ValidateSamlConfig();
                isValid = true;
            }
            catch (Exception exception)
            {
                lblHeader.Text = exception.Message;
            }

            if (isValid)
            {
                // see if we have the latest certificate
                try
                {

                    // A null result or any exception from this lookup clears the header instead of
                    // reporting an error.
                    object cert = SamlData.Retrieve(SamlData.SamlIdProvider, SamlData.DataType.LocalAuthCertificateUs, false);
                    if (cert != null)
                    {
                        lblHeader.Text = "Certificate is saved.";
                    }
                    else
                    {
                        lblHeader.Text = string.Empty;
                    }
                }
                catch (Exception)
                {
                    lblHeader.Text = string.Empty;
                }
            }
        }

        protected void btnSaveCert_Click(object sender, EventArgs e)
        {
            // Nothing is imported when the path is empty or whitespace; an empty password is still
            // passed on.
            if (!String.IsNullOrWhiteSpace(txtUSCertPath.Text))
            {
                var cert = new X509Certificate2();
                // MachineKeySet places the private key in the machine key store rather than the
                // user profile, and Exportable lets it be exported later; a bad path or password
                // throws here uncaught.
                cert.Import(txtUSCertPath.Text,
                            txtUSPassword.Text,
                            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);


                // The same certificate object is saved under both the private and public data
                // types.
                SamlData.Save(SamlData.SamlIdProvider, SamlData.DataType.LocalAuthPrivateUs, cert);
                SamlData.Save(SamlData.SamlIdProvider, SamlData.DataType.LocalAuthPublicUs, cert);
            }
        }
    }
}
