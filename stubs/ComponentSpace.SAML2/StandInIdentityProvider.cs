// Stand-in for the SAML identity provider that the package ComponentSpace.SAML2 talks to (an outside sign-in service, not
// here): a plain local identity provider on this machine. It answers an AuthnRequest (HTTP-Redirect binding) with a form
// asking who signs in, then posts an unsigned SAML Response (HTTP-POST binding) with that NameID and an "email"
// attribute to the request's assertion consumer service. It keeps no session of its own: a LogoutRequest is answered at once
// with a LogoutResponse (success) at the service provider's single logout service, the appSetting
// SamlStandInServiceProviderLogoutUrl (HTTP-Redirect binding), with the RelayState.
// Its entity ID (the Issuer of its responses) is the appSetting SamlStandInIdentityProviderName.
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Web;
using System.Xml;

namespace ComponentSpace.SAML2
{
    public class StandInIdentityProvider : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        private static string EntityId
        {
            get { return ConfigurationManager.AppSettings["SamlStandInIdentityProviderName"] ?? "StandInIdentityProvider"; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string encoded = context.Request["SAMLRequest"];
            if (string.IsNullOrEmpty(encoded))
            {
                throw new HttpException(400, "No SAMLRequest.");
            }
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(Inflate(encoded));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("samlp", SAMLServiceProvider.ProtocolNamespace);
            string relayState = context.Request["RelayState"];

            XmlElement logout = doc.SelectSingleNode("/samlp:LogoutRequest", ns) as XmlElement;
            if (logout != null)
            {
                string logoutUrl = ConfigurationManager.AppSettings["SamlStandInServiceProviderLogoutUrl"];
                if (string.IsNullOrEmpty(logoutUrl))
                {
                    throw new HttpException(500, "The appSetting SamlStandInServiceProviderLogoutUrl is not set.");
                }
                string answer = string.Format(
                    "<samlp:LogoutResponse xmlns:samlp=\"{0}\" xmlns:saml=\"{1}\" ID=\"_{2}\" Version=\"2.0\" IssueInstant=\"{3}\" Destination=\"{4}\" InResponseTo=\"{5}\">"
                    + "<saml:Issuer>{6}</saml:Issuer><samlp:Status><samlp:StatusCode Value=\"{7}\"/></samlp:Status></samlp:LogoutResponse>",
                    SAMLServiceProvider.ProtocolNamespace, SAMLServiceProvider.AssertionNamespace, Guid.NewGuid().ToString("N"),
                    XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc), Escape(logoutUrl), Escape(logout.GetAttribute("ID")),
                    Escape(EntityId), SAMLServiceProvider.SuccessStatus);
                context.Response.Redirect(SAMLServiceProvider.RedirectUrl(logoutUrl, "SAMLResponse", answer, relayState), false);
                return;
            }
            XmlElement request = doc.SelectSingleNode("/samlp:AuthnRequest", ns) as XmlElement;
            if (request == null)
            {
                throw new HttpException(400, "The SAMLRequest is neither an AuthnRequest nor a LogoutRequest.");
            }

            string user = context.Request.HttpMethod == "POST" ? context.Request.Form["user"] : null;
            context.Response.ContentType = "text/html";
            // Any non-blank name posted in the form is signed in with no password or other check,
            // whereas a real identity provider authenticates the user before it issues a Response.
            if (string.IsNullOrWhiteSpace(user))
            {
                context.Response.Write("<html><body><h1>Sign in (" + HttpUtility.HtmlEncode(EntityId) + ")</h1><form method=\"post\">"
                    + "<label>E-mail <input name=\"user\" /></label>"
                    + Hidden("SAMLRequest", encoded) + Hidden("RelayState", relayState)
                    + "<input type=\"submit\" value=\"Sign in\" /></form></body></html>");
                return;
            }

            string acs = request.GetAttribute("AssertionConsumerServiceURL");
            string now = XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);
            string response = string.Format(
                "<samlp:Response xmlns:samlp=\"{0}\" xmlns:saml=\"{1}\" ID=\"_{2}\" Version=\"2.0\" IssueInstant=\"{3}\" Destination=\"{4}\" InResponseTo=\"{5}\">"
                + "<saml:Issuer>{6}</saml:Issuer><samlp:Status><samlp:StatusCode Value=\"{7}\"/></samlp:Status>"
                + "<saml:Assertion ID=\"_{8}\" Version=\"2.0\" IssueInstant=\"{3}\"><saml:Issuer>{6}</saml:Issuer>"
                + "<saml:Subject><saml:NameID Format=\"urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress\">{9}</saml:NameID></saml:Subject>"
                + "<saml:AttributeStatement><saml:Attribute Name=\"email\"><saml:AttributeValue>{9}</saml:AttributeValue></saml:Attribute></saml:AttributeStatement>"
                + "</saml:Assertion></samlp:Response>",
                SAMLServiceProvider.ProtocolNamespace, SAMLServiceProvider.AssertionNamespace, Guid.NewGuid().ToString("N"), now,
                Escape(acs), Escape(request.GetAttribute("ID")), Escape(EntityId), SAMLServiceProvider.SuccessStatus,
                Guid.NewGuid().ToString("N"), Escape(user.Trim()));
            context.Response.Write("<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(acs) + "\">"
                + Hidden("SAMLResponse", Convert.ToBase64String(Encoding.UTF8.GetBytes(response))) + Hidden("RelayState", relayState)
                + "<noscript><input type=\"submit\" value=\"Continue\" /></noscript></form></body></html>");
        }

        private static string Hidden(string name, string value)
        {
            return value == null ? "" : "<input type=\"hidden\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\" />";
        }

        private static string Escape(string value)
        {
            return System.Security.SecurityElement.Escape(value ?? string.Empty);
        }

        internal static string Inflate(string encoded)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(encoded)))
            using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(deflate, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
