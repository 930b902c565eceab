using System;
using System.ComponentModel.DataAnnotations;
using Sharpility;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;

namespace                     TorsaNor.Engine.api.v2.Models
{/// <summary>
 /// CreateRegistrationSchema.
 /// </summary>
    public sealed class CreateRegistrationSchema : IEquatable<CreateRegistrationSchema> {
        /// <summary>
        /// Gets or sets the CourseId.
        /// </summary>
        /// <value>The CourseId.</value>
        public string CourseId { get; set; }

        /// <summary>
        /// Gets or sets the Learner.
        /// </summary>
        /// <value>The Learner.</value>
        public LearnerSchema Learner { get; set; }

        /// <summary>
        /// Gets or sets the RegistrationId.
        /// </summary>
        /// <value>The RegistrationId.</value>
        public string RegistrationId { get; set; }

        /// <summary>
        /// Gets or sets the ForCredit.
        /// </summary>
        /// <value>The ForCredit.</value>
        public bool? ForCredit { get; set; }

        /// <summary>
        /// Gets or sets the XapiRegistrationId.
        /// </summary>
        /// <value>The XapiRegistrationId.</value>
        public string XapiRegistrationId { get; set; }

        /// <summary>
        /// Gets or sets the PostBack.
        /// </summary>
        /// <value>The PostBack.</value>
        public PostBackSchema PostBack { get; set; }

        /// <summary>
        /// Gets or sets the InitialRegistrationState.
        /// </summary>
        /// <value>The InitialRegistrationState.</value>
        public RegistrationSchema InitialRegistrationState { get; set; }

        /// <summary>
        /// Gets or sets the InitialSettings.
        /// </summary>
        /// <value>The InitialSettings.</value>
        public SettingsPostSchema InitialSettings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateRegistrationSchema" /> class.
        /// </summary>
        public CreateRegistrationSchema() {
            // Learner, PostBack, InitialRegistrationState and InitialSettings are not created
            // here. Each stays null until assigned, so code reading their members must check them
            // first.
            SetupDefaults();
        }

        private void SetupDefaults() {
            // ForCredit is the only default and starts true. A caller must set false or null to
            // override it.
            this.ForCredit = new bool?(true);
        }

        public override string ToString() {
            return this.PropertiesToString(false);
        }

        public override bool Equals(object obj) {
            // Equality reaches into the four nested records, so it depends on their own Equals.
            // Two registrations that differ only in XapiRegistrationId are unequal.
            return this.EqualsByProperties(obj);
        }

        public bool Equals(CreateRegistrationSchema other) {
            return Equals((object)other);
        }

        public override int GetHashCode() {
            // The hash is built from the same properties, so changing any of them, nested ones
            // included, alters it.
            return this.PropertiesHash();
        }

        public static bool operator ==(CreateRegistrationSchema left, CreateRegistrationSchema right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(CreateRegistrationSchema left, CreateRegistrationSchema right) {
            return !object.Equals(left, right);
        }
    }
}
