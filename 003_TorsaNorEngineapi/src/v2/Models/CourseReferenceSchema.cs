using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CourseReferenceSchema.
 /// </summary>
    public sealed class CourseReferenceSchema : IEquatable<CourseReferenceSchema> {
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value>The Id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        /// <value>The Title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the Version.
        /// </summary>
        /// <value>The Version.</value>
        public int? Version { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CourseReferenceSchema" /> class.
        /// </summary>
        public CourseReferenceSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Version is a nullable int with no default. Null and 0 are distinct values, and equality
        /// treats them as different.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Id, Title and Version all count, so the same Id at two versions gives two unequal
            // references.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CourseReferenceSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// Two nulls compare equal, and one null compares unequal.
        /// </summary>
        public static bool operator ==(CourseReferenceSchema left, CourseReferenceSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CourseReferenceSchema left, CourseReferenceSchema right) {
            return !object.Equals(left, right);
        }
    }
}
