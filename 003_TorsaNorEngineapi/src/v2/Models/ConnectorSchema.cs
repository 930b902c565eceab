using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// ConnectorSchema.
 /// </summary>
    public sealed class ConnectorSchema : IEquatable<ConnectorSchema> {
        /// <summary>
        /// Gets or sets the ConnectorId.
        /// </summary>
        /// <value>The ConnectorId.</value>
        public string ConnectorId { get; set; }

        /// <summary>
        /// Gets or sets the ContentConnectorType.
        /// </summary>
        /// <value>The ContentConnectorType.</value>
        public string ContentConnectorType { get; set; }

        /// <summary>
        /// Gets or sets the Configuration.
        /// </summary>
        /// <value>The Configuration.</value>
        public Object Configuration { get; set; }

        /// <summary>
        /// Gets or sets the AdditionalInstanceInformation.
        /// </summary>
        /// <value>The AdditionalInstanceInformation.</value>
        public Object AdditionalInstanceInformation { get; set; }

        /// <summary>
        /// Gets or sets the Enabled.
        /// </summary>
        /// <value>The Enabled.</value>
        public bool? Enabled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorSchema" /> class.
        /// </summary>
        public ConnectorSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Enabled gets no default here, unlike CreateConnectorSchema, so a new instance holds null
        /// rather than true.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Configuration and AdditionalInstanceInformation are typed Object, so their share of
            // equality rests on whatever Equals the stored objects have.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            // The hash uses the same properties, so changing Configuration or Enabled after
            // storing an instance as a key changes its hash.
            return this.PropertiesHash();
        }

        public static bool operator ==(ConnectorSchema left, ConnectorSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorSchema left, ConnectorSchema right) {
            return !object.Equals(left, right);
        }
    }
}
