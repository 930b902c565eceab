/*
 * Bundles a CreateRegistrationSchema with a LaunchLinkRequestSchema so both travel as one object;
 * equality, hashing and ToString delegate to Sharpility property helpers, and the operators reuse
 * that Equals.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CreateRegistrationWithLaunchLinkSchema.
 /// </summary>
    public sealed class CreateRegistrationWithLaunchLinkSchema : IEquatable<CreateRegistrationWithLaunchLinkSchema> {
        /// <summary>
        /// Gets or sets the Registration.
        /// </summary>
        /// <value>The Registration.</value>
        public CreateRegistrationSchema Registration { get; set; }

        /// <summary>
        /// Gets or sets the LaunchLink.
        /// </summary>
        /// <value>The LaunchLink.</value>
        public LaunchLinkRequestSchema LaunchLink { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateRegistrationWithLaunchLinkSchema" /> class.
        /// </summary>
        public CreateRegistrationWithLaunchLinkSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// Neither nested object is created here, so both start null; ForCredit defaults to true
        /// only once a caller constructs a CreateRegistrationSchema and assigns it to Registration.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CreateRegistrationWithLaunchLinkSchema other) {
            // Casting to object hands the call to the Equals(object) override; dropping the cast
            // would make this method call itself.
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(CreateRegistrationWithLaunchLinkSchema left, CreateRegistrationWithLaunchLinkSchema right) {
            // Two nulls compare equal, a null and a non-null compare unequal, and only non-null
            // pairs reach the override.
            return object.Equals(left, right);
        }

        public static bool operator !=(CreateRegistrationWithLaunchLinkSchema left, CreateRegistrationWithLaunchLinkSchema right) {
            return !object.Equals(left, right);
        }
    }
}
