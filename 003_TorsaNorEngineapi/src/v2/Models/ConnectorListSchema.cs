/*
 * Wraps a list of ConnectorSchema entries in ConnectorEntries, with equality, hashing and ToString
 * delegated to Sharpility property helpers.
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
 /// ConnectorListSchema.
 /// </summary>
    public sealed class ConnectorListSchema : IEquatable<ConnectorListSchema> {
        /// <summary>
        /// Gets or sets the ConnectorEntries.
        /// </summary>
        /// <value>The ConnectorEntries.</value>
        public List<ConnectorSchema> ConnectorEntries { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorListSchema" /> class.
        /// </summary>
        public ConnectorListSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// ConnectorEntries is left null, so an unset list and an empty list are different values a
        /// caller must handle.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorListSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            // ConnectorEntries has a public setter; changing it after storing an instance in a
            // hash-based collection can strand that instance if the hash reflects the property.
            return this.PropertiesHash();
        }

        public static bool operator ==(ConnectorListSchema left, ConnectorListSchema right) {
            // Both-null compares true and one-null compares false before any override runs.
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorListSchema left, ConnectorListSchema right) {
            return !object.Equals(left, right);
        }
    }
}
