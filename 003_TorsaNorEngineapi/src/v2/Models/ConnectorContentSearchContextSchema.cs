/*
 * Holds one Language string and serves as the Context of ConnectorContentSearchSchema;
 * comparisons, hashing and text output are handed to Sharpility property helpers.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// ConnectorContentSearchContextSchema.
 /// </summary>
    public sealed class ConnectorContentSearchContextSchema : IEquatable<ConnectorContentSearchContextSchema> {
        /// <summary>
        /// Gets or sets the Language.
        /// </summary>
        /// <value>The Language.</value>
        public string Language { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorContentSearchContextSchema" /> class.
        /// </summary>
        public ConnectorContentSearchContextSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Language stays null after construction because no default is assigned, unlike
        /// CreateDispatchSchema, whose SetupDefaults fills in values.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorContentSearchContextSchema other) {
            // The object cast avoids binding to this overload again, which would recurse forever.
            return Equals((object)other);
        }

        public override int GetHashCode() {
            // Equals and GetHashCode both go through Sharpility helpers; keep them in step, since
            // equal instances must hash alike for dictionaries and sets.
            return this.PropertiesHash();
        }

        public static bool operator ==(ConnectorContentSearchContextSchema left, ConnectorContentSearchContextSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorContentSearchContextSchema left, ConnectorContentSearchContextSchema right) {
            return !object.Equals(left, right);
        }
    }
}
