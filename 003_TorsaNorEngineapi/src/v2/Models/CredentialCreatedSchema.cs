using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CredentialCreatedSchema.
 /// </summary>
    public sealed class CredentialCreatedSchema : IEquatable<CredentialCreatedSchema> {
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value>The Id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        /// <value>The Name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Secret.
        /// </summary>
        /// <value>The Secret.</value>
        public string Secret { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialCreatedSchema" /> class.
        /// </summary>
        public CredentialCreatedSchema() {
            SetupDefaults();
        }

        /// <summary>
        /// No defaults are set, so Id, Name and Secret all start null.
        /// </summary>
        private void SetupDefaults() {
        }

        public override string ToString() {
            // The text form is built from the properties, so it can carry Secret as well as Id and
            // Name.
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Secret counts in equality and in the hash. Two records with the same Id and Name but
            // different Secret are unequal.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CredentialCreatedSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            return this.PropertiesHash();
        }

        public static bool operator ==(CredentialCreatedSchema left, CredentialCreatedSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CredentialCreatedSchema left, CredentialCreatedSchema right) {
            return !object.Equals(left, right);
        }
    }
}
