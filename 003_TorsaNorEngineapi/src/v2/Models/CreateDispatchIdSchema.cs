using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CreateDispatchIdSchema.
 /// </summary>
    public sealed class CreateDispatchIdSchema : IEquatable<CreateDispatchIdSchema> {
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value>The Id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Data.
        /// </summary>
        /// <value>The Data.</value>
        public CreateDispatchSchema Data { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateDispatchIdSchema" /> class.
        /// </summary>
        public CreateDispatchIdSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Id and Data start null. Data is not created, so its defaults exist only once a
        /// CreateDispatchSchema is assigned.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Equality reaches into Data, so two wrappers with the same Id but different dispatch
            // settings are unequal.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CreateDispatchIdSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        /// <summary>
        /// object.Equals handles a null on either side.
        /// </summary>
        public static bool operator ==(CreateDispatchIdSchema left, CreateDispatchIdSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CreateDispatchIdSchema left, CreateDispatchIdSchema right) {
            return !object.Equals(left, right);
        }
    }
}
