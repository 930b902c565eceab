/*
 * Carries one message string, which construction leaves null. Equality, hashing and text come from
 * the Sharpility property helpers, and the typed Equals and both operators forward to the object
 * override.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class MessageSchema
         : IEquatable<MessageSchema>
    {
        
        /// <summary>
        /// A plain string with no length or content check; null and empty are kept as distinct
        /// values.
        /// </summary>
        public String Message { get; set; }
        
        public MessageSchema()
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
        
        public Boolean Equals(MessageSchema other)
        {
            // Casting to object keeps the call from selecting this same overload again.
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(MessageSchema left, MessageSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(MessageSchema left, MessageSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
