/*
 * Data holder pairing a list of ConnectorContentListEntrySchema entries with a More string;
 * equality, hashing and ToString delegate to Sharpility property helpers, and == and != route
 * through Equals so every comparison path agrees.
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
 /// ConnectorContentListSchema.
 /// </summary>
    public sealed class ConnectorContentListSchema : IEquatable<ConnectorContentListSchema> {
        /// <summary>
        /// Gets or sets the ContentEntries.
        /// </summary>
        /// <value>The ContentEntries.</value>
        public List<ConnectorContentListEntrySchema> ContentEntries { get; set; }

        /// <summary>
        /// Gets or sets the More.
        /// </summary>
        /// <value>The More.</value>
        public string More { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorContentListSchema" /> class.
        /// </summary>
        public ConnectorContentListSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// No list is created here, so ContentEntries is null on a new instance; callers must
        /// assign one before adding entries or check for null before iterating.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(ConnectorContentListSchema other) {
            // Casting to object selects Equals(object); a direct Equals(other) would bind to this
            // same overload and recurse endlessly.
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(ConnectorContentListSchema left, ConnectorContentListSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorContentListSchema left, ConnectorContentListSchema right) {
            // Negates the same object.Equals call as ==, so the two operators never disagree.
            return !object.Equals(left, right);
        }
    }
}
