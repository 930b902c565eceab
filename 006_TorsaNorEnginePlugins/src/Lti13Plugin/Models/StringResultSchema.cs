/*
 * Wraps one string result, which is null until set. Formatting, equality and hashing come from the
 * Sharpility property helpers, and the typed Equals and both operators forward to the object
 * override so that every route agrees.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class StringResultSchema
         : IEquatable<StringResultSchema>
    {
        
        /// <summary>
        /// No check is made on content, so null, empty and any other string are stored as given.
        /// </summary>
        public String Result { get; set; }
        
        public StringResultSchema()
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
        
        public Boolean Equals(StringResultSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(StringResultSchema left, StringResultSchema right)
        {
            // object.Equals settles the null cases first: two nulls are equal, and one null is
            // not.
            return object.Equals(left, right);
        }

        public static Boolean operator !=(StringResultSchema left, StringResultSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
