/*
 * An access-token response model with no properties of its own. Construction runs an empty
 * defaults step. Text, equality and hashing all go through the Sharpility property helpers, so
 * every comparison path, including both operators, gives the same answer.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class AccessTokenResponseSchema
         : IEquatable<AccessTokenResponseSchema>
    {
        
        public AccessTokenResponseSchema()
        {
            // SetupDefaults assigns nothing, so the new instance is returned exactly as the field
            // initialisers leave it.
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
        
        public Boolean Equals(AccessTokenResponseSchema other)
        {
            // Casting to object makes this call bind to Equals(Object) instead of this overload,
            // so typed callers and untyped callers share one comparison.
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(AccessTokenResponseSchema left, AccessTokenResponseSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(AccessTokenResponseSchema left, AccessTokenResponseSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
