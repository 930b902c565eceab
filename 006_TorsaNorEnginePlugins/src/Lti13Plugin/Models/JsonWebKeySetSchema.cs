/*
 * Models a key set as a list of JsonWebKeySetSchemaKeys entries. The list stays null until it is
 * assigned. Equality, hashing and text for the set go through the Sharpility property helpers, as
 * they do for each entry.
 */
using System;
using System.Collections.Generic;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class JsonWebKeySetSchema
         : IEquatable<JsonWebKeySetSchema>
    {
        
        /// <summary>
        /// Null after construction, because SetupDefaults adds nothing; an empty list and a null
        /// list are different states.
        /// </summary>
        public System.Collections.Generic.List<JsonWebKeySetSchemaKeys> Keys { get; set; }
        
        public JsonWebKeySetSchema()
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
        
        public Boolean Equals(JsonWebKeySetSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(JsonWebKeySetSchema left, JsonWebKeySetSchema right)
        {
            // Routing through object.Equals handles null operands before the override runs: two
            // nulls give true, and one null gives false.
            return object.Equals(left, right);
        }

        public static Boolean operator !=(JsonWebKeySetSchema left, JsonWebKeySetSchema right)
        {
            return !object.Equals(left, right);
        }
    }
}
