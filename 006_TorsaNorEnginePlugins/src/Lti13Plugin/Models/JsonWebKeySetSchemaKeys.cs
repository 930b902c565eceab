/*
 * Holds one entry of a key set as six string fields, taken as given with no parsing or validation.
 * All six are null after construction. Equality, hashing and text come from the Sharpility
 * property helpers.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class JsonWebKeySetSchemaKeys
         : IEquatable<JsonWebKeySetSchemaKeys>
    {
        
        /// <summary>
        /// Each field is stored as an unchecked string, and nothing here ties the value of one
        /// field to another.
        /// </summary>
        public String Kty { get; set; }
        
        public String E { get; set; }
        
        public String N { get; set; }
        
        public String Kid { get; set; }
        
        public String Alg { get; set; }
        
        public String Use { get; set; }
        
        public JsonWebKeySetSchemaKeys()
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
        
        public Boolean Equals(JsonWebKeySetSchemaKeys other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            // Kept on the same helper family as Equals, so two entries that compare equal also
            // hash the same, which dictionaries and sets depend on.
            return this.PropertiesHash();
        }

        public static Boolean operator ==(JsonWebKeySetSchemaKeys left, JsonWebKeySetSchemaKeys right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(JsonWebKeySetSchemaKeys left, JsonWebKeySetSchemaKeys right)
        {
            return !object.Equals(left, right);
        }
    }

}
