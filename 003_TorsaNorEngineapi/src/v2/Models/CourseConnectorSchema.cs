using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CourseConnectorSchema.
 /// </summary>
    public sealed class CourseConnectorSchema : IEquatable<CourseConnectorSchema> {
        /// <summary>
        /// Gets or sets the ConnectorId.
        /// </summary>
        /// <value>The ConnectorId.</value>
        public string ConnectorId { get; set; }

        /// <summary>
        /// Gets or sets the ConnectorIdForContent.
        /// </summary>
        /// <value>The ConnectorIdForContent.</value>
        public string ConnectorIdForContent { get; set; }

        /// <summary>
        /// Gets or sets the ConnectorName.
        /// </summary>
        /// <value>The ConnectorName.</value>
        public string ConnectorName { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CourseConnectorSchema" /> class.
        /// </summary>
        public CourseConnectorSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// All three strings start null.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // ConnectorId and ConnectorIdForContent are separate properties, and both count in
            // equality. Records that share one but not the other are unequal.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CourseConnectorSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// object.Equals makes two nulls equal and one null unequal.
        /// </summary>
        public static bool operator ==(CourseConnectorSchema left, CourseConnectorSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CourseConnectorSchema left, CourseConnectorSchema right) {
            return !object.Equals(left, right);
        }
    }
}
