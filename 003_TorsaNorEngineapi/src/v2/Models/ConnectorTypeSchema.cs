using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// ConnectorTypeSchema.
 /// </summary>
    public sealed class ConnectorTypeSchema : IEquatable<ConnectorTypeSchema> {
        /// <summary>
        /// Gets or sets the ContentConnectorType.
        /// </summary>
        /// <value>The ContentConnectorType.</value>
        public string ContentConnectorType { get; set; }

        /// <summary>
        /// Gets or sets the Version.
        /// </summary>
        /// <value>The Version.</value>
        public PluginVersionSchema Version { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        /// <value>The Name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Enabled.
        /// </summary>
        /// <value>The Enabled.</value>
        public bool? Enabled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorTypeSchema" /> class.
        /// </summary>
        public ConnectorTypeSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Enabled stays null here, and Version is not created, so readers must check Version for
        /// null.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Equality takes in Version, so it depends on PluginVersionSchema's own Equals as well
            // as the three plain properties.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorTypeSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            // The hash is built from the same properties and must stay consistent with Equals.
            return this.PropertiesHash();
        }

        public static bool operator ==(ConnectorTypeSchema left, ConnectorTypeSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorTypeSchema left, ConnectorTypeSchema right) {
            return !object.Equals(left, right);
        }
    }
}
