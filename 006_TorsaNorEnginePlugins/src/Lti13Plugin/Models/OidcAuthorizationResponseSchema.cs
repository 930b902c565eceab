/*
 * Holds a Jwt string and a State string as given, with no parsing or decoding of either and no
 * matching between them. Equality, hashing and text come from the Sharpility property helpers, and
 * both operators route through object.Equals.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class OidcAuthorizationResponseSchema
         : IEquatable<OidcAuthorizationResponseSchema>
    {
        
        /// <summary>
        /// Stored as an opaque string; nothing in this class reads or verifies its content.
        /// </summary>
        public String Jwt { get; set; }
        
        public String State { get; set; }
        
        public OidcAuthorizationResponseSchema()
        {
            SetupDefaults();
        }
        
        private void SetupDefaults()
        {
        }
        
        public override String ToString()
        {
            return this.PropertiesToString();
        }

        public override Boolean Equals(Object obj)
        {
            return this.EqualsByProperties(obj);
        }
        
        public Boolean Equals(OidcAuthorizationResponseSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(OidcAuthorizationResponseSchema left, OidcAuthorizationResponseSchema right)
        {
            // Two null operands compare equal here without calling the override, and one null
            // operand compares unequal.
            return object.Equals(left, right);
        }

        public static Boolean operator !=(OidcAuthorizationResponseSchema left, OidcAuthorizationResponseSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
