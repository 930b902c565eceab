/*
 * Version 0.95 form of the statement query. Besides the shared filters, it reads actor, object and
 * instructor as JSON through the given converter, plus the context, authoritative and sparse
 * flags. UpdateState lets the base parse the common parameters first and then adds these. The
 * overrides take single-statement mode from StatementId, choose the output format from Sparse and
 * never mark a query as voided.
 */
using System;
using System.Collections;

using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;

using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

using TorsaNor.ScormContentPlayer.Util.Exceptions;

using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V095 {

	public class V095_StatementQueryObject : StatementQueryObject {
		
		public Actor Actor { get; set; }
		public StatementTarget Object { get; set; }
		/// <summary>
		/// Here Context is a flag, not a context object; it is set from the text of the "context"
		/// parameter.
		/// </summary>
		public bool Context { get; set; }
		public Actor Instructor { get; set; }

        // This is a query param in version 95 and unlimited dao returning version questions
        // mean we need a param.  Was a constructor parameter before
        public bool Authoritative { get; set; }
        public bool Sparse { get; set; }

        public override void UpdateState(JsonConverter jsonConverter, System.Collections.IDictionary paramMap) {
            base.UpdateState(jsonConverter, paramMap);

            string actor           = (string)paramMap["actor"];
            string _object         = (String)paramMap["object"];
            string context         = (String)paramMap["context"];
            string instructor      = (String)paramMap["instructor"];
            string authoritative   = (String)paramMap["authoritative"];
            string sparse          = (String)paramMap["sparse"];

            if (!String.IsNullOrEmpty(actor)) {
                // TinCanUtils.GetStringAsObject turns the JSON text into the requested type using
                // the passed converter, and the result is cast to that type.
                Actor = (Actor)TinCanUtils.GetStringAsObject(jsonConverter, "actor", actor, typeof(Actor));
            }

            if (!String.IsNullOrEmpty(_object)) {
                Object = (StatementTarget)TinCanUtils.GetStringAsObject(jsonConverter, "object", _object, typeof(StatementTarget));
            }

            if (!String.IsNullOrEmpty(context)) {
                // Context and authoritative call bool.Parse without a wrapper, so text other than
                // true or false surfaces as the FormatException that bool.Parse throws.
                Context = bool.Parse(context);
            }

            if (!String.IsNullOrEmpty(instructor)) {
                Instructor = (Actor)TinCanUtils.GetStringAsObject(jsonConverter, "instructor", instructor, typeof(Actor));
            }

            if (!String.IsNullOrEmpty(authoritative)) {
                Authoritative = bool.Parse(authoritative);
            }

            if (!String.IsNullOrEmpty(sparse)) {
                try {
                    this.Sparse = bool.Parse(sparse);
                } catch (Exception) {
                    throw new InvalidArgumentException("Invalid value given for sparse parameter: "
                        + sparse + ". Valid values are: true, false");
                }
            }
        }

        public override bool IsSingleStatementQuery() {
            // Any non-empty StatementId makes this a single-statement query; the base setter has
            // already required it to be a UUID.
            return !String.IsNullOrEmpty(StatementId);
        }

        public override string GetSingleStatementId() {
            if (!IsSingleStatementQuery()) {
                throw new InvalidOperationException("Cannot get single statement ID of non-single-statement query");
            }
            return StatementId;
        }

        public override StatementQueryFormat GetStatementQueryFormat() {
            // Sparse true asks for IDS, otherwise CANONICAL; since Sparse starts false, CANONICAL
            // is the default.
            return (!Sparse) ? StatementQueryFormat.CANONICAL : StatementQueryFormat.IDS;
        }

        public override bool IsVoidedQuery() {
            return false;
        }
	}
}
