/*
 * Carries a list of CourseSchema in Courses and, unlike CourseListSchema, no More string;
 * equality, hashing and text go through Sharpility property helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CourseListNonPagedSchema.
 /// </summary>
    public sealed class CourseListNonPagedSchema : IEquatable<CourseListNonPagedSchema> {
        /// <summary>
        /// Gets or sets the Courses.
        /// </summary>
        /// <value>The Courses.</value>
        public List<CourseSchema> Courses { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CourseListNonPagedSchema" /> class.
        /// </summary>
        public CourseListNonPagedSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Courses stays null after construction, so only an assigned list holds entries. Each
        /// CourseSchema added gets Launchable set to true by its own constructor.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CourseListNonPagedSchema other) {
            // Routes through Equals(object) so typed and untyped comparisons give the same answer;
            // calling Equals(other) without the cast would recurse.
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(CourseListNonPagedSchema left, CourseListNonPagedSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CourseListNonPagedSchema left, CourseListNonPagedSchema right) {
            // The inverse of ==, using the same null handling from object.Equals.
            return !object.Equals(left, right);
        }
    }
}
