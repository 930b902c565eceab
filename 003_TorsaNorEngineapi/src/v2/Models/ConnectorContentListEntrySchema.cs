using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// ConnectorContentListEntrySchema.
 /// </summary>
    public sealed class ConnectorContentListEntrySchema : IEquatable<ConnectorContentListEntrySchema> {
        /// <summary>
        /// Gets or sets the ConnectorType.
        /// </summary>
        /// <value>The ConnectorType.</value>
        public string ConnectorType { get; set; }

        /// <summary>
        /// Gets or sets the ConnectorId.
        /// </summary>
        /// <value>The ConnectorId.</value>
        public string ConnectorId { get; set; }

        /// <summary>
        /// Gets or sets the Details.
        /// </summary>
        /// <value>The Details.</value>
        public ConnectorContentItemSchema Details { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorContentListEntrySchema" /> class.
        /// </summary>
        public ConnectorContentListEntrySchema() {
            SetupDefaults();
        }

        /// <summary>
        /// ConnectorType, ConnectorId and Details all start null, and Details is not created, so
        /// readers must check it for null.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Two entries are equal only when their Details also compare equal. That check defers
            // to ConnectorContentItemSchema's property-based equality.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorContentListEntrySchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// Both operators go through object.Equals, so null on either side is handled without a
        /// throw.
        /// </summary>
        public static bool operator ==(ConnectorContentListEntrySchema left, ConnectorContentListEntrySchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorContentListEntrySchema left, ConnectorContentListEntrySchema right) {
            return !object.Equals(left, right);
        }
    }
}
