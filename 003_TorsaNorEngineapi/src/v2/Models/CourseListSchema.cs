using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CourseListSchema.
 /// </summary>
    public sealed class CourseListSchema : IEquatable<CourseListSchema> {
        /// <summary>
        /// Gets or sets the Courses.
        /// </summary>
        /// <value>The Courses.</value>
        public List<CourseSchema> Courses { get; set; }

        /// <summary>
        /// Gets or sets the More.
        /// </summary>
        /// <value>The More.</value>
        public string More { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CourseListSchema" /> class.
        /// </summary>
        public CourseListSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Courses and More both start null, and Courses is not created, so check it before
        /// iterating.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Equality covers both Courses and More, so two lists with the same courses but
            // different More values are unequal.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CourseListSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// object.Equals handles a null on either side.
        /// </summary>
        public static bool operator ==(CourseListSchema left, CourseListSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CourseListSchema left, CourseListSchema right) {
            return !object.Equals(left, right);
        }
    }
}
