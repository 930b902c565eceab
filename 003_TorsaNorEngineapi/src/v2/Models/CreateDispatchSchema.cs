using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;
using NodaTime;                             

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CreateDispatchSchema.
 /// </summary>
    public sealed class CreateDispatchSchema : IEquatable<CreateDispatchSchema> {
        /// <summary>
        /// Gets or sets the DestinationId.
        /// </summary>
        /// <value>The DestinationId.</value>
        public string DestinationId { get; set; }

        /// <summary>
        /// Gets or sets the CourseId.
        /// </summary>
        /// <value>The CourseId.</value>
        public string CourseId { get; set; }

        /// <summary>
        /// Gets or sets the AllowNewRegistrations.
        /// </summary>
        /// <value>The AllowNewRegistrations.</value>
        public bool? AllowNewRegistrations { get; set; }

        /// <summary>
        /// Gets or sets the Instanced.
        /// </summary>
        /// <value>The Instanced.</value>
        public bool? Instanced { get; set; }

        /// <summary>
        /// Gets or sets the RegistrationCap.
        /// </summary>
        /// <value>The RegistrationCap.</value>
        public int? RegistrationCap { get; set; }

        /// <summary>
        /// Gets or sets the ExpirationDate.
        /// </summary>
        /// <value>The ExpirationDate.</value>
        public ZonedDateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the Enabled.
        /// </summary>
        /// <value>The Enabled.</value>
        public bool? Enabled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateDispatchSchema" /> class.
        /// </summary>
        public CreateDispatchSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Four of the seven properties get defaults. DestinationId, CourseId and ExpirationDate
        /// stay null.
        /// </summary>
        private void SetupDefaults() {
            this.AllowNewRegistrations = new bool?(true);
            this.Instanced = new bool?(true);
            // RegistrationCap starts at 0, not null. A caller who leaves it alone gets 0, and null
            // has to be set explicitly.
            this.RegistrationCap = new int?(0);
            this.Enabled = new bool?(true);
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Because of these defaults, two freshly built instances compare equal. An instance
            // with any default cleared to null is unequal to a fresh one, and so is one with
            // ExpirationDate set in a different zone.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CreateDispatchSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(CreateDispatchSchema left, CreateDispatchSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CreateDispatchSchema left, CreateDispatchSchema right) {
            return !object.Equals(left, right);
        }
    }
}
