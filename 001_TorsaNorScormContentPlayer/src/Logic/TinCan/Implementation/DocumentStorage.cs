namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
	#region using

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
    using System.Text;

	using TorsaNor.ScormContentPlayer.DataHelp;
	using TorsaNor.ScormContentPlayer.Logic.Configuration;
	using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
    using TorsaNor.ScormContentPlayer.Logic.Exceptions;
    using TorsaNor.ScormContentPlayer.Logic.Logging;
	using TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Documents;
	using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
	using TorsaNor.ScormContentPlayer.Logic.Streaming;
    using TorsaNor.ScormContentPlayer.Logic.Utilities;
    using TorsaNor.ScormContentPlayer.Util;
	using TorsaNor.ScormContentPlayer.Util.Exceptions;
	using TorsaNor.ScormContentPlayer.Util.Metrics;
    using TorsaNor.ScormContentPlayer.Util.Streaming;

    #endregion

    /// <summary>
	/// Handles the storing of documents.
	/// </summary>
	public class DocumentStorage : TinCanComponent
	{
	    public const string documentIdHashColumn = "document_id_hash";
        public const string documentIdColumn = "document_id";

	    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DocumentStorage));

	    private static readonly ILogger HashFixLogger =
	            LoggingFacade.GetLogger(typeof(DocumentStorage).FullName + ".HashFix");

	    private static Metrics.Meter HashFixMeter =
	        MetricsUtil.BuildMeter("xapi_document_hashfix", "type", "document");

	    public ActivityStorage ActivityStorage { get; set; }

		/// <summary>
		/// Create new Document Storage module
		/// </summary>
		/// <param name="tcFacilities">TinCan Facilities - used for access to database</param>
		/// <param name="activityStorage">Activity Storage module - used for storing documents with activities</param>
		public DocumentStorage(TinCanFacilities tcFacilities, ActivityStorage activityStorage)
			: base(tcFacilities)
		{
			ActivityStorage = activityStorage;
		}

		/// <summary>
		/// Retrieves a document.
		/// Throws ForbiddenException if the asserter isn't allowed to read the document. Delegates to Integration
		/// for the actual decision.
		/// </summary>
		/// <param name="ctx">The TinCan context, which is used for Asserter authority information and to drive 
		/// translation of data encoding between TinCan versions</param>
		/// <param name="documentContext">The TinCan document context that Activity identifies the context and the document namespace</param>
		/// <param name="documentId">The ID of the document that is will be retrieved</param>
		/// <returns>Returns the document with the specified documentId if one is found</returns>
		public Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, String documentId)
		{
			ValidateTCAPIContextArgument(ctx);
			
			//Try and grab the row for the document
			DbRow row = GetDocumentRow(ctx, documentContext, documentId);

			// If no row was found, return null - don't need to hit S3
			if (row == null)
				return null;

			// Build document from row information
			Document doc = GetDocumentFromRow(documentContext, row);
            if (!Integration.Implementation.TinCanAllowDocumentRead(ctx, doc)) {
				throw new ForbiddenException("Asserter cannot read document "+documentId);
			}

			// Get contents with the key (hash) from the row
			return GetFullDocumentFromRow(ctx, documentContext, doc, row);
		}

		/// <summary>
		/// Loads the contents for a row built by GetDocumentFromRow. A document over the size limit
		/// is expected in the large store, but that is confirmed with Exists. Otherwise the
		/// database copy is tried first and the large store second. If neither store holds it, the
		/// row has no contents and DataCorruptException is thrown.
		/// </summary>
		private Document GetFullDocumentFromRow(TCAPIContext ctx, DocumentContext documentContext, Document doc, DbRow row) {
			String objectKey = ObjectKeyMapper.DocumentObjectKey(documentContext, row.GetBytes(documentIdHashColumn));

			int documentStoreSizeLimit = ctx.ExternalConfiguration.Settings.XapiMaxSizeForDatabaseInBytes;

			if (doc.ContentLength > documentStoreSizeLimit && LargeDocumentStore.Exists(objectKey)) {
				// Size of the document is sufficient to assume that it is stored in the file store
				// The only way to know for sure is to check
				doc.Contents = RetrieveDocumentContentsFromFileStore(objectKey);
			} else {
				// Size of the document is insufficient to guarantee it lives in the file store, so check database first and then file store
				byte[] contents = RetrieveDocumentContentsFromDatabase(objectKey, ctx, documentContext, doc.Id);
				if (contents == null) {
					if (!LargeDocumentStore.Exists(objectKey)) {
						throw new DataCorruptException("Could not find xAPI document with ID " + doc.Id +" on tenant " + ctx.ExternalConfiguration.EngineTenantName);
					}
					contents = RetrieveDocumentContentsFromFileStore(objectKey);
				}
				doc.Contents = contents;
			}
			return doc;
		}

	    private byte[] RetrieveDocumentContentsFromFileStore(string objectKey) {
	        using (InputStream input = LargeDocumentStore.GetInputStream(objectKey)) {
	            MemoryOutputStream output = new MemoryOutputStream();
	            Copier.Copy(input, output);
	            return output.GetAsArray();
	        }
	    }

	    /// <summary>
	    /// Looks up the database copy under the expected key. When the DocumentHashCase repair is
	    /// enabled and nothing is found, it retries under the older-format key. A hit is moved to
	    /// the expected key, so the retry is needed only once per document.
	    /// </summary>
	    private byte[] RetrieveDocumentContentsFromDatabase(string objectKey, TCAPIContext ctx, DocumentContext documentContext, string documentId) {
	        byte[] contents = (byte[]) BaseObjectStore.get(objectKey);
	        //This repair path will hit the database, rather than the key on s3, if there was no result for the expected key.
	        if (contents == null && ConfigurationManager.GetSystemSettings().XapiObjectStoreRepairs.IsSet(ObjectKeyRepairTypes.DocumentHashCase)) {
	            string documentKeyRawString = Get2014DocumentKeyString(ctx, documentContext, documentId);
	            string altObjectKey = ObjectKeyMapper.DocumentObjectKey(documentContext, EncryptUtils.GetSha1Hash(documentKeyRawString));
	            contents = (byte[])BaseObjectStore.get(altObjectKey);

                if (contents != null) {
                    //move the object to where it is expected so that this fix will do nothing on the next request
                    Logger.InfoFormat("Found document with un-upgraded hash at {0}. Moving to {1}.", altObjectKey, objectKey);
                    BaseObjectStore.move(altObjectKey, objectKey);
                }
            }
	        return contents;
	    }

	    private Document GetDocumentFromRow(DocumentContext documentContext, DbRow row) {
	        Document doc = new Document();
	        doc.Context = documentContext;
	        doc.Id = row.GetString(documentIdColumn);
	        doc.Updated = row.GetDateTime("updated");
	        doc.ContentHash = row.GetString("content_hash");
	        doc.ContentLength = row.GetLong("content_length");
	        doc.ContentType = row.GetNullableString("content_type");

	        string asserterJson = row.GetNullableString("asserter_json");
	        if (asserterJson != null) {
	            Actor actor =
	                    (Actor) JsonConverter.DeserializeJSON(CommonFunctions.DecodeFromLatinCharSet(asserterJson),
	                            typeof (Actor));
	            doc.Authority = AuthorityHelper.GetActorAsAuthority(actor);
	        }

	        return doc;
	    }

	    /// <summary>
		/// Retrieves all document IDs for a specified document context,
		/// optionally filtered by only including documents since a certain date/time
		/// Delegates to integration code to filter out documents that were written by other authorities using the actor.
		/// The manner in which the documents are filtered depends on the implementation of Integration.
		/// </summary>
		/// <param name="tcContext">The TinCan context, which is used for Asserter authority information and to drive 
		/// translation of data encoding between TinCan versions</param>
		/// <param name="documentContext">The TinCan document context that Activity identifies the context and the document namespace</param>
		/// <param name="since">The optional date/time filter</param>
		/// <returns>Returns a list of all of the document IDs for the specified document context, optionally
		/// filtered by only including documents since a certain date/time. Users will only see the documents that they authored, or
		/// documents of the same actor, depending on the implementation of Integration.</returns>
		public String[] GetDocumentIds(TCAPIContext tcContext, DocumentContext documentContext, NullableDateTime since)
		{
			// Rows may be duplicated while a document exists under both hash forms. Ids are kept
			// unique and in first-seen order.
			ArrayList documentIds = new ArrayList();
			// Loop over each response row from the database, extracting the document ID into a list to return
			DbRow[] rows = GetDocumentRows(tcContext, documentContext, since, null).Rows;
			foreach (DbRow row in rows)
			{
			    string documentId = row.GetString(documentIdColumn);
			    if (!documentIds.Contains(documentId)) {
                    documentIds.Add(documentId);
			    } else if (HashFixLogger.IsDebugEnabled) {
			        HashFixLogger.DebugFormat("Document with context: {0} and id: {1} has a duplicate row.",
			                documentContext, documentId);
			    }
			}
			return (String[])documentIds.ToArray(typeof(String));
		}

		/// <summary>
		/// Store (Create or Update) a document. The <paramref name="updateTag"/> behaves has a replace token optimistic
		/// lock on existing documents. <paramref name="mustNotExist"/> behaves as a create token optimistic lock.
		/// <paramref name="mustNotExist"/> must be <c>true</c> if the document is not to replace an exsiting document. <br/>
		/// Throws ForbiddenException if the asserter isn't allowed to write the document. Delegates to Integration
		/// for the actual decision.
		/// </summary>
		/// <param name="ctx">The TinCan context, which is used for Asserter authority information and to drive 
		/// translation of data encoding between TinCan versions</param>
		/// <param name="document">The TinCan document to store</param>
		/// <param name="updateTag">Either <c>null</c> or an optimistic version lock token</param>
		/// <param name="mustNotExist">Indicates that if an existing document is not found the update should fail</param>
		public void SaveDocument(TCAPIContext ctx, Document document, String updateTag, bool mustNotExist)
		{
			ValidateTCAPIContextArgument(ctx);
			if (!Integration.Implementation.TinCanAllowDocumentWrite(ctx, document)) {
				throw new ForbiddenException("Asserter cannot write document "+document.Id);
			}
			// The hash is recomputed from the contents and never taken from the caller. It is the
			// value later compared against update tags.
			document.ContentHash =
				EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(document.Contents));
			document.ContentLength = document.Contents.Length;
			document.Updated = DateTime.UtcNow;
			document.Authority = ctx.Asserter.Authority;
			
			DocumentContext documentContext = document.Context;

			// Determine if we need to create or update an activity based on document type/context and add it if necessary
			if (documentContext is StateContext)
			{
				StateContext stateContext = (StateContext)documentContext;
				ActivityStorage.AddActivity(ctx,
											new TinCanActivity(stateContext.ActivityId),
											false);
			}
			else if (documentContext is ActivityProfileContext)
			{
				ActivityProfileContext activityProfileContext = (ActivityProfileContext)documentContext;
				ActivityStorage.AddActivity(ctx,
											new TinCanActivity(activityProfileContext.ActivityId),
											false);
			}

            DbRow existingDocRow = GetDocumentRow(ctx, documentContext, document.Id);
            // Update the current response if one already exists
            if (existingDocRow != null)
			{
			    Document existingDocument = GetDocumentFromRow(documentContext, existingDocRow);
			    // Write permission is checked twice: once against the incoming document and once
			    // against the stored one. This way an asserter cannot overwrite a document whose
			    // current authority it may not write.
			    if (!Integration.Implementation.TinCanAllowDocumentWrite(ctx, existingDocument)) {
			        throw new ForbiddenException("Asserter cannot write document " + document.Id);
			    }
			    
				string existingDocHash = existingDocRow.GetString("content_hash");
				//Allow updating equivalent content from another authority when the flag is not set.
				//This preserves a 0.9 restriction that equivalent resources may not be overwritten by another authority.
				//This flag must not be set when versioning is not in use, as it means that a resource can never be updated.
				if (ctx.ExternalConfiguration.Settings.XapiValidations.IsSet(XapiValidation.IdenticalDocumentsCanConflict) ||
                        !existingDocHash.Equals(document.ContentHash)) {
                        AssertConcurrencyRules(document, updateTag, mustNotExist, existingDocHash);
                } else if (object.Equals(existingDocument.Authority, ctx.Asserter.Authority)) {
                        //Do not send an HTTP request to re-write an identical document (which is a non-signature document)
                        Logger.DebugFormat("Not re-saving identical document. {0}", documentContext);
                        return;
                }
            }else if(!(document.Context is TinCan.Documents.StateContext) &&
					 existingDocRow == null &&
					 ctx.HttpMethod != null &&
					 ctx.HttpMethod == "PUT")
			{
				//It may be possible to not return the ETag, despite its presence in the DocumentStorage spec
                XapiOptionalValidation newDocAssert = new XapiOptionalValidation(
                	ctx.ExternalConfiguration.Settings,
					XapiValidation.NewDocumentsRequireETag,
                	new ArgumentException("Neither If-Match nor If-None-Match headers were set, please check the current state " +
                		"of the resource and set the If-Match header with the current ETag."));
                newDocAssert.Check(mustNotExist || !string.IsNullOrEmpty(updateTag));
			}

            // Handle updating an existing doc
            if (existingDocRow != null) {
                byte[] absoluteDocumentIdHash = existingDocRow.GetBytes(documentIdHashColumn);

                List<SPParam> docKey = new List<SPParam> {
                    new SPParam(
                        documentIdHashColumn,
                        absoluteDocumentIdHash,
                        SPParamType.BINARY
                    )
                };

                // On any failure writing the contents, the exception propagates and the existing
                // row is left as it is. The row is not updated in that case.
                WriteDocumentContentsToStore(ctx, document, documentContext, absoluteDocumentIdHash, existingDocRow);

                List<SPParam> spParams = GenerateSpParams(ctx, document, documentContext, absoluteDocumentIdHash);
				TinCanUtils.UpdateTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, spParams, docKey);
			} else {
				//If it doesn't exist at all, save it and add the supplied parameters
				InsertDocument(documentContext, document, ctx);
			}
		}

		private void InsertDocument(DocumentContext documentContext, Document document, TCAPIContext ctx, DbRow sourceRow = null) {
			// New rows are always keyed by the current hash, never the alternate.
			byte[] absoluteDocumentIdHash = GetAbsoluteDocumentIdHash(ctx, documentContext, document.Id).current;
			WriteDocumentContentsToStore(ctx, document, documentContext, absoluteDocumentIdHash, null);
			List<SPParam> spParams = GenerateSpParams(ctx, document, documentContext, absoluteDocumentIdHash);
			// A row rewritten from an existing one keeps that row's version.
			if (sourceRow != null) {
				spParams[0] = SPParam.CreateNameConflictSPParam("version", GetTinCanVersionFromTinCanDocumentRow(sourceRow), SPParamType.ENUM);
			}
			TinCanUtils.PutTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, spParams);
		}

		private List<SPParam> GenerateSpParams(TCAPIContext ctx, Document document, DocumentContext documentContext, byte[] absoluteDocumentIdHash) {
			List<SPParam> parameters = new List<SPParam>();
			parameters.Add(SPParam.CreateNameConflictSPParam("version", ctx.RequestVersion, SPParamType.ENUM));

			if (documentContext is StateContext)
			{
				StateContext stateContext = (StateContext)documentContext;
				parameters.Add(new EngineSPParam("activity_id", stateContext.ActivityId));
				parameters.Add(new EngineSPParam("actor_id", stateContext.Actor.GetInternalId()));
				parameters.Add(new EngineSPParam("registration_id", stateContext.RegistrationId));
			}
			else if (documentContext is ActivityProfileContext)
			{
				ActivityProfileContext activityProfileContext = (ActivityProfileContext)documentContext;
				parameters.Add(new EngineSPParam("activity_id", activityProfileContext.ActivityId));
			}
			else // Must be an actor profile context
			{
				ActorProfileContext actorProfileContext = (ActorProfileContext)documentContext;
				parameters.Add(new EngineSPParam("actor_id", actorProfileContext.Actor.GetInternalId()));
			}
			parameters.Add(new EngineSPParam("content_type", document.ContentType));
			parameters.Add(new SPParam("updated", document.Updated, SPParamType.BIGINT));
			parameters.Add(new EngineSPParam("content_length", document.ContentLength));
			// The stored content_hash is the binary SHA-1, while Document.ContentHash holds its
			// hex form.
			parameters.Add(new SPParam("content_hash",
										EncryptUtils.GetSha1Hash(document.Contents),
										SPParamType.BINARY));
			parameters.Add(new EngineSPParam(documentIdColumn, document.Id));
			parameters.Add(new SPParam(documentIdHashColumn, absoluteDocumentIdHash, SPParamType.BINARY));
            parameters.Add(new SPParam("document_ctx_hash",
                        GetDocumentContextHash(ctx, documentContext).current, SPParamType.BINARY));
			// asserter_json is omitted when there is no authority. GetDocumentFromRow then leaves
			// Authority unset.
			if (document.Authority != null) {
				parameters.Add(new EngineSPParam("asserter_json", CommonFunctions.EncodeToLatinCharSet(JsonConverter.SerializeToJSON(document.Authority))));
			}
			return parameters;
		}

		/// <summary>
		/// State documents accept a null tag, and a supplied tag is compared case-insensitively.
		/// Profiles always need either mustNotExist or a matching tag. A missing tag gives a
		/// conflict, and a wrong tag or mustNotExist on an existing document gives a failed
		/// precondition.
		/// </summary>
		private void AssertConcurrencyRules(Document document, String updateTag, bool mustNotExist,
		                                    string existingDocHash) {
		    if (document.Context is StateContext) {
                //update tag and remote data hash must match
                bool updateTagMatches = (updateTag == null || (existingDocHash.ToLowerInvariant() == updateTag.ToLowerInvariant()));
                if (mustNotExist || !updateTagMatches) {
                    throw new PreconditionFailedException("At least one of the following preconditions must be met: " +
                        "mustNotExist==true or acceptableUpdate==false");
                }
            } else {
                // all the following conditions must be met:
                // - mustNotExist must be false
                // - updateTag must not be null or empty
                //Only check that the update tag is present. Agent profile or activity profile can be updated by multiple authorities,
                //assuming that queries will discriminate by authority. Adding a write check here would break the specification,
                //as it would require preventing another authority writing a document, rather than just a merge read restriction
                //existing tin implementations do.
                if (!mustNotExist && string.IsNullOrEmpty(updateTag))
			    {
			        throw new ConflictException("Save request to an existing document has failed." + Environment.NewLine +
			            "Verify that the intent is to update the existing document, and if so, provide the ETag corresponding to the existing document.");
			    }
                // Reaching this point with mustNotExist false means updateTag is non-empty, so
                // ToLowerInvariant cannot see null.
                if (mustNotExist || (existingDocHash.ToLowerInvariant() != updateTag.ToLowerInvariant()))
                {
                    throw new PreconditionFailedException("Either mustNotExist==true must be specified, or the " +
			            "existingDocHash must match the updateTag");
			    }
            }
		}

		/// <summary>
		/// Writes contents to exactly one store based on size. For an update, any copy left in the
		/// other store is removed so that a read cannot return stale contents after the size
		/// crosses the limit. The large store is written before the database copy is deleted.
		/// </summary>
		private void WriteDocumentContentsToStore(TCAPIContext ctx, Document document, DocumentContext documentContext, byte[] absoluteDocumentIdHash, DbRow existingDocRow)
		{
			String objectKey = ObjectKeyMapper.DocumentObjectKey(documentContext, absoluteDocumentIdHash);

			int documentStoreSizeLimit = ctx.ExternalConfiguration.Settings.XapiMaxSizeForDatabaseInBytes;
			if (document.ContentLength > documentStoreSizeLimit)
			{
				LargeDocumentStore.CopyStream(objectKey, new MemoryInputStream(document.Contents));
				// Remove potentially existing document from object store
				if (existingDocRow != null && BaseObjectStore.get(objectKey) != null)
				{
					BaseObjectStore.delete(objectKey);
				}
			}
			else
			{
				BaseObjectStore.set(objectKey, document.Contents);

                // Remove potentially existing document from large object store
                if (existingDocRow != null && LargeDocumentStore.Exists(objectKey))
                {
                    LargeDocumentStore.Delete(objectKey, false);
                    }
                }
            }

		// return this document only when explicitly asked for it
		private DbRow GetDocumentRow(TCAPIContext tcContext, DocumentContext documentContext, String documentId) {
			GetDocumentRowsResult documentRowResult = GetDocumentRows(tcContext, documentContext, null, documentId);
			DbRow[] rows = FixDocumentRows(tcContext, documentRowResult, documentContext);

			if (rows.Length > 1) {
				throw new Exception("Multiple rows found for the same document");
			}else if (rows.Length != 1) {
				return null;
			}
			return rows[0];
		}

		private GetDocumentRowsResult GetDocumentRows(TCAPIContext tcContext, DocumentContext documentContext,
				NullableDateTime since, String documentId)
		{
			SPParam documentLookupParam;

			// Build the list of parameters using the document context for reading rows from the database
			List<SPParam> spParams = new List<SPParam>();

			// Build different lookup parameters depending on whether a document ID has been specified or not
			if (!String.IsNullOrEmpty(documentId))
			{
				// Query based on the document IDs
			    documentLookupParam = BuildIdHashParameter(
			        documentIdHashColumn, GetAbsoluteDocumentIdHash(tcContext, documentContext, documentId));
				spParams.Add(documentLookupParam);
			}
			else
			{
				// The query is based on the document ids *and* the document contexts
			    documentLookupParam = BuildIdHashParameter("document_ctx_hash", GetDocumentContextHash(tcContext, documentContext));
				spParams.Add(documentLookupParam);

				// Optionally add the since timestamp too
				if (since != null)
				{
					spParams.Add(new OperatingSPParam("updated", since.Value, SPParamType.BIGINT,
							OperatingParamType.GREATER_THAN));
				}
			}

			// Execute the query
			SimpleDataRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, spParams);

			foreach (DbRow row in rows) {
				// Guards against an id-hash match whose stored id differs from the one asked for.
				if (!String.IsNullOrEmpty(documentId) && !documentId.Equals(row.GetString(documentIdColumn))) {
                    throw new InvalidOperationException("TinCanDocument id mismatch: " + documentId + " != " + row.GetString(documentIdColumn));
                }

				if (HashFixLogger.IsDebugEnabled) {
				    MultipleIdHashesParameter hashes = documentLookupParam as MultipleIdHashesParameter;
				    if (hashes != null && !IsIdHashCurrent(row, hashes)) {
                        HashFixLogger.DebugFormat("Loaded row {0}, using reversed hash", new NoRedactionToStringWrapper(row.ToIDictionary().Values));
                    }
                }
			}
			return new GetDocumentRowsResult() {
			    Rows = rows,
			    IdMultipleHashParameter = documentLookupParam as MultipleIdHashesParameter
			};
		}

		/// <summary>
		/// Repairs rows stored under the older, alternate id hash. It applies only to
		/// single-document lookups made with two candidate hashes, and only when one or two rows
		/// are found. Zero rows, or more than two, are returned untouched, so GetDocumentRow can
		/// still report "none" or "multiple".
		/// </summary>
		private DbRow[] FixDocumentRows(TCAPIContext tcContext, GetDocumentRowsResult rowResult, DocumentContext docContext) {
		    MultipleIdHashesParameter idParameter = rowResult.IdMultipleHashParameter;
            DbRow[] rows = rowResult.Rows;
            int rowToUse = 0;
            if (idParameter == null || rows.Length < 1 || rows.Length > 2) {
                return rows;
            }

            // Two rows means the document exists under both the current and the alternate hash.
            // The row with the later "updated" value wins, and ties keep row 0. The older row is
            // deleted from the table and from the object store before the winner is rewritten.
            if (rows.Length == 2) {
                rowToUse = DateUtil.GetDifferenceInMilliseconds(rows[1].GetDateTime("updated"),
			            rows[0].GetDateTime("updated")) > 0
                    ? 1
                    : 0;
                int rowToDelete = 1 - rowToUse;
                HashFixLogger.DebugFormat("Keeping row {0} instead of older row {1}",
			            new NoRedactionToStringWrapper(rows[rowToUse].ToIDictionary().Values),
                        new NoRedactionToStringWrapper(rows[rowToDelete].ToIDictionary().Values));

                DeleteDocumentByRow(rows[rowToDelete], docContext.GetType());
            }

		    return new[] {
		        FixRow(tcContext, rows[rowToUse], docContext, idParameter)
            };
        }

        /// <summary>
        /// Returns a row keyed by the current hash. If the row was loaded through the alternate
        /// hash, its contents are read and inserted again under the current hash, and the old row
        /// and object are then deleted.
        /// </summary>
        private DbRow FixRow(TCAPIContext tcCtx, DbRow row, DocumentContext docContext, MultipleIdHashesParameter idParameter) {
            if (IsIdHashCurrent(row, idParameter)) {
                return row;
            }

            ToStringWrapper rowIds = new NoRedactionToStringWrapper(new [] {idParameter.Hashes.current, idParameter.Hashes.alternate});
            HashFixMeter.Mark();
            HashFixLogger.InfoFormat("Fixing xAPI Document row {0}", rowIds);
		    // Insert and delete can race with another request repairing the same row. Any failure
		    // is logged and swallowed, and the caller still receives a row that claims the current
		    // hash.
		    try {
                Document doc = GetDocumentFromRow(docContext, row);
                doc = GetFullDocumentFromRow(tcCtx, docContext, doc, row);
                InsertDocument(docContext, doc, tcCtx, row);

                DeleteDocumentByRow(row, docContext.GetType());
		    } catch (Exception ex) {
                //serializable catch for any race conditions caused by multiple threads
			    HashFixLogger.InfoFormat(
			            "Failed to write fix for xAPI Document row {0}, most likely because it was already fixed by another thread: {1}",
			            rowIds, ex.Message);
			    //fall through and return a fixed row
		    }

            // The row is rekeyed in memory so that later object-store lookups use the current hash
            // key.
            row.Remove(documentIdHashColumn);
            row.Add(documentIdHashColumn, idParameter.Hashes.current);
		    return row;
        }

		/// <summary>
		/// Returns true for the current hash and false for the alternate one. A row that matches
		/// neither could not have come from this lookup, so it throws rather than guess.
		/// </summary>
		private static bool IsIdHashCurrent(DbRow row, MultipleIdHashesParameter idParameter) {
            byte[] existingHash = row.GetBytes(idParameter.ParamBaseName);
            if (idParameter.Hashes.current.SequenceEqual(existingHash)) {
                return true;
            } else if (idParameter.Hashes.alternate.SequenceEqual(existingHash)) {
                return false;
            }
            throw new InvalidOperationException(
                    String.Format("TinCanDocument row with {0}={1} matched neither the current nor the alternate hash: ({2}, {3})",
                            idParameter.ParamBaseName, EncryptUtils.ConvertDataToHexString(existingHash),
                            EncryptUtils.ConvertDataToHexString(idParameter.Hashes.current),
                            EncryptUtils.ConvertDataToHexString(idParameter.Hashes.alternate)));
        }

		/// <summary>
		/// A single hash becomes a plain binary parameter. Two hashes become a parameter that
		/// matches either one.
		/// </summary>
		private SPParam BuildIdHashParameter(string name, MultipleDocumentIdHashes hashes) {
			if (hashes.alternate != null) {
                return new MultipleIdHashesParameter(name, hashes);
            }
			return new SPParam(name, hashes.current, SPParamType.BINARY);
		}

		private MultipleDocumentIdHashes GetDocumentContextHash(TCAPIContext tcContext, DocumentContext documentContext) {
            return GetAbsoluteDocumentIdHash(tcContext, documentContext, null);
		}

		/// <summary>
		/// Activity profiles carry no actor, so there is nothing to reverse. The alternate hash is
		/// built only for other contexts and only when X_MitigateBrokenXapiAgentIds is set.
		/// </summary>
		private MultipleDocumentIdHashes GetAbsoluteDocumentIdHash(TCAPIContext tcContext, DocumentContext documentContext, String documentId) {
		    bool tryReversed = !(documentContext is ActivityProfileContext) && tcContext.ExternalConfiguration.Settings.X_MitigateBrokenXapiAgentIds;
           return  DoGetAbsoluteDocumentIdHash(TCAPIVersion, documentContext, documentId, tryReversed);
        }

		/// <summary>
		/// current uses the normal actor serialization. alternate, when requested, uses the
		/// reversed serialization.
		/// </summary>
		private static MultipleDocumentIdHashes DoGetAbsoluteDocumentIdHash(TinCanVersion version, DocumentContext documentContext, String documentId, bool tryReversed) {
            MultipleDocumentIdHashes hashes = new MultipleDocumentIdHashes();
		    hashes.current = EncryptUtils.GetSha1Hash(GetDocumentContextAndId(version, documentContext, documentId, false));
            if (tryReversed) {
                hashes.alternate = EncryptUtils.GetSha1Hash(GetDocumentContextAndId(version, documentContext, documentId, true));
            }
            return hashes;
        }

		/// <summary>
		/// Throws for an unknown context type, so no hash is ever built from an empty key.
		/// </summary>
		private static string GetDocumentContextAndId(TinCanVersion version, DocumentContext documentContext, string documentId, bool reverseSerialization) {
			if (documentContext is StateContext)
		    {
		        StateContext stateContext = (StateContext) documentContext;
		        return GetDocumentKeyString(version, stateContext.ActivityId,
		                                    stateContext.Actor.GetInternalId(reverseSerialization),
		                                    stateContext.RegistrationId, documentId);
		    }
		    else if (documentContext is ActivityProfileContext)
		    {
		        ActivityProfileContext activityProfileContext = (ActivityProfileContext) documentContext;
		        return GetDocumentKeyString(version, activityProfileContext.ActivityId, null, null, documentId);
		    }
		    else if (documentContext is ActorProfileContext)
		    {
		        ActorProfileContext actorProfileContext = (ActorProfileContext) documentContext;
		        return GetDocumentKeyString(version, null,
		                                    actorProfileContext.Actor.GetInternalId(reverseSerialization),
		                                    null, documentId);
		    }
            // Should never happen
		    throw new ArgumentException("Unrecognized DocumentContext type: " + documentContext.GetType() + "", "documentContext");
		}

		/// <summary>
		/// Builds the string whose SHA-1 is the id hash or the context hash. The trailing null in
		/// the join renders as empty, so the context part always ends in "|". For example, activity
		/// "act", no actor, no registration and document "d" give "&lt;ver&gt;|act|||" + "|d" =
		/// "&lt;ver&gt;|act||||d". Changing this format changes every stored hash.
		/// </summary>
		internal static string GetDocumentKeyString(TinCanVersion version, string activityId, string actorId,
				string registrationId, string documentId)
		{
			string keyString = String.Join("|", new[]{TinCanVersionHelper.StringValue(TinCanVersionHelper.GetActorModelVersion(version)),
			        (activityId != null) ? activityId : "",
					(actorId != null) ? actorId : "",
					(registrationId != null) ? registrationId : "",
					null});

			// Without a document id the result is the context-only key that is hashed into
			// document_ctx_hash.
			if (!String.IsNullOrEmpty(documentId))
			{
				return keyString + "|" + documentId;
			}
			return keyString;
		}


		/// <summary>
		/// Builds the older key format used only by the repair path. It starts with the tenant
		/// name, and the version has "v" and ".x" stripped. It uses "|" separators with no trailing
		/// empty field, so its hash differs from the one built by GetDocumentKeyString.
		/// </summary>
		private string Get2014DocumentKeyString(TCAPIContext ctx, DocumentContext documentContext, String documentId)
		{
            string version = TinCanVersionHelper.StringValue(TinCanVersionHelper.GetActorModelVersion(ctx.RequestVersion)).
				                            Replace("v", "").Replace(".x", "");
            StringBuilder sb = new StringBuilder(ctx.ExternalConfiguration.EngineTenantName + "|" + version);
            
			Type contextType = documentContext.GetType();
			if (typeof (StateContext) == contextType)
			{
			    StateContext stateContext = (StateContext) documentContext;
			    sb.Append("|" + stateContext.ActivityId);
			    sb.Append("|" + stateContext.Actor.GetInternalId());
			    sb.Append("|" + (stateContext.RegistrationId ?? ""));
			}
			else if (typeof (ActivityProfileContext) == contextType) {
			    ActivityProfileContext activityProfileContext = (ActivityProfileContext) documentContext;
			    sb.Append("|" + activityProfileContext.ActivityId);
			}
			else {
			    ActorProfileContext actorProfileContext = (ActorProfileContext) documentContext;
			    sb.Append("|" + actorProfileContext.Actor.GetInternalId());
			}
			if (!String.IsNullOrEmpty(documentId)) {
			    sb.Append("|" + documentId);
			}
            return sb.ToString();
		}

		/// <summary>
		/// Deletes a document.
		/// Throws ForbiddenException if the asserter isn't allowed to delete the document. Delegates to Integration
		/// for the actual decision.
		/// </summary>
		/// <param name="ctx">The TinCan context, which is used for Asserter authority information and to drive 
		/// translation of data encoding between TinCan versions</param>
		/// <param name="documentContext">The TinCan document context that Activity identifies the context and the document namespace</param>
		/// <param name="documentId">The ID of the document that is will be deleted</param>
		public void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, String documentId)
		{
			DeleteDocuments(ctx, documentContext, documentId);
		}

		/// <summary>
		/// Deletes all documents in the specified document context.
		/// Throws ForbiddenException if the asserter isn't allowed to delete any of the documents. Delegates to Integration
		/// for the actual decision.
		/// </summary>
		/// <param name="ctx">The TinCan context, which is used for Asserter authority information and to drive 
		/// translation of data encoding between TinCan versions</param>
		/// <param name="documentContext">The TinCan document context identifying the set of documents to be deleted</param>
		public void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext)
		{
			DeleteDocuments(ctx, documentContext, null);
		}

		/// <summary>
		/// Rows are checked and deleted one at a time. A forbidden row stops the loop after earlier
		/// rows have already been deleted.
		/// </summary>
		private void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext, String documentId)
		{
			ValidateTCAPIContextArgument(ctx);
			DbRow[] rows = GetDocumentRows(ctx, documentContext, null, documentId).Rows;
			foreach (DbRow row in rows) {
				Document document  = GetDocumentFromRow(documentContext, row);
				if (!Integration.Implementation.TinCanAllowDocumentWrite(ctx, document)) {
					throw new ForbiddenException("Asserter not allowed to delete document "+document.Id);
				}

				DeleteDocumentByRow(row, documentContext.GetType());
			}
        }

        /// <summary>
        /// Removes the table row and the database object-store copy that share the row's id hash.
        /// </summary>
        private void DeleteDocumentByRow(DbRow row, Type docContextType) {

            //Get the hash from the primary key in the DbRow
            List<SPParam> docKey = new List<SPParam>();
            docKey.Add(new SPParam(documentIdHashColumn, row.GetBytes(documentIdHashColumn), SPParamType.BINARY));
            TinCanUtils.DeleteTable(SimpleDataHelper, TinCanConstants.DOCUMENTS_TABLE, docKey);

            // Delete from object store too
            String objectKey = ObjectKeyMapper.DocumentObjectKey(docContextType, row.GetBytes(documentIdHashColumn));
            BaseObjectStore.delete(objectKey);
        }

		#region Merge Document

		/// <summary>
		/// Merges the given document into the existing document. If there isn't currently an existing document, then the given
		/// document is saved without a change.
		/// </summary>
		/// <param name="ctx">The TinCan context, which is used for Asserter authority information and to drive 
		/// translation of data encoding between TinCan versions</param>
		/// <param name="document">The TinCan document to store</param>
		/// <param name="updateTag">Either <c>null</c> or an optimistic version lock token</param>
		/// <param name="mustNotExist">Indicates that if an existing document is not found the update should fail</param>
		public void MergeDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist)
		{
			// The incoming document must be JSON, and if a document exists it must be JSON too.
			// Only then are they merged.
			ValidateTCAPIContextArgument(ctx);
			Document existingDocument = GetDocument(ctx, document.Context, document.Id);

			// Make sure the document being merged is JSON
			if (document.ContentType == null || !document.ContentType.ToLowerInvariant().StartsWith("application/json")) {
				throw new InvalidArgumentException("Document being posted must be of content type application/json");
			}

			try
			{
				JsonConverter.DeserializeJSONToMap(document.ToString());
			}
			catch (Exception ex)
			{
				throw new InvalidArgumentException("Document being posted cannot be parsed as JSON", ex);
			}

			// If there is no existing document, save the new one
			if (existingDocument == null) {
				SaveDocument(ctx, document, updateTag, true);
				return;
			}

			// Make sure existing document is JSON
			if (existingDocument.ContentType == null || !existingDocument.ContentType.ToLowerInvariant().StartsWith("application/json")) {
				throw new InvalidArgumentException("Existing document being posted to must be of content type application/json");
			}

			try {
				JsonConverter.DeserializeJSONToMap(existingDocument.ToString());
			} catch (Exception ex)
			{
				throw new InvalidArgumentException("Existing document being posted to cannot be parsed as JSON", ex);
			}

			document.Contents = HttpUtil.StringToBytes(TinCanUtils.MergeJson(existingDocument.ToString(), document.ToString()));
			// The tag becomes the hash read above. If another write lands between the read and the
			// save, the save fails its precondition instead of losing that write.
			updateTag = existingDocument.ContentHash;

			SaveDocument(ctx, document, updateTag, mustNotExist);
		}

		#endregion


        #region Out of Band Methods

        /// <summary>
        /// Rows with a null version are treated as 0.9.
        /// </summary>
        public static TinCanVersion GetTinCanVersionFromTinCanDocumentRow(DbRow row)
        {
            if (!row.IsNull("version")) {
                return (TinCanVersion) row.GetInt("version");
            } else {
                return TinCanVersion.V0_9;
            }
        }

        // this is only to be used out-of-band in maintenance mode.
        private static string GetActorIdFromTinCanDocumentRow(DbRow row)
        {
            if (row.IsNull("actor_id"))
            {
                return null;
            }

            byte[] actorKeyBytes = row.GetBytes("actor_id");

            //serialize the agent differently if we want to address it with the old hash
            if (GetTinCanVersionFromTinCanDocumentRow(row) == TinCanVersion.V0_9) {
                return EncryptUtils.ConvertTargetIdToString(actorKeyBytes);
            } else {
                return EncryptUtils.ConvertDataToHexString(actorKeyBytes);
            }
        }

        public static byte[] RecalculateDocumentContextHash(DbRow row) {
            return GetDocumentKeyString(row, false);
        }

        private static Type InferContextTypeFromFields(DbRow row) {
            return InferContextTypeFromFields(row.GetNullableString("activity_id"), GetActorIdFromTinCanDocumentRow(row));
        }

        /// <summary>
        /// Activity plus actor means state, and activity alone means activity profile. Actor alone
        /// means actor profile, and neither throws.
        /// </summary>
        private static Type InferContextTypeFromFields(string activityId, string actorId) {
            if (activityId != null) {
                return actorId == null ? typeof (ActivityProfileContext) : typeof (StateContext);
            }
            if (actorId != null) {
                return typeof (ActorProfileContext);
            }
            throw new ArgumentException("Unrecognized context type");
        }

        /// <summary>
        /// idHashOverride, when not null, replaces the row's stored id hash in the key.
        /// </summary>
        public static string GetObjectStoreKey(DbRow row, byte[] idHashOverride) {
            TinCanVersion version = GetTinCanVersionFromTinCanDocumentRow(row);
            Type contextType = InferContextTypeFromFields(row);
            ObjectKeyMapper specificTinCanObjectKeyMapper = new ObjectKeyMapper(TinCanVersionHelper.GetVersionFamily(version));

            string objectStoreKey = specificTinCanObjectKeyMapper.DocumentObjectKey(contextType, idHashOverride ?? row.GetBytes(documentIdHashColumn));
            return objectStoreKey;
        }

        //should always give the same answer as the value in the database
        public static byte[] RecalculateDocumentIdHash(DbRow row) {
            return GetDocumentKeyString(row, true);
        }

        /// <returns>sha1 hash in binary form (ie NOT hex string)</returns>
        private static byte[] GetDocumentKeyString(DbRow row, bool includeDocumentId)
        {
            //downconverting an actor requires that the version is the lower version
            TinCanVersion version = GetTinCanVersionFromTinCanDocumentRow(row);

            String activityId = row.GetNullableString("activity_id");
            String actorId = GetActorIdFromTinCanDocumentRow(row);
            String registrationId = row.GetNullableString("registration_id");
            String documentId = (includeDocumentId) ? row.GetString(documentIdColumn) : null;

            return EncryptUtils.GetSha1Hash(GetDocumentKeyString(version, activityId, actorId, registrationId, documentId));
        }
        #endregion

    }

}
