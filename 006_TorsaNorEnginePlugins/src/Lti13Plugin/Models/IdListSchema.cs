/*
 * Wraps a list of string ids. No list is created on construction, so Ids is null until a caller
 * assigns one. Equality, hashing and text all use the Sharpility property helpers.
 */
using System;
using System.Collections.Generic;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class IdListSchema
         : IEquatable<IdListSchema>
    {
        
        public System.Collections.Generic.List<String> Ids { get; set; }
        
        public IdListSchema()
        {
            // SetupDefaults is empty, so nothing here allocates Ids; adding to it before assigning
            // a list throws a NullReferenceException.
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
        
        public Boolean Equals(IdListSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            // Equals and GetHashCode rely on the same helper family; change them together so that
            // equal instances keep equal hashes.
            return this.PropertiesHash();
        }

        public static Boolean operator ==(IdListSchema left, IdListSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(IdListSchema left, IdListSchema right)
        {
            return !object.Equals(left, right);
        }
    }
}
