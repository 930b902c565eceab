using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CreateConnectorSchema.
 /// </summary>
    public sealed class CreateConnectorSchema : IEquatable<CreateConnectorSchema> {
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
        /// Gets or sets the Enabled.
        /// </summary>
        /// <value>The Enabled.</value>
        public bool? Enabled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateConnectorSchema" /> class.
        /// </summary>
        public CreateConnectorSchema() {
            SetupDefaults();
        }

        private void SetupDefaults() {
            // Enabled defaults to true, so a new request is enabled unless the caller sets false
            // or null. ConnectorSchema leaves the same property null.
            this.Enabled = new bool?(true);
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Configuration is typed Object, so this part of equality rests on the stored object's
            // own Equals.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CreateConnectorSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// Two nulls compare equal, and one null compares unequal.
        /// </summary>
        public static bool operator ==(CreateConnectorSchema left, CreateConnectorSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CreateConnectorSchema left, CreateConnectorSchema right) {
            return !object.Equals(left, right);
        }
    }
}
