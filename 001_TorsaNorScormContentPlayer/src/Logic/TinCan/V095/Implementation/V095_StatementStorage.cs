/*
 * Adapts the shared statement storage to version 0.95 statements. On write,
 * CreateStatementRowParams adds to the base row parameters the actor's internal id, the context
 * instructor's id, and one SHA-1 hash parameter for each activity id taken from the statement's
 * object and its context activities. It also records whether the request's asserter carries an
 * authority. On query, AddVersionSpecificQueryParameters turns the fields of a
 * V095_StatementQueryObject into filter parameters. Activity metadata and attachment retrieval do
 * nothing, storing any attachment stream throws, and up-converting stored JSON always throws.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V095.Implementation {

    public class V095_StatementStorage : StatementStorage {

        public V095_StatementStorage(TinCanFacilities tcFacilities, ActivityStorage activityStorage) : base(tcFacilities, activityStorage) {
        }

        protected override void FetchActivityMetadata(TCAPIContext ctx, ActivityStorage activityStorage, Set<string> activityIds) {
            //Do nothing.  0.95 has no activity metadata.
        }

        public override List<SPParam> CreateStatementRowParams(TCAPIContext ctx, Statement statement) {
            List<SPParam> spParams = base.CreateStatementRowParams(ctx, statement);

            // A statement reaching this point must have an actor, since GetInternalId is called on
            // it without a null check.
            string actorId = statement.Actor.GetInternalId();
            string ctxInstrId = null;

            //activity ids are identifier strings, so the sha1 of the raw string.  They should not be simple fyi storeage oriented string references
            Set<string> activityIds = new Set<string>();
            // Only an activity object contributes its id here; an actor or statement reference as
            // the object adds nothing to the hash list.
            if(statement.Object is TinCanActivity){
                activityIds.Add(((TinCanActivity) statement.Object).Id);
            }
            if (statement.Context != null) {
                Context context = statement.Context;
                if(context.Instructor != null){
                    ctxInstrId = statement.Context.Instructor.GetInternalId();
                }
                if(context.ContextActivities != null) {
                    activityIds.AddRange(context.ContextActivities.GetActivityIds());
                }
            }

            spParams.Add(new EngineSPParam("actor_id", actorId));
            // ctxInstrId stays null when there is no context or no instructor, so the parameter is
            // still added, with a null value, rather than left out.
            spParams.Add(new EngineSPParam("ctx_instructor_id", ctxInstrId));

            // All these parameters share one name, so a statement whose object and context
            // activities give two distinct ids adds two ctx_activity_id_sha1 entries.
            foreach (string activityId in activityIds) {
                spParams.Add(new SPParam("ctx_activity_id_sha1", EncryptUtils.GetSha1Hash(activityId), SPParamType.BINARY));
            }

            // This flag comes from the request context's asserter, not from the statement's own
            // Authority field.
            spParams.Add(new EngineSPParam("authoritative", ctx.Asserter.Authority != null));

            return spParams;
        }

        protected override void AddVersionSpecificQueryParameters(StatementQueryObject queryObj, List<SPParam> spParams) {
            // Statements have a version attribute
            spParams.Add(SPParam.CreateNameConflictSPParam("version", TinCanVersion.V0_95, SPParamType.ENUM));

            // The cast requires the query object to be a V095_StatementQueryObject; any other
            // subtype throws InvalidCastException.
            V095_StatementQueryObject v95QueryObj = (V095_StatementQueryObject) queryObj;
			
            // Authoritative
            if (v95QueryObj.Authoritative) {
                // The parameter is added only when the flag is true, so a false value applies no
                // authority filter at all.
                spParams.Add(new EngineSPParam("authoritative", v95QueryObj.Authoritative));
            }

            //Data Query by Actor
            if (v95QueryObj.Actor != null) {
                string actorId = v95QueryObj.Actor.GetInternalId();
                spParams.Add(new EngineSPParam("actor_id", actorId));
            }

            //Data Query by Statement Target
            if (v95QueryObj.Object != null) {
                System.Type type = v95QueryObj.Object.GetType();
                // IsAssignableFrom lets any Actor subtype match, so agents and groups both filter
                // on their internal id.
                if(typeof(Actor).IsAssignableFrom(type)){
                    string targetId = ((Actor) v95QueryObj.Object).GetInternalId();
                    spParams.Add(new EngineSPParam("target_id", targetId));
                }else if(typeof(StatementRef).IsAssignableFrom(type)){
                    spParams.Add(new EngineSPParam("target_id", ((StatementRef) v95QueryObj.Object).Id));
                }else {
                    //must be an activity
                    byte[] sha1bytes = EncryptUtils.GetSha1Hash(((TinCanActivity) v95QueryObj.Object).Id);
                    // The Context flag redirects an activity filter. With an activity object and
                    // Context true, the hash is matched against context activities; with Context
                    // false, it is matched against the statement target.
                    string sqlParam = v95QueryObj.Context ? "ctx_activity_id_sha1" : "target_id";
                    spParams.Add(new EngineSPParam(sqlParam, sha1bytes));
                }
            }

            //Context Instructor Query
            if (v95QueryObj.Instructor != null) {
                string ctxInstrId = v95QueryObj.Instructor.GetInternalId();

                spParams.Add(new EngineSPParam("ctx_instructor_id", ctxInstrId));
            }
        }


        /// <summary>
        /// Callers receive null rather than an empty list.
        /// </summary>
        protected override List<AttachmentData> GetRequiredAttachments(StatementQueryObject queryObject, StatementsResult result) {
            //Do nothing.  0.95 has no attachments.
            return null;
        }

        protected override void StoreAttachments(Statement[] statements, MultipartInputStream attachments, HashSet<string> duplicateAttachmentSha2s) {
            // A null stream passes without error, so only requests that actually carry attachments
            // are rejected.
            if (attachments != null) {
                throw new InvalidArgumentException("Storing statements with attachments is not supported in 0.95");
            }

        }

        protected override Statement UpconvertStatementFromJson(TinCanVersion version, string statementJson) {
            string stmtId = null;
            try {
                // The id is read from the top-level JSON map only to enrich the error message; any
                // parse or lookup failure leaves stmtId null.
                stmtId = JsonConverter.DeserializeJSONToMap(statementJson)["id"].ToString();
            } catch (Exception) {
                //Couldn't get the statement id.  Proceed without it.
            }
            // This method never returns. The message ends with the statement id when it could be
            // read, and otherwise ends after the fixed text.
            throw new Exception("Attempted to up-convert data in 0.95 implementation. " + (stmtId != null ? "Statement ID: " + stmtId : ""));
        }

    }
}
