/*
 * Carries a single error message string, left null on construction. The typed Equals, both
 * operators and GetHashCode all lead back to the Sharpility property helpers, so comparisons agree
 * whichever route a caller takes.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class ResponseErrorSchema
         : IEquatable<ResponseErrorSchema>
    {
        
        /// <summary>
        /// No content check is made, so null, empty and whitespace messages are all kept as given.
        /// </summary>
        public String Message { get; set; }
        
        public ResponseErrorSchema()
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
        
        public Boolean Equals(ResponseErrorSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            // Matches Equals, so equal instances share a hash.
            return this.PropertiesHash();
        }

        public static Boolean operator ==(ResponseErrorSchema left, ResponseErrorSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(ResponseErrorSchema left, ResponseErrorSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
