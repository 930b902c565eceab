/*
 * Collects CreateDispatchIdSchema items in Dispatches, each pairing an Id with a
 * CreateDispatchSchema payload; equality, hashing and text go through Sharpility property helpers.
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
 /// CreateDispatchListSchema.
 /// </summary>
    public sealed class CreateDispatchListSchema : IEquatable<CreateDispatchListSchema> {
        /// <summary>
        /// Gets or sets the Dispatches.
        /// </summary>
        /// <value>The Dispatches.</value>
        public List<CreateDispatchIdSchema> Dispatches { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateDispatchListSchema" /> class.
        /// </summary>
        public CreateDispatchListSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Dispatches starts null. Defaults live one level down: a new CreateDispatchSchema sets
        /// AllowNewRegistrations, Instanced and Enabled to true and RegistrationCap to 0.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CreateDispatchListSchema other) {
            // The cast sends the call to Equals(object); without it, overload resolution would
            // pick this method again.
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(CreateDispatchListSchema left, CreateDispatchListSchema right) {
            // For two non-null operands, object.Equals calls left.Equals(right), which reaches the
            // property-based override.
            return object.Equals(left, right);
        }

        public static bool operator !=(CreateDispatchListSchema left, CreateDispatchListSchema right) {
            return !object.Equals(left, right);
        }
    }
}
