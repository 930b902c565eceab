// Stand-in for the package ComponentSpace.SAML2 (no registry here serves it): the SAML configuration the service provider uses.
using System;
using System.Collections.Generic;

namespace ComponentSpace.SAML2
{
    /// <summary>This site as a SAML service provider, and the identity providers it trusts, by name.</summary>
    public class Configuration
    {
        public Configuration()
        {
            PartnerIdentityProviders = new Dictionary<string, PartnerIdentityProvider>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The service provider's entity ID: the Issuer of its requests.</summary>
        public string ServiceProviderName { get; set; }

        /// <summary>Absolute URL that receives the identity provider's responses.</summary>
        public string AssertionConsumerServiceUrl { get; set; }

        public IDictionary<string, PartnerIdentityProvider> PartnerIdentityProviders { get; private set; }
    }

    /// <summary>A trusted identity provider: its entity ID (the Issuer of its responses) and its endpoints.</summary>
    public class PartnerIdentityProvider
    {
        public string Name { get; set; }
        public string SingleSignOnServiceUrl { get; set; }
        public string SingleLogoutServiceUrl { get; set; }
    }

    /// <summary>Holds the configuration in force; null until the application loads one.</summary>
    public static class SAMLController
    {
        public static Configuration Configuration { get; set; }
    }

    public class SAMLException : Exception
    {
        public SAMLException(string message) : base(message) { }
    }
}
