/*
 * Describes one result record: string ids, an optional score and maximum, a comment and a ScoreOf
 * string. Nothing here computes the score or checks it against the maximum. Equality, hashing and
 * text use the Sharpility property helpers.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class LineItemResultSchema
         : IEquatable<LineItemResultSchema>
    {
        
        public String Id { get; set; }
        
        public String UserId { get; set; }
        
        /// <summary>
        /// Nullable, so a result without a score stays null rather than 0. No range is enforced, so
        /// a score above ResultMaximum or below zero is stored as given.
        /// </summary>
        public Double? ResultScore { get; set; }
        
        public Double? ResultMaximum { get; set; }
        
        public String Comment { get; set; }
        
        public String ScoreOf { get; set; }
        
        public LineItemResultSchema()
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
        
        public Boolean Equals(LineItemResultSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(LineItemResultSchema left, LineItemResultSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(LineItemResultSchema left, LineItemResultSchema right)
        {
            // Same semantics as ==, inverted, so null compared with null gives false here.
            return !object.Equals(left, right);
        }
    }
}
