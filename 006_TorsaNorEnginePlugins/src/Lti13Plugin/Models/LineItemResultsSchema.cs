/*
 * A List of LineItemResultSchema records that also overrides ToString, Equals and GetHashCode with
 * the Sharpility property helpers. This replaces the reference equality a plain List would use, so
 * == and != on two lists go through object.Equals and these overrides.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class LineItemResultsSchema
         : System.Collections.Generic.List<LineItemResultSchema>, IEquatable<LineItemResultsSchema>
    {
        public LineItemResultsSchema()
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
        
        public Boolean Equals(LineItemResultsSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(LineItemResultsSchema left, LineItemResultsSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(LineItemResultsSchema left, LineItemResultsSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
