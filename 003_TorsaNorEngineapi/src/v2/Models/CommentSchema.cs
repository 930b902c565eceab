using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CommentSchema.
 /// </summary>
    public sealed class CommentSchema : IEquatable<CommentSchema> {
        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        /// <value>The Value.</value>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the Location.
        /// </summary>
        /// <value>The Location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the DateTime.
        /// </summary>
        /// <value>The DateTime.</value>
        public string DateTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentSchema" /> class.
        /// </summary>
        public CommentSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// No defaults are set, so Value, Location and DateTime all start null.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        /// <summary>
        /// DateTime is a plain string here, so equality compares the text. Two strings that name
        /// the same moment in different formats are unequal.
        /// </summary>
        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CommentSchema other) {
            // Casting to object sends the typed overload through Equals(object), so both overloads
            // always agree.
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(CommentSchema left, CommentSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CommentSchema left, CommentSchema right) {
            return !object.Equals(left, right);
        }
    }
}
