/*
 * Holds a reference to another statement by its ID, lowercasing IDs assigned through Id so that
 * Equals and GetHashCode ignore case for them. Validate rejects a missing ID or one that fails the
 * UUID check.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Newtonsoft.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    public class StatementRef : StatementTarget, SubStatementOrRef, IValidatable {

        public static readonly string OBJECT_TYPE = "StatementRef";

        private string id;

        public StatementRef() {
            
        }

        public StatementRef(string statementId) : this() {
            this.id = statementId;
        }

        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public string Id {
            get { return id; }
            // Empty input is stored as null so it counts as absent, while other input is
            // lowercased; for example "AB" becomes "ab".
            set {
                if (string.IsNullOrEmpty(value)) {
                    id = null;
                } else {
                    id = value.ToLowerInvariant();
                }
            }
        }

        public override bool Equals(object obj) {
            var other = obj as StatementRef;
            // A reference with a null ID never equals anything, not even itself, because the other
            // object's ID is checked first.
            if (other == null || other.Id == null) return false;

            return other.id.Equals(id);
        }

        public override int GetHashCode() {
            return id == null ? 0 : id.GetHashCode();
        }

        public string ObjectType {
            get { return OBJECT_TYPE; }
            // The setter discards every value, so ObjectType always returns OBJECT_TYPE.
            private set { }
        }

        public void Validate() {
            if (string.IsNullOrEmpty(Id) || !ValidationHelper.IsValidUUID(Id)) {
                // The error message shows both null and empty IDs as <null>.
                var repr = "<null>";
                if (!string.IsNullOrEmpty(Id)){
                    repr = Id;
                }
                throw new ValidationException("StatementRef must include an ID, and the ID must be a UUID. The current value of the field is: '"+repr+"'.");
            }
        }
    }
}
