using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    /// <summary>
    /// Equality covers all ten string properties, so requests that differ only in State or Nonce
    /// are unequal.
    /// </summary>
    public sealed class AuthorizationRequestSchema
         : IEquatable<AuthorizationRequestSchema>
    {
        
        /// <summary>
        /// Compared as plain strings, so letter case and surrounding spaces count when two requests
        /// are checked for equality.
        /// </summary>
        public String ClientId { get; set; }
        /// <summary>
        /// The culture of the client to request. May be null, empty or omitted.
        /// </summary>
        public String CultureCode { get; set; }
        /// <summary>
        /// The login hint that identifies the user to be authenticated by the authorization server
        /// </summary>
        public String LoginHint { get; set; }
        /// <summary>
        /// The value that will eventually be transmitted back to the redirect_uri as part of the id_token and
        /// is used to mitigate replay attacks according to OAuth 2.0 security best practices.
        /// </summary>
        public String Nonce { get; set; }
        /// <summary>
        /// A space-delimited, case-sensitive list of prompts that determine whether the platform should prompt
        /// the user for re-authentication and consent. Potential values are "none", "login" and "consent"
        /// </summary>
        public String Prompt { get; set; }
        /// <summary>
        /// The address the user will ultimately be redirected to at the conclusion of the OIDC workflow after a tool id_token has been returned.
        /// </summary>
        public String RedirectUri { get; set; }
        /// <summary>
        /// Must equal "form_post". This performs a form_post instead of embedding the id_token as a url fragment
        /// as part of the redirect in accordance with industry practices.
        /// </summary>
        public String ResponseMode { get; set; }
        /// <summary>
        /// Must equal "id_token". The type of response to generate which in this case is a JSON Web Token
        /// </summary>
        public String ResponseType { get; set; }
        /// <summary>
        /// Must equal "openid". Scope is an OAuth 2.0 artifact designed to allow requests of varying privilege levels.
        /// openid is the specific scope for OIDC.
        /// </summary>
        public String Scope { get; set; }
        /// <summary>
        /// An opaque unique value which links a request and its response together.
        /// </summary>
        public String State { get; set; }
        
        public AuthorizationRequestSchema()
        {
            SetupDefaults();
        }
        
        /// <summary>
        /// Nothing is defaulted, so ResponseMode, ResponseType and Scope stay null until the caller
        /// sets the values their comments require.
        /// </summary>
        private void SetupDefaults()
        {
        }
        
        /// <summary>
        /// Prints every property, Nonce and State included, so the text should be kept out of logs
        /// where those values matter.
        /// </summary>
        public override String ToString()
        {
            return this.PropertiesToString();
        }

        public override Boolean Equals(Object obj)
        {
            return this.EqualsByProperties(obj);
        }
        
        public Boolean Equals(AuthorizationRequestSchema other)
        {
            return this.Equals((Object) other);
        }

        /// <summary>
        /// The hash reads the mutable properties, so changing any of them after the instance is
        /// stored in a set or used as a dictionary key leaves it in the wrong bucket.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(AuthorizationRequestSchema left, AuthorizationRequestSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(AuthorizationRequestSchema left, AuthorizationRequestSchema right)
        {
            return !object.Equals(left, right);
        }
    }
}
