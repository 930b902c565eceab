/*
 * Holds one optional integer result. The typed Equals forwards to the object override, and the two
 * operators wrap object.Equals, so every equality route ends in the same property comparison.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class IntegerResultSchema
         : IEquatable<IntegerResultSchema>
    {
        
        /// <summary>
        /// Nullable, so a missing result stays null rather than 0, and null and 0 remain distinct
        /// values.
        /// </summary>
        public Int32? Result { get; set; }
        
        public IntegerResultSchema()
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
        
        public Boolean Equals(IntegerResultSchema other)
        {
            // The cast to object selects the Equals(Object) overload; without it the call would
            // bind back to this method and recurse without end.
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(IntegerResultSchema left, IntegerResultSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(IntegerResultSchema left, IntegerResultSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
