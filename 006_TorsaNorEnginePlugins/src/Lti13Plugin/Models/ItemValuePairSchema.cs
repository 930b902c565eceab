/*
 * Pairs an item string with a value string. Neither is checked, so null, empty or repeated items
 * pass through unchanged. Formatting, equality and hashing use the Sharpility property helpers.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class ItemValuePairSchema
         : IEquatable<ItemValuePairSchema>
    {
        
        public String Item { get; set; }
        
        public String Value { get; set; }
        
        public ItemValuePairSchema()
        {
            SetupDefaults();
        }
        
        private void SetupDefaults()
        {
        }
        
        public override String ToString()
        {
            // The text form comes from the same property helpers as equality, so adding a property
            // changes ToString, Equals and GetHashCode together.
            return this.PropertiesToString();
        }

        public override Boolean Equals(Object obj)
        {
            return this.EqualsByProperties(obj);
        }
        
        public Boolean Equals(ItemValuePairSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(ItemValuePairSchema left, ItemValuePairSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(ItemValuePairSchema left, ItemValuePairSchema right)
        {
            // Negates object.Equals, so two null references are never unequal, and a null compared
            // with an instance always is.
            return !object.Equals(left, right);
        }
    }

}
