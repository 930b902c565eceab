using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// AssetFileSchema.
 /// </summary>
    public sealed class AssetFileSchema : IEquatable<AssetFileSchema> {
        /// <summary>
        /// Gets or sets the Filename.
        /// </summary>
        /// <value>The Filename.</value>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the Destination.
        /// </summary>
        /// <value>The Destination.</value>
        public string Destination { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetFileSchema" /> class.
        /// </summary>
        public AssetFileSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Nothing is defaulted, so Filename and Destination stay null until a caller sets them.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Equality and GetHashCode both go by property values, so they must be kept in step,
            // and an instance changed while used as a hash key or set member can no longer be
            // found.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(AssetFileSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// object.Equals treats two nulls as equal and one null as unequal before calling Equals,
        /// so neither operator throws on null.
        /// </summary>
        public static bool operator ==(AssetFileSchema left, AssetFileSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(AssetFileSchema left, AssetFileSchema right) {
            return !object.Equals(left, right);
        }
    }
}
