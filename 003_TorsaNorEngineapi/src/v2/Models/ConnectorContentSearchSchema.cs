using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;
using NodaTime;                             

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// ConnectorContentSearchSchema.
 /// </summary>
    public sealed class ConnectorContentSearchSchema : IEquatable<ConnectorContentSearchSchema> {
        /// <summary>
        /// Gets or sets the ConnectorId.
        /// </summary>
        /// <value>The ConnectorId.</value>
        public string ConnectorId { get; set; }

        /// <summary>
        /// Gets or sets the Search.
        /// </summary>
        /// <value>The Search.</value>
        public string Search { get; set; }

        /// <summary>
        /// Gets or sets the Since.
        /// </summary>
        /// <value>The Since.</value>
        public ZonedDateTime? Since { get; set; }

        /// <summary>
        /// Gets or sets the Context.
        /// </summary>
        /// <value>The Context.</value>
        public ConnectorContentSearchContextSchema Context { get; set; }

        /// <summary>
        /// Gets or sets the More.
        /// </summary>
        /// <value>The More.</value>
        public string More { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorContentSearchSchema" /> class.
        /// </summary>
        public ConnectorContentSearchSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// None of the five properties is defaulted. Since stays null unless set, and Context is
        /// not created, so code reading Context.Language must check Context for null first.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Since compares as a ZonedDateTime, which is equal only with the same local time,
            // offset and zone. Context compares through its own property-based Equals.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorContentSearchSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// Two nulls compare equal, and one null compares unequal.
        /// </summary>
        public static bool operator ==(ConnectorContentSearchSchema left, ConnectorContentSearchSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorContentSearchSchema left, ConnectorContentSearchSchema right) {
            return !object.Equals(left, right);
        }
    }
}
