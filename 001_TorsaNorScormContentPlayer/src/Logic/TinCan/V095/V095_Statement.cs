/*
 * Models a 0.95 statement and converts it to the 1.0 model. Voided exposes the inherited __Voided
 * flag as a NullableBoolean that is either true or null, and __Version always reports 0.95 and
 * ignores writes. UpConvert creates a V10_Statement and passes it to UpConvertTo, which copies the
 * fields, converts a substatement object and the context activities, and links the result back to
 * this instance. V095_SubStatement reuses UpConvertTo with a V10_SubStatement target.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V095 {
    public class V095_Statement : Statement {

        private bool __authoritative;

        public V095_Statement() { }
        public V095_Statement(Actor actor, Verb verb, StatementTarget _object) : base(actor, verb, _object) { }

        public NullableBoolean Voided {
            // A false flag is reported as null, so this getter never yields a false value.
            get { return __Voided ? new NullableBoolean(true) : null; }
            // Null and false both clear the flag.
            set { __Voided = value != null && value.Value;}
        }

        public bool __Authoritative {
            get { return __authoritative; }
            set { __authoritative = value; }
        }

        public override TinCanVersion __Version {
            get { return TinCanVersion.V0_95; }
            set { }
        }
        
        public virtual Statement UpConvert() {
            return UpConvertTo(new V10_Statement());
        }

        protected virtual Statement UpConvertTo(Statement newer) {
            newer.Id = Id;
            newer.Actor = Actor;
            newer.Verb = Verb;
            newer.Object = Object;       
            // A substatement object must be a V095_SubStatement or the cast throws; it is replaced
            // by its own 1.0 conversion.
            if (newer.Object != null && newer.Object is SubStatement) {
                newer.Object = (V10_SubStatement) ((V095_SubStatement) newer.Object).UpConvert();
            }

            newer.Result = Result;
            if (Context != null) {
                // Context activities are converted on the clone, and the cast requires them to be
                // V095_ContextActivities.
                newer.Context = Context.Clone();
                if (newer.Context.ContextActivities != null) {
                    newer.Context.ContextActivities = ((V095_ContextActivities) newer.Context.ContextActivities).UpConvert();
                }
                // A substatement in the context's statement slot is dropped during conversion, not
                // converted.
                if (newer.Context.Statement != null && newer.Context.Statement is SubStatement) {
                    //Context.statement should not be a substatement anymore
                    newer.Context.Statement = null;
                }
            }
            newer.Timestamp = Timestamp;
            newer.Stored = Stored;
            newer.Authority = Authority;
            newer.__Voided = __Voided;
            // The new statement keeps a reference to this 0.95 source.
            newer.__PreviousVersionObject = this;

            return newer;
        }
    }
}
