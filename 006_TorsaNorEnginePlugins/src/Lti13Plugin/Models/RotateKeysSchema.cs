/*
 * Holds an optional NodaTime ZonedDateTime expiry, which is null after construction. Equality,
 * hashing and text come from the Sharpility property helpers, and both operators route through
 * object.Equals.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class RotateKeysSchema
         : IEquatable<RotateKeysSchema>
    {
        
        /// <summary>
        /// A zoned value keeps its time zone along with the instant, so two values for the same
        /// instant in different zones are unequal ZonedDateTime values; null means no expiry has
        /// been set.
        /// </summary>
        public ZonedDateTime? Expiry { get; set; }
        
        public RotateKeysSchema()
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
        
        public Boolean Equals(RotateKeysSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(RotateKeysSchema left, RotateKeysSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(RotateKeysSchema left, RotateKeysSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
