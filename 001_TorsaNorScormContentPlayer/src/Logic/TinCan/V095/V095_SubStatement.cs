/*
 * Represents a 0.95 statement nested as the object of another statement. Id, Stored and Authority
 * always read null, and their setters throw InvalidArgumentException for any non-null value, so
 * only null can be assigned. Validate requires an actor, a verb and an object, forbids a nested
 * substatement as the object, and then calls Validate on each member that implements IValidatable.
 * UpConvert reuses the base copy logic with a V10_SubStatement target.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V095 {
    public class V095_SubStatement : V095_Statement, SubStatement, SubStatementOrRef, StatementTarget {

        private static string OBJECT_TYPE = "SubStatement";

        public V095_SubStatement() { }
        public V095_SubStatement(Actor actor, Verb verb, StatementTarget _object) : base(actor, verb, _object) { }

        public string ObjectType {
            get { return OBJECT_TYPE; }
            // The private setter discards its value, so ObjectType always reads "SubStatement".
            private set { }
        }

        public override string Id {
            get { return null; }
            set {
                if (value != null) {
                    throw new InvalidArgumentException("A SubStatement may not have an ID field");
                }
            }
        }

        public override NullableDateTime Stored {
            get { return null; }
            set {
                if(value != null){
                    throw new InvalidArgumentException("A SubStatement may not have a stored field");
                }
            }
        }

        public override Actor Authority {
            get { return null; }
            set {
                if (value != null) {
                    throw new InvalidArgumentException("A SubStatement may not have an authority property");
                }
            }
        }

        public override void Validate() {
            if (Actor == null) {
                throw new ValidationException("Substatement does not have an actor assigned.");
            }
            if (Verb == null) {
                throw new ValidationException("Substatement does not have a verb assigned.");
            }
            if (Object == null) {
                throw new ValidationException("Substatement does not have an object assigned.");
            }
            // Only one level of nesting is allowed, so a substatement's object may be an activity,
            // an agent or a statement reference, but not another substatement.
            if (Object is SubStatement) {
                throw new ValidationException("Substatements cannot contain another substatement");    
            }

            // Stored always reads null in this class, so its entry is always skipped; Id and
            // Authority are not checked here.
            object[] validatables = {
                Actor, Verb, Object, Result, Context, Timestamp, Stored
            };
            foreach (object validatable in validatables) {
                if (validatable != null && validatable is IValidatable) {
                    ((IValidatable) validatable).Validate();
                }
            }
        }
                 
        public override Statement UpConvert() {
            // This instance's Id, Stored and Authority read null, so UpConvertTo copies nulls into
            // those fields of the new substatement.
            return base.UpConvertTo(new V10_SubStatement());
        }
    }
}
