/*
 * Represents an actor's account as a homepage plus name pair, with value equality over both
 * strings. The constructors that take values run Validate immediately. Equality and hashing use
 * the same two fields, so accounts can serve as dictionary keys. ToString redacts the name before
 * formatting it as name@homepage.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan 
{
    /// <summary>
    /// An account, to be used with an Agent object
    /// </summary>
    public class AgentAccount : IValidatable {
        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public String HomePage { get; set; }
        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public String Name { get; set; }

        public AgentAccount() : base() {
            
        }

        /// <summary>
        /// Copies by delegating to the value constructor, so the copy is validated too; a null
        /// source throws NullReferenceException when its HomePage is read.
        /// </summary>
        public AgentAccount(AgentAccount sourceAccount) : this(sourceAccount.HomePage, sourceAccount.Name) { }

        public AgentAccount(String homePage, String id) : base() {
            HomePage = homePage;
            Name = id;
            Validate();
        }

        public override bool Equals(object obj) {
            if (obj == null)
                return false;

            // Requires an exact type match, so an instance of a subclass never equals an
            // AgentAccount, even when both fields are identical.
            if (!obj.GetType().Equals(typeof(AgentAccount)))
                return false;

            AgentAccount o = (AgentAccount)obj;

            return
                string.Equals(HomePage, o.HomePage) &&
                string.Equals(Name, o.Name);
        }

        public override int GetHashCode() {
            return CommonFunctions.GenerateHashCode(new object[] {
                HomePage,
                Name
            });
        }

        /// <summary>
        /// Homepage is checked before name, so an account missing both reports the homepage error;
        /// an empty string fails the same way as null.
        /// </summary>
        public void Validate() {
            if (string.IsNullOrEmpty(HomePage))
                throw new Util.Exceptions.ValidationException("Account service homepage cannot be null");
            else if (!AbsoluteUri.IsValid(HomePage))
                throw new Util.Exceptions.ValidationException("Account Homepage is not a valid URI: " + HomePage);

            if (string.IsNullOrEmpty(Name))
                throw new Util.Exceptions.ValidationException("Account name cannot be null");
        }

        public override string ToString() {
            return string.Format("{0}@{1}", LogRedactor.Redact(Name), HomePage);
        }
    }
}
