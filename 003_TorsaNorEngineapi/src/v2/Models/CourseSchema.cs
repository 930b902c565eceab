using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;
using NodaTime;                             

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CourseSchema.
 /// </summary>
    public sealed class CourseSchema : IEquatable<CourseSchema> {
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
        /// Gets or sets the XapiActivityId.
        /// </summary>
        /// <value>The XapiActivityId.</value>
        public string XapiActivityId { get; set; }

        /// <summary>
        /// Gets or sets the Updated.
        /// </summary>
        /// <value>The Updated.</value>
        public ZonedDateTime? Updated { get; set; }

        /// <summary>
        /// Gets or sets the WebPath.
        /// </summary>
        /// <value>The WebPath.</value>
        public string WebPath { get; set; }

        /// <summary>
        /// Gets or sets the Version.
        /// </summary>
        /// <value>The Version.</value>
        public int? Version { get; set; }

        /// <summary>
        /// Gets or sets the RegistrationCount.
        /// </summary>
        /// <value>The RegistrationCount.</value>
        public int? RegistrationCount { get; set; }

        /// <summary>
        /// Gets or sets the ActivityId.
        /// </summary>
        /// <value>The ActivityId.</value>
        public string ActivityId { get; set; }

        /// <summary>
        /// Gets or sets the CourseLearningStandard.
        /// </summary>
        /// <value>The CourseLearningStandard.</value>
        public CourseLearningStandardEnum? CourseLearningStandard { get; set; }

        /// <summary>
        /// Gets or sets the Launchable.
        /// </summary>
        /// <value>The Launchable.</value>
        public bool? Launchable { get; set; }

        /// <summary>
        /// Gets or sets the Connector.
        /// </summary>
        /// <value>The Connector.</value>
        public CourseConnectorSchema Connector { get; set; }

        /// <summary>
        /// Gets or sets the Metadata.
        /// </summary>
        /// <value>The Metadata.</value>
        public MetadataSchema Metadata { get; set; }

        /// <summary>
        /// Gets or sets the RootActivity.
        /// </summary>
        /// <value>The RootActivity.</value>
        public CourseActivitySchema RootActivity { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CourseSchema" /> class.
        /// </summary>
        public CourseSchema() {
            // The constructor only calls SetupDefaults, so Launchable is already true before any
            // object-initializer values are applied.
            SetupDefaults();
        }

        private void SetupDefaults() {
            // Launchable is the only default. Every other property, including Version and
            // RegistrationCount, starts null. Because the property is nullable, a caller can still
            // set it to null explicitly.
            this.Launchable = new bool?(true);
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Equality spans thirteen properties, including the nested Connector, Metadata and
            // RootActivity, so one differing field in any of them makes two courses unequal. A new
            // course is unequal to one whose Launchable was cleared to null.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CourseSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            // The hash covers the same properties, so a course changed after being stored in a
            // hash set or as a key is no longer found.
            return this.PropertiesHash();
        }

        public static bool operator ==(CourseSchema left, CourseSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CourseSchema left, CourseSchema right) {
            return !object.Equals(left, right);
        }
    }
}
