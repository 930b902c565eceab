/*
 * Data holder for a single nullable double, Scaled, with equality, hashing and text output handed
 * to Sharpility property helpers.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CompletionAmountSchema.
 /// </summary>
    public sealed class CompletionAmountSchema : IEquatable<CompletionAmountSchema> {
        /// <summary>
        /// Gets or sets the Scaled.
        /// </summary>
        /// <value>The Scaled.</value>
        public double? Scaled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompletionAmountSchema" /> class.
        /// </summary>
        public CompletionAmountSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Nothing is assigned here, so Scaled starts as null rather than 0.0, and readers must
        /// tell "not set" apart from zero.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CompletionAmountSchema other) {
            // The cast makes overload resolution pick Equals(object); without it this call would
            // bind to itself and recurse until the stack overflows.
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(CompletionAmountSchema left, CompletionAmountSchema right) {
            // object.Equals returns true for two nulls and false when only one side is null, so
            // the override runs only with two non-null operands.
            return object.Equals(left, right);
        }

        public static bool operator !=(CompletionAmountSchema left, CompletionAmountSchema right) {
            return !object.Equals(left, right);
        }
    }
}
