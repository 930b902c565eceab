/*
 * Carries one optional flag. Text, equality and hashing go through the Sharpility property
 * helpers, and both operators go through object.Equals, so they agree with the Equals override.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class EnabledSchema
         : IEquatable<EnabledSchema>
    {
        
        /// <summary>
        /// Nullable, so an unset flag stays null, which is a different value from false.
        /// </summary>
        public Boolean? Enabled { get; set; }
        
        public EnabledSchema()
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
        
        public Boolean Equals(EnabledSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(EnabledSchema left, EnabledSchema right)
        {
            // object.Equals returns true for two nulls and false when only one side is null, so
            // the override runs only with two non-null operands.
            return object.Equals(left, right);
        }

        public static Boolean operator !=(EnabledSchema left, EnabledSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
