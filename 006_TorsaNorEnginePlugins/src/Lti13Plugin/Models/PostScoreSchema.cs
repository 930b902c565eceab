/*
 * Gathers the fields of one score post: a user id, optional given and maximum scores, a comment, a
 * timestamp and two progress strings. Values are stored as set, with no cross-checks. Equality,
 * hashing and text use the Sharpility property helpers.
 */
using System;
using Sharpility.Extensions;

using NodaTime;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Models
{
    public sealed class PostScoreSchema
         : IEquatable<PostScoreSchema>
    {
        
        public String UserId { get; set; }
        
        /// <summary>
        /// Nullable, so an omitted score stays null rather than 0, and nothing keeps ScoreGiven at
        /// or below ScoreMaximum.
        /// </summary>
        public Double? ScoreGiven { get; set; }
        
        public Double? ScoreMaximum { get; set; }
        
        public String Comment { get; set; }
        
        /// <summary>
        /// Kept as a string, so no date parsing or time zone handling happens here; the format is
        /// whatever the caller sets.
        /// </summary>
        public String Timestamp { get; set; }
        
        public String ActivityProgress { get; set; }
        
        public String GradingProgress { get; set; }
        
        public PostScoreSchema()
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
        
        public Boolean Equals(PostScoreSchema other)
        {
            return this.Equals((Object) other);
        }

        public override Int32 GetHashCode()
        {
            return this.PropertiesHash();
        }

        public static Boolean operator ==(PostScoreSchema left, PostScoreSchema right)
        {
            return object.Equals(left, right);
        }

        public static Boolean operator !=(PostScoreSchema left, PostScoreSchema right)
        {
            return !object.Equals(left, right);
        }
    }

}
