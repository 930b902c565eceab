/*
 * Models a statement nested as another statement's object. Id, Stored and Authority always read as
 * null, and their setters throw on any non-null value. Version is kept in a private field so that
 * Validate can reject it later. Validate checks the required parts first, then asks each member
 * that can validate itself to do so.
 */
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10
{
    public class V10_SubStatement : V10_Statement, SubStatement
    {
        public static string OBJECT_TYPE = "SubStatement";

        private string _dummyVersion;

        public V10_SubStatement() : base()
        {
        }

        public V10_SubStatement(Actor actor, Verb verb, StatementTarget _object)
            : base(actor, verb, _object)
        {
        }

        public string ObjectType
        {
            get { return OBJECT_TYPE; }
            // Assignments are discarded, so ObjectType always reports OBJECT_TYPE.
            private set
            {
            }
        }

        public override string Id
        {
            get
            {
                return null;
            }
            // Assigning null is allowed and does nothing; any other value throws, so a
            // SubStatement never carries an id.
            set
            {
                if (value != null)
                {
                    throw new InvalidArgumentException("A SubStatement may not have an ID field");
                }
            }
        }

        public override NullableDateTime Stored
        {
            get
            {
                return null;
            }
            set
            {
                if (value != null)
                {
                    throw new InvalidArgumentException("A SubStatement may not have a stored field");
                }
            }
        }

        public override Actor Authority
        {
            get
            {
                return null;
            }
            set
            {
                if (value != null)
                {
                    throw new InvalidArgumentException("A SubStatement may not have an authority property");
                }
            }
        }

        public override string Version
        {
            get
            {
                return _dummyVersion;
            }
            // Unlike Id, Stored and Authority, a version is accepted and kept here, and is only
            // rejected when Validate runs.
            set
            {
                _dummyVersion = value;
            }
        }

        /// <summary>
        /// Checks run in order: actor, verb, object, nesting, then version. The first failure
        /// throws ValidationException, and the later checks are skipped.
        /// </summary>
        public override void Validate()
        {
            if (Actor == null)
            {
                throw new ValidationException("Substatement does not have an actor assigned.");
            }

            if (Verb == null)
            {
                throw new ValidationException("Substatement does not have a verb assigned.");
            }

            if (Object == null)
            {
                throw new ValidationException("Substatement does not have an object assigned.");
            }
            else if (Object is SubStatement)
            {
                // An object that is itself a SubStatement is rejected, so a SubStatement cannot
                // hold another one.
                throw new ValidationException("Substatements cannot contain another substatement.");
            }
            
            if (_dummyVersion != null)
            {
                throw new ValidationException("SubStatements cannot contain a version property.");
            }

            object[] validatables = new object[] {Actor, Verb, Object, Result, Context, Timestamp, Stored};
            foreach (object o in validatables)
            {
                // Null members are skipped, and so are members that do not implement IValidatable.
                if (o != null && o is IValidatable)
                {
                    ((IValidatable) o).Validate();
                }
            }
        }
    }
}
