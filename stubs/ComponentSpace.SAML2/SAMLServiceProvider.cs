// Stand-in for the package ComponentSpace.SAML2 (no registry here serves it): a plain SAML 2.0 service provider.
// Requests go out by the HTTP-Redirect binding (deflated, base64); responses come back by HTTP-POST (base64 XML).
// Signatures are neither made nor checked: the stand-in identity provider is trusted by its configured name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Web;
using System.Xml;

namespace ComponentSpace.SAML2
{
    public static class SAMLServiceProvider
    {
        public const string ProtocolNamespace = "urn:oasis:names:tc:SAML:2.0:protocol";
        public const string AssertionNamespace = "urn:oasis:names:tc:SAML:2.0:assertion";
        public const string SuccessStatus = "urn:oasis:names:tc:SAML:2.0:status:Success";
        private const string PendingRequestKey = "ComponentSpace.SAML2.PendingRequestId";

        /// <summary>Sends the browser to the identity provider with an AuthnRequest; relayState comes back with the response.</summary>
        public static void InitiateSSO(HttpResponse response, string relayState, string partnerIdP)
        {
            var config = RequireConfiguration();
            var partner = RequirePartner(config, partnerIdP);
            if (string.IsNullOrEmpty(partner.SingleSignOnServiceUrl))
            {
                throw new SAMLException("No single sign-on service URL is configured for the identity provider " + partnerIdP + ".");
            }

            string id = "_" + Guid.NewGuid().ToString("N");
            string request = string.Format(
                "<samlp:AuthnRequest xmlns:samlp=\"{0}\" xmlns:saml=\"{1}\" ID=\"{2}\" Version=\"2.0\" IssueInstant=\"{3}\" Destination=\"{4}\" AssertionConsumerServiceURL=\"{5}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\"><saml:Issuer>{6}</saml:Issuer></samlp:AuthnRequest>",
                ProtocolNamespace, AssertionNamespace, id, XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc),
                Escape(partner.SingleSignOnServiceUrl), Escape(config.AssertionConsumerServiceUrl), Escape(config.ServiceProviderName));

            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                HttpContext.Current.Session[PendingRequestKey] = id;
            }
            response.Redirect(RedirectUrl(partner.SingleSignOnServiceUrl, "SAMLRequest", request, relayState), false);
        }

        /// <summary>
        /// Reads the identity provider's POSTed SAMLResponse: the issuer (partnerIdP), the subject's NameID and format,
        /// its attributes and the relay state. isInResponseTo tells whether it answers the request this session sent.
        /// </summary>
        public static void ReceiveSSO(HttpRequest request, out bool isInResponseTo, out string partnerIdP, out string nameIDFormat, out string userName, out IDictionary<string, string> attributes, out string relayState)
        {
            var config = RequireConfiguration();
            string encoded = request.Form["SAMLResponse"];
            if (string.IsNullOrEmpty(encoded))
            {
                throw new SAMLException("The request has no SAMLResponse.");
            }

            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(encoded)));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("samlp", ProtocolNamespace);
            ns.AddNamespace("saml", AssertionNamespace);

            var root = doc.SelectSingleNode("/samlp:Response", ns);
            if (root == null)
            {
                throw new SAMLException("The SAMLResponse is not a SAML 2.0 Response.");
            }

            var status = doc.SelectSingleNode("/samlp:Response/samlp:Status/samlp:StatusCode/@Value", ns);
            if (status == null || status.Value != SuccessStatus)
            {
                throw new SAMLException("The identity provider reported an error: " + (status == null ? "no status" : status.Value));
            }

            var issuer = doc.SelectSingleNode("/samlp:Response/saml:Issuer", ns) ?? doc.SelectSingleNode("/samlp:Response/saml:Assertion/saml:Issuer", ns);
            partnerIdP = issuer == null ? null : issuer.InnerText.Trim();
            if (partnerIdP == null || !config.PartnerIdentityProviders.ContainsKey(partnerIdP))
            {
                throw new SAMLException("The SAMLResponse comes from an unknown identity provider: " + partnerIdP);
            }

            var inResponseTo = root.Attributes["InResponseTo"];
            string pending = HttpContext.Current != null && HttpContext.Current.Session != null ? HttpContext.Current.Session[PendingRequestKey] as string : null;
            isInResponseTo = inResponseTo != null && pending != null && inResponseTo.Value == pending;

            // This stub does not read the assertion's Conditions (NotBefore, NotOnOrAfter),
            // whereas ComponentSpace checks the assertion's validity period along with its
            // signature.
            var nameId = doc.SelectSingleNode("/samlp:Response/saml:Assertion/saml:Subject/saml:NameID", ns);
            if (nameId == null)
            {
                throw new SAMLException("The SAML assertion has no subject.");
            }
            userName = nameId.InnerText.Trim();
            var format = nameId.Attributes["Format"];
            nameIDFormat = format == null ? null : format.Value;

            attributes = new Dictionary<string, string>();
            foreach (XmlNode attribute in doc.SelectNodes("/samlp:Response/saml:Assertion/saml:AttributeStatement/saml:Attribute", ns))
            {
                var name = attribute.Attributes["Name"];
                var value = attribute.SelectSingleNode("saml:AttributeValue", ns);
                if (name != null && !attributes.ContainsKey(name.Value))
                {
                    attributes.Add(name.Value, value == null ? string.Empty : value.InnerText);
                }
            }

            relayState = request.Form["RelayState"];
        }

        /// <summary>True when the identity provider has a single logout service.</summary>
        public static bool CanSLO(string partnerIdP)
        {
            var config = SAMLController.Configuration;
            PartnerIdentityProvider partner;
            return config != null && partnerIdP != null && config.PartnerIdentityProviders.TryGetValue(partnerIdP, out partner)
                && !string.IsNullOrEmpty(partner.SingleLogoutServiceUrl);
        }

        /// <summary>Sends the browser to the identity provider's single logout service with a LogoutRequest.</summary>
        public static void InitiateSLO(HttpResponse response, string logoutReason, string relayState, string partnerIdP)
        {
            var config = RequireConfiguration();
            var partner = RequirePartner(config, partnerIdP);
            if (string.IsNullOrEmpty(partner.SingleLogoutServiceUrl))
            {
                throw new SAMLException("The identity provider " + partnerIdP + " has no single logout service.");
            }

            string request = string.Format(
                "<samlp:LogoutRequest xmlns:samlp=\"{0}\" xmlns:saml=\"{1}\" ID=\"_{2}\" Version=\"2.0\" IssueInstant=\"{3}\" Destination=\"{4}\"{5}><saml:Issuer>{6}</saml:Issuer></samlp:LogoutRequest>",
                ProtocolNamespace, AssertionNamespace, Guid.NewGuid().ToString("N"), XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc),
                Escape(partner.SingleLogoutServiceUrl), logoutReason == null ? "" : " Reason=\"" + Escape(logoutReason) + "\"", Escape(config.ServiceProviderName));
            response.Redirect(RedirectUrl(partner.SingleLogoutServiceUrl, "SAMLRequest", request, relayState), false);
        }

        /// <summary>
        /// Reads the identity provider's LogoutRequest (isRequest) or its LogoutResponse to InitiateSLO (HTTP-Redirect binding):
        /// the issuer (partnerIdP), the request's reason and the relay state. A response that reports no success throws.
        /// </summary>
        public static void ReceiveSLO(HttpRequest request, out bool isRequest, out string logoutReason, out string partnerIdP, out string relayState)
        {
            var config = RequireConfiguration();
            isRequest = !string.IsNullOrEmpty(request.QueryString["SAMLRequest"]);
            string encoded = request.QueryString[isRequest ? "SAMLRequest" : "SAMLResponse"];
            if (string.IsNullOrEmpty(encoded))
            {
                throw new SAMLException("The request has no SAMLRequest or SAMLResponse.");
            }

            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(StandInIdentityProvider.Inflate(encoded));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("samlp", ProtocolNamespace);
            ns.AddNamespace("saml", AssertionNamespace);
            var root = doc.SelectSingleNode(isRequest ? "/samlp:LogoutRequest" : "/samlp:LogoutResponse", ns) as XmlElement;
            if (root == null)
            {
                throw new SAMLException("The message is not a SAML 2.0 " + (isRequest ? "LogoutRequest." : "LogoutResponse."));
            }

            var issuer = root.SelectSingleNode("saml:Issuer", ns);
            partnerIdP = issuer == null ? null : issuer.InnerText.Trim();
            RequirePartner(config, partnerIdP);
            var status = root.SelectSingleNode("samlp:Status/samlp:StatusCode/@Value", ns);
            if (!isRequest && (status == null || status.Value != SuccessStatus))
            {
                throw new SAMLException("The identity provider reported an error: " + (status == null ? "no status" : status.Value));
            }

            logoutReason = root.HasAttribute("Reason") ? root.GetAttribute("Reason") : null;
            relayState = request.QueryString["RelayState"];
        }

        private static Configuration RequireConfiguration()
        {
            if (SAMLController.Configuration == null)
            {
                throw new SAMLException("No SAML configuration is loaded.");
            }
            return SAMLController.Configuration;
        }

        private static PartnerIdentityProvider RequirePartner(Configuration config, string partnerIdP)
        {
            PartnerIdentityProvider partner;
            if (partnerIdP == null || !config.PartnerIdentityProviders.TryGetValue(partnerIdP, out partner))
            {
                throw new SAMLException("The identity provider " + partnerIdP + " is not configured.");
            }
            return partner;
        }

        internal static string RedirectUrl(string endpoint, string parameter, string message, string relayState)
        {
            byte[] deflated;
            using (var buffer = new MemoryStream())
            {
                using (var deflate = new DeflateStream(buffer, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(message);
                    deflate.Write(bytes, 0, bytes.Length);
                }
                deflated = buffer.ToArray();
            }

            var url = new StringBuilder(endpoint);
            url.Append(endpoint.Contains("?") ? "&" : "?").Append(parameter).Append('=').Append(HttpUtility.UrlEncode(Convert.ToBase64String(deflated)));
            if (!string.IsNullOrEmpty(relayState))
            {
                url.Append("&RelayState=").Append(HttpUtility.UrlEncode(relayState));
            }
            return url.ToString();
        }

        private static string Escape(string value)
        {
            return SecurityElementEscape(value ?? string.Empty);
        }

        private static string SecurityElementEscape(string value)
        {
            return System.Security.SecurityElement.Escape(value);
        }
    }
}
