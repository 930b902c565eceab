using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using ComponentSpace.SAML2;

namespace BrasaRa.DataObjects
{
    /// <summary>The site's SAML sign-in settings.</summary>
    public class SamlData
    {
        public const string SamlExceptionCookieName = "SamlException";

        /// <summary>What Save and Retrieve keep for an identity provider.</summary>
        public enum DataType
        {
            LocalAuthCertificateUs,
            LocalAuthPrivateUs,
            LocalAuthPublicUs
        }

        /// <summary>The trusted identity provider's name (its entity ID): web.config appSetting SamlIdProvider.</summary>
        public static string SamlIdProvider
        {
            get { return ConfigurationManager.AppSettings["SamlIdProvider"] ?? string.Empty; }
        }

        /// <summary>The kind of identity provider (e.g. "saml-azuread"): appSetting SamlAuthenticationType.</summary>
        public static string SamlAuthenticationType
        {
            get { return ConfigurationManager.AppSettings["SamlAuthenticationType"] ?? "saml"; }
        }

        /// <summary>
        /// Sets up SAML sign-in when the site has it enabled (or when forced): this site as service provider
        /// (appSetting SamlServiceProviderName, else the site's URL), its assertion consumer service, and the identity
        /// provider SamlIdProvider with its endpoints (appSettings SamlSingleSignOnServiceUrl, SamlSingleLogoutServiceUrl).
        /// </summary>
        public static void ConfigureSamlIntegration(bool force)
        {
            var config = new SystemConfiguration();
            if (!config.IsSamlAuthenticationEnabled && !force)
            {
                return;
            }

            var configuration = new ComponentSpace.SAML2.Configuration
            {
                ServiceProviderName = ConfigurationManager.AppSettings["SamlServiceProviderName"] ?? Paths.ApplicationRootUrl(true),
                AssertionConsumerServiceUrl = Paths.ApplicationRootUrl(true) + "SAML/AssertionConsumerService.aspx"
            };
            if (!string.IsNullOrWhiteSpace(SamlIdProvider))
            {
                configuration.PartnerIdentityProviders[SamlIdProvider] = new PartnerIdentityProvider
                {
                    Name = SamlIdProvider,
                    SingleSignOnServiceUrl = ConfigurationManager.AppSettings["SamlSingleSignOnServiceUrl"],
                    SingleLogoutServiceUrl = ConfigurationManager.AppSettings["SamlSingleLogoutServiceUrl"]
                };
            }
            SAMLController.Configuration = configuration;
            Velviro.DataAccess.Logger.Debug("SAML sign-in configured for the identity provider " + SamlIdProvider);
        }

        /// <summary>Throws, with a message for the administrator, when the SAML settings are incomplete.</summary>
        public static void ValidateSamlConfig()
        {
            if (SAMLController.Configuration == null)
            {
                ConfigureSamlIntegration(true);
            }
            if (string.IsNullOrWhiteSpace(SamlIdProvider))
            {
                throw new Exception("SAML is not configured: the appSetting SamlIdProvider is not set.");
            }
            PartnerIdentityProvider partner;
            if (!SAMLController.Configuration.PartnerIdentityProviders.TryGetValue(SamlIdProvider, out partner)
                || string.IsNullOrWhiteSpace(partner.SingleSignOnServiceUrl))
            {
                throw new Exception("SAML is not configured: the appSetting SamlSingleSignOnServiceUrl is not set.");
            }
        }

        /// <summary>True when the current request's URL is under the service provider's name (the SAML audience).</summary>
        public static bool UrlMatchesSamlAudience()
        {
            string audience = ConfigurationManager.AppSettings["SamlServiceProviderName"] ?? Paths.ApplicationRootUrl(true);
            var context = HttpContext.Current;
            return context != null && context.Request.Url.AbsoluteUri.StartsWith(audience, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The message of a SAML sign-in failure carried by the cookie, which is then removed; empty when none.</summary>
        public static string GetSamlExceptionMessage(HttpRequest request, HttpResponse response)
        {
            HttpCookie cookie = request.Cookies[SamlExceptionCookieName];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                return string.Empty;
            }
            response.Cookies.Add(new HttpCookie(SamlExceptionCookieName, string.Empty) { Path = "/", Expires = DateTime.UtcNow.AddDays(-1) });
            return HttpUtility.UrlDecode(cookie.Value);
        }

        /// <summary>Keeps a certificate of the identity provider (private key included for the Private types) in the system configuration.</summary>
        public void Save(string idProvider, DataType type, X509Certificate2 certificate)
        {
            byte[] data = type == DataType.LocalAuthPrivateUs
                ? certificate.Export(X509ContentType.Pkcs12)
                : certificate.Export(X509ContentType.Cert);
            new SystemConfiguration().SetSystemConfigurationValue(StorageName(idProvider, type), Convert.ToBase64String(data));
        }

        /// <summary>The certificate kept by Save; null when none (or an exception when throwIfMissing).</summary>
        public object Retrieve(string idProvider, DataType type, bool throwIfMissing)
        {
            string stored = new SystemConfiguration().GetSystemConfigurationValue(StorageName(idProvider, type));
            if (string.IsNullOrEmpty(stored))
            {
                if (throwIfMissing)
                {
                    throw new Exception("No " + type + " is saved for the identity provider " + idProvider + ".");
                }
                return null;
            }
            return new X509Certificate2(Convert.FromBase64String(stored));
        }

        private static string StorageName(string idProvider, DataType type)
        {
            return "SamlData." + idProvider + "." + type;
        }

        /// <summary>A cookie that carries a SAML sign-in failure to the login page.</summary>
        public static HttpCookie CreateSamlExceptionCookie(string message)
        {
            return new HttpCookie(SamlExceptionCookieName, HttpUtility.UrlEncode(message))
            {
                Path = "/",
                HttpOnly = true,
                Expires = DateTime.UtcNow.AddMinutes(5)
            };
        }
    }
}
