using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Implementation {
    public class DocumentStorage : TinCanComponent {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (DocumentStorage));

        public ActorStorage ActorStorage { get; set; }
        public ActivityStorage ActivityStorage { get; set; }

        public DocumentStorage(TinCanFacilities tcFacilities, ActorStorage actorStorage, ActivityStorage activityStorage) : base (tcFacilities) {
            ActorStorage = actorStorage;
            ActivityStorage = activityStorage;
        }

        public Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId) {
            DbRow row = GetDocumentRow(documentContext, documentId);
            if (row == null) {
                return null;
            }

            Document doc = GetDocumentFromRow(documentContext, documentId, row);

            if (!Integration.Implementation.TinCanAllowDocumentRead(ctx.UpConvert(), doc.UpConvert())) {
                throw new ForbiddenException("Asserter cannot read document " + documentId);
            }

            // The object store key reuses the row's stored hash rather than recomputing it, so it
            // still matches when the row was written under an actor alias.
            string docObjKey = ObjectKeyMapper.DocumentObjectKey(documentContext, row.GetBytes("document_id_hash"));
            byte[] docContents = (byte[]) BaseObjectStore.get(docObjKey);

            // During upgrade to 1.84.0 we need to move any document with old (capital x) hash key types to its new (.Net style "X") hash keys
            if (docContents == null && ConfigurationManager.GetSystemSettings().XapiObjectStoreRepairs.IsSet(ObjectKeyRepairTypes.DocumentHashCase)) {
                // Only tried when the current key finds nothing and the repair flag is set. The
                // 2014 key joins tenant name, context parts and document id with "|" and hashes it
                // with SHA-1; the contents are moved so later reads hit the current key directly.
                string old2014KeyString = Get2014DocumentKeyString(ctx, documentContext, documentId);
                string oldDocObjKey = ObjectKeyMapper.DocumentObjectKey(documentContext, EncryptUtils.GetSha1Hash(old2014KeyString));

                docContents = (byte[]) BaseObjectStore.get(oldDocObjKey);
                if (docContents != null) {
                    Logger.InfoFormat("Found document with un-upgraded hash at {0}. Moving to {1}.", oldDocObjKey, docObjKey);
                    BaseObjectStore.move(oldDocObjKey, docObjKey);
                }
            }
            
            // The metadata row exists but its contents are in neither the current nor the old
            // location, which means the row and object store disagree.
            if (docContents == null) {
                throw new DataCorruptException("Could not find document storage row document with ID " + documentId + 
                    " on tenant " + ctx.ExternalConfiguration.EngineTenantName);
            }

            doc.Contents = docContents;

            return doc;
        }

        private Document GetDocumentFromRow(DocumentContext documtrentContext, string documentId, DbRow row) {
            Document newDocument = new Document();
            newDocument.Context = documtrentContext;
            newDocument.Id = documentId;
            newDocument.Updated = row.GetDateTime("updated");
            newDocument.ContentHash = row.GetString("content_hash");
            newDocument.ContentLength = row.GetLong("content_length");
            newDocument.ContentType = row.GetNullableString("content_type");
            newDocument.Authority = ActorStorage.GetAuthority(row.GetNullableString("asserter_id"));

            return newDocument;
        }

        /// <summary>
        /// Get the IDs of all documents for the given document context.
        /// </summary>
        /// <param name="documentContext">the context whose documents are listed</param>
        /// <param name="since">if not null, only documents updated after this time are listed</param>
        /// <returns>an array of the document ids stored for the context</returns>
        public string[] GetDocumentIds(DocumentContext documentContext, NullableDateTime since) {
            ArrayList docIds = new ArrayList();
            foreach (DbRow row in GetDocumentRows(documentContext, since)) {
                docIds.Add(row.GetString("document_id"));
            }

            return (string[]) docIds.ToArray(typeof (string));
        }

        /// <summary>
        /// Saves the document.
        /// </summary>
        /// <param name="ctx">context</param>
        /// <param name="document">document object to save</param>
        /// <param name="updateTag">the update tag of the changing document</param>
        /// <param name="mustNotExist">whether the document must not exist yet</param>
        public void SaveDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist) {
            ValidateTCAPIContextArgument(ctx);

            // Check for authority
            if (!Integration.Implementation.TinCanAllowDocumentWrite(ctx.UpConvert(), document.UpConvert())) {
                throw new ForbiddenException("Asserter cannot write document " + document.Id);
            }

            // First the things that can be calculated when the doc is saved
            document.ContentHash = EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(document.Contents));
            document.ContentLength = document.Contents.Length;

            // Ignore the timestamp
            document.Updated = DateTime.UtcNow;
            document.Authority = ctx.Asserter.Authority;

            // Now select out the basic handling info
            List<SPParam> spParams = new List<SPParam>();
            DocumentContext documtrentContext = document.Context;

            string activityId = null, actorId = null, registrationId = null;
            // State and activity-profile saves register the activity, and state and actor-profile
            // saves register the actor, so their internal ids can go into the key.
            if (documtrentContext is StateContext) {
                StateContext c = (StateContext) documtrentContext;
                activityId = ActivityStorage.AddActivity(ctx, new TinCanActivity(c.ActivityId));
                actorId = ActorStorage.AddActor(ctx, c.Actor);
                registrationId = c.RegistrationId;
            }
            else if (documtrentContext is ActivityProfileContext) {
                ActivityProfileContext c = (ActivityProfileContext) documtrentContext;
                activityId = ActivityStorage.AddActivity(ctx, new TinCanActivity(c.ActivityId));
            } else { // ActorProfileContext
                ActorProfileContext c = (ActorProfileContext) documtrentContext;
                actorId = ActorStorage.AddActor(ctx, c.Actor);
            }

            spParams.Add(SPParam.CreateNameConflictSPParam("version", ctx.DataModelVersion, SPParamType.ENUM));
            spParams.Add(new EngineSPParam("activity_id", activityId));
            spParams.Add(new EngineSPParam("actor_id", actorId));
            spParams.Add(new EngineSPParam("registration_id", registrationId));
            spParams.Add(new EngineSPParam("content_type", document.ContentType));
            spParams.Add(new SPParam("updated", document.Updated, SPParamType.BIGINT));
            spParams.Add(new EngineSPParam("content_length", document.ContentLength));
            // The raw SHA-1 bytes are stored here while document.ContentHash holds their hex form;
            // GetDocumentFromRow reads this column back as a string.
            spParams.Add(new SPParam("content_hash", EncryptUtils.GetSha1Hash(document.Contents), SPParamType.BINARY));
            spParams.Add(new EngineSPParam("document_id", document.Id));

            // The context hash is the id hash computed with a null document id, which lets
            // GetDocumentRows list every document of a context with one equality match.
            spParams.Add(new EngineSPParam("document_ctx_hash", GetDocumentContextHash(documtrentContext, actorId)));
            byte[] documentIdHash = GetAbsoluteDocumentIdHash(documtrentContext, actorId, document.Id);
            spParams.Add(new EngineSPParam("document_id_hash", documentIdHash));
            
            // Check for document
            DbRow existingRow = GetDocumentRow(documtrentContext, document.Id);
            if (existingRow != null) {
                Document existingDoc = GetDocumentFromRow(documtrentContext, document.Id, existingRow);
                // The existing document is checked separately because its stored authority may
                // differ from the new document's, and write permission may depend on it.
                if (!Integration.Implementation.TinCanAllowDocumentWrite(ctx.UpConvert(), existingDoc.UpConvert())) {
                    throw new ForbiddenException("Asserter cannot write document " + document.Id);
                }

                string existingDocHash = existingRow.GetString("content_hash");
                // The stored hash is compared case-sensitively to the freshly computed hex string,
                // while the update tag comparisons below ignore case.
                if (!existingDocHash.Equals(document.ContentHash)) {
                    if (document.Context is StateContext) {
                        // State documents accept an update with no tag at all: a null updateTag
                        // means an unconditional overwrite, otherwise the stored hash must match
                        // the tag case-insensitively.
                        bool acceptableUpdate = updateTag == null ||
                                                existingDocHash.ToLowerInvariant() == updateTag.ToLowerInvariant();

                        if (mustNotExist || !acceptableUpdate) {
                            throw new PreconditionFailedException(
                                "At least one of the following preconditions must be met: mustNotExist==true or acceptableUpdate==false");
                        }
                    }
                    else {
                        // Profile documents are stricter than state: overwriting different content
                        // requires an update tag, and a missing one is a conflict rather than a
                        // failed precondition.
                        if (!mustNotExist && string.IsNullOrEmpty(updateTag)) {
                            throw new ConflictException("Conflict between mustNotExist==false and empty updateTag");
                        }
                        // Reached only when updateTag is non-empty or mustNotExist is true, so
                        // ToLowerInvariant is not called on a null tag here; with mustNotExist
                        // true the || short-circuits first.
                        if (mustNotExist || existingDocHash.ToLowerInvariant() != updateTag.ToLowerInvariant()) {
                            throw new PreconditionFailedException(
                                "Either mustNotExist==true must be specified, or the existingDocHash must match the updateTag");
                        }
                    }
                }
                else {
                    // Same content and same authority means nothing would change, so both the row
                    // write and the object store write are skipped. Same content from a different
                    // authority still re-saves so the asserter is updated.
                    if (object.Equals(existingDoc.Authority, ctx.Asserter.Authority)) {
                        Logger.DebugFormat("Not re-saving identical document. {0}", documtrentContext);
                        return;
                    }
                }
            }
            // The authority row is added only after all precondition checks pass, so rejected
            // saves do not create it.
            spParams.Add(new EngineSPParam("asserter_id", ActorStorage.AddAuthority(ctx, ctx.Asserter.Authority)));

            // Now either update or put a new one
            if (existingRow != null) {
                List<SPParam> whereParams = new List<SPParam>();
                whereParams.Add(new EngineSPParam("document_id_hash", existingRow.GetBytes("document_id_hash")));

                // The row is matched by its stored id hash, so a row found under a different
                // actor alias is updated and takes the new id hash.
                TinCanUtils.UpdateTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, spParams, whereParams);
            }
            else {
                TinCanUtils.PutTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, spParams);
            }

            string docObjKey = ObjectKeyMapper.DocumentObjectKey(documtrentContext, documentIdHash);
            // Contents are written after the row, so a failure here leaves a row with no contents,
            // which GetDocument reports as corrupt.
            BaseObjectStore.set(docObjKey, document.Contents);
        }

        /// <summary>
        /// Gets the specified document row. Throws an exception if multiple rows are returned
        /// </summary>
        /// <param name="documtCtxt">the context of the document to get</param>
        /// <param name="documentId">the id of the document to get</param>
        /// <returns>
        /// Returns the document row, or null if there is none
        /// </returns>
        private DbRow GetDocumentRow(DocumentContext documtCtxt, string documentId) {
            DbRow[] docRows = GetDocumentRows(documtCtxt, null, documentId);
            // Row lookup by id hash should give at most one row; more means the table holds
            // conflicting rows for one key.
            if (docRows.Length > 1) {
                throw new Exception("Multiple rows found for the same document");
            }
            if (docRows.Length != 1) {
                return null;
            }
            return docRows[0];
        }

        /// <summary>
        /// Gets all document rows of the given context.
        /// </summary>
        /// <param name="documtCtxt">the context of the documents to get</param>
        /// <param name="since">if not null, only rows updated after this time are returned</param>
        /// <returns>
        /// Returns the document rows
        /// </returns>
        private DbRow[] GetDocumentRows(DocumentContext documtCtxt, NullableDateTime since) {
            return GetDocumentRows(documtCtxt, since, null);
        }

        /// <summary>
        /// Gets the specified document rows.
        /// </summary>
        /// <param name="documtCtxt">the context of the documents to get</param>
        /// <param name="since">if not null and no document id is given, only rows updated after this time are returned</param>
        /// <param name="documentId">the id of the document to get or null</param>
        /// <returns>
        /// Returns the document rows
        /// </returns>
        private DbRow[] GetDocumentRows(DocumentContext documtCtxt, NullableDateTime since, string documentId) {
            string internalActorId = null;
            if (documtCtxt is StateContext) {
                internalActorId = ActorStorage.GetActorId(((StateContext) documtCtxt).Actor);
            }
            else if (documtCtxt is ActorProfileContext) {
                internalActorId = ActorStorage.GetActorId(((ActorProfileContext) documtCtxt).Actor);
            }

            ArrayList rows = new ArrayList();
            // A single null entry makes the loop run once for activity profiles, which carry no
            // actor.
            string[] actorIdAliases = new string[]{null};
            if (internalActorId != null) {
                // Documents may have been stored under any alias of the actor, so each alias is
                // queried in turn.
                actorIdAliases = ActorStorage.GetInternalIdAliases(internalActorId);
            }
            bool isDocumentIdSpecified = !string.IsNullOrEmpty(documentId);
            foreach (string actorAlias in actorIdAliases) {
                List<SPParam> whereParams = new List<SPParam>();
                if (isDocumentIdSpecified) {
                    whereParams.Add(new EngineSPParam("document_id_hash", GetAbsoluteDocumentIdHash(documtCtxt, actorAlias, documentId)));
                } else {
                    whereParams.Add(new EngineSPParam("document_ctx_hash", GetDocumentContextHash(documtCtxt, actorAlias)));
                    // The updated check is strictly greater than.
                    if (since != null) {
                        whereParams.Add(new OperatingSPParam("updated", since.Value, SPParamType.BIGINT, OperatingParamType.GREATER_THAN));
                    }
                }
                DbRow[] newRows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, whereParams);
                foreach (DbRow row in newRows) {
                    rows.Add(row);
                }
                // For a single document id the first alias that has a row wins, so later aliases
                // are not queried. Context listings gather rows from every alias, which can
                // contain duplicate document ids.
                if (isDocumentIdSpecified && newRows.Length > 0) { // for specfied documents, the doc for this given actor should be unique
                    break;
                }
            }

            return (DbRow[]) rows.ToArray(typeof (DbRow));
        }

        public void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId) {
            DeleteDocuments(ctx, documentContext, documentId);
        }

        public void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext) {
            DeleteDocuments(ctx, documentContext, null);
        }

        private void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext, string documentId) {
            ValidateTCAPIContextArgument(ctx);

            DbRow[] rows = GetDocumentRows(documentContext, null, documentId);
            foreach (DbRow row in rows) {
                // For a context-wide delete documentId is null, so the document checked for
                // permission has no id.
                Document doc = GetDocumentFromRow(documentContext, documentId, row);
                if (!Integration.Implementation.TinCanAllowDocumentWrite(ctx.UpConvert(), doc.UpConvert())) {
                    throw new ForbiddenException("Asserter not allowed to delete document " + doc.Id);
                }

                List<SPParam> spParams = new List<SPParam>();
                // Each row is deleted by its own stored hash, so rows found under any actor alias
                // are removed.
                spParams.Add(new SPParam("document_id_hash", row.GetBytes("document_id_hash"), SPParamType.BINARY));
                TinCanUtils.DeleteTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, spParams);

                string docObjKey = ObjectKeyMapper.DocumentObjectKey(documentContext, row.GetBytes("document_id_hash"));
                BaseObjectStore.delete(docObjKey);
            }
        }

        private byte[] GetDocumentContextHash(DocumentContext documtCtxt, string internalActorId) {
            return GetAbsoluteDocumentIdHash(documtCtxt, internalActorId, null);
        }

        private byte[] GetAbsoluteDocumentIdHash(DocumentContext documtCtxt, string internalActorId, string documentId) {
            return EncryptUtils.GetSha1Hash(GetDocumentContextAndId(documtCtxt, internalActorId, documentId));
        }

        private string GetDocumentContextAndId(DocumentContext documtCtxt, string internalActorId, string documentId) {
            if (documtCtxt is StateContext) {
                StateContext stateCtxt = (StateContext) documtCtxt;
                return GetDocumentKeyString(stateCtxt.ActivityId, internalActorId, stateCtxt.RegistrationId, documentId);
            }
            if (documtCtxt is ActivityProfileContext) {
                ActivityProfileContext profileCtxt = (ActivityProfileContext) documtCtxt;
                return GetDocumentKeyString(profileCtxt.ActivityId, null, null, documentId);
            }
            
            // Note that Profiles share a single document namespace
            return GetDocumentKeyString(null, internalActorId, null, documentId);
        }

        private string GetDocumentKeyString(string activityId, string actorId, string registrationId, string documentId) {
            return global::TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.DocumentStorage.GetDocumentKeyString(TinCanVersion.V0_9, activityId, actorId, registrationId, documentId);
        }

        /// <summary>
        /// This used to be how we constructed the document uniqueness key, so we need to be able to reproducue it for
        /// finding old documents we created in 1.52 - for the 1.84.0 upgrade.
        /// 
        /// We're moving away from java style concatenation to a more .Net-ish style, but we need to be able to find
        /// the docs we saved with the old style
        /// </summary>
        private string Get2014DocumentKeyString(TCAPIContext ctx, DocumentContext documtrentContext, string documentId) {
            StringBuilder docKeyString = new StringBuilder(ctx.ExternalConfiguration.EngineTenantName);
            Type documentContextType = documtrentContext.GetType();
            if (typeof(StateContext) == documentContextType)
            {
                StateContext stateCtx = (StateContext)documtrentContext;
                docKeyString.Append("|" + stateCtx.ActivityId);
                // AddActor rather than a lookup, so the actor id used in the old key matches what
                // the 2014 format stored even if the actor row must be created.
                docKeyString.Append("|" + ActorStorage.AddActor(ctx, stateCtx.Actor));
                // A null registration becomes an empty segment, so a state key without
                // registration still has three context separators.
                docKeyString.Append("|" + (stateCtx.RegistrationId ?? ""));
            }
            else if (typeof(ActivityProfileContext) == documentContextType)
            {
                ActivityProfileContext profilecCtx = (ActivityProfileContext)documtrentContext;
                docKeyString.Append("|" + profilecCtx.ActivityId);
            }
            else 
            {
                ActorProfileContext actorCtx = (ActorProfileContext)documtrentContext;
                docKeyString.Append("|" + ActorStorage.AddActor(ctx, actorCtx.Actor));
            }

            // An empty or null document id adds no segment, giving the key for the context alone.
            if (!string.IsNullOrEmpty(documentId))
            {
                docKeyString.Append("|" + documentId);
            }            

            return docKeyString.ToString();
        }
    }
}
