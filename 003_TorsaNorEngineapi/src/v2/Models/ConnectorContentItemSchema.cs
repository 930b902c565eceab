using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;
using NodaTime;                             

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// ConnectorContentItemSchema.
 /// </summary>
    public sealed class ConnectorContentItemSchema : IEquatable<ConnectorContentItemSchema> {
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
        /// Gets or sets the Updated.
        /// </summary>
        /// <value>The Updated.</value>
        public ZonedDateTime? Updated { get; set; }

        /// <summary>
        /// Gets or sets the Metadata.
        /// </summary>
        /// <value>The Metadata.</value>
        public MetadataSchema Metadata { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorContentItemSchema" /> class.
        /// </summary>
        public ConnectorContentItemSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Updated is a nullable NodaTime ZonedDateTime with no default, so it stays null until a
        /// time is given.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Equality includes the nested Metadata, so it rests on MetadataSchema's own Equals. A
            // ZonedDateTime equals another only when local time, offset and zone all match, so the
            // same instant in two zones is unequal.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorContentItemSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// object.Equals returns true for two nulls and false for one null.
        /// </summary>
        public static bool operator ==(ConnectorContentItemSchema left, ConnectorContentItemSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorContentItemSchema left, ConnectorContentItemSchema right) {
            return !object.Equals(left, right);
        }
    }
}
