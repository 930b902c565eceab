/*
 * Persists and reads xAPI (Tin Can) statements, splitting each statement between a JSON object
 * store, keyed per statement, and a statements table of indexed columns used for filtering,
 * voiding and paging. Storing validates context rules and saves activity definitions. It then
 * stamps a sequenced stored time and writes the rows, the voiding updates and the target index
 * through one shared batcher. Reading either fetches one statement by id or builds a filtered,
 * permission-limited and ordered page query. It then loads the JSON for the returned ids,
 * upconverting older stored versions when needed, and formats the results. Version-specific steps
 * such as attachments, extra query filters and upconversion are left to subclasses chosen by
 * Create.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
    public abstract class StatementStorage : TinCanComponent {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (StatementStorage));
        /// <summary>
        /// Lifetime of a saved continue token in the expirable store: 259200 seconds is 72 hours,
        /// or 3 days.
        /// </summary>
        private static readonly int ContinueTokenSecondsTillExpires = 259200; // 3days

        /// <summary>
        /// Activity store used when saving statement activities and when filling activity
        /// definitions into canonical-format results; it is public and settable, so it can be
        /// replaced after construction.
        /// </summary>
        public ActivityStorage ActivityStorage { get; set; }

        protected StatementStorage(TinCanFacilities tcFacilities, ActivityStorage activityStorage) : base(tcFacilities) {
            ActivityStorage = activityStorage;
        }

        /// <summary>
        /// Picks the concrete storage from the facilities' TinCan version. An exact 0.95 version
        /// gets the 0.95 implementation, which takes no attachment storage, and any version in the
        /// 1.0.x family gets the 1.0 implementation. Every other version throws
        /// InvalidArgumentException.
        /// </summary>
        public static StatementStorage Create(TinCanFacilities tcFacilities, ActivityStorage activityStorage, AttachmentStorage attachmentStorage) {
            if (TinCanVersion.V0_95 == tcFacilities.TinCanVersion) {
                return new V095.Implementation.V095_StatementStorage(tcFacilities, activityStorage);   
            }
            if (TinCanVersionFamily.V1_0_x == TinCanVersionHelper.GetVersionFamily(tcFacilities.TinCanVersion)) {
                return new V10.Implementation.V10_StatementStorage(tcFacilities, activityStorage, attachmentStorage);
            }
            throw new InvalidArgumentException("No statement storage found for version " + tcFacilities.TinCanVersion);
        }

        /// <summary>
        /// Implemented per version; called after the activity map is saved so the statements pick
        /// up the current stored definitions of the given activity ids.
        /// </summary>
        protected abstract void FetchActivityMetadata(TCAPIContext ctx, ActivityStorage activityStorage, Set<string> activityIds);

        /// <summary>
        /// Convenience overload that starts with an empty set of duplicate attachment hashes.
        /// </summary>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements, MultipartInputStream attachments) {
            return StoreStatements(ctx, statements, attachments, new HashSet<string>());
        }

        /// <summary>
        /// Stores a batch of statements and returns their ids in input order. The statements array
        /// is modified in place: activities, voided flags and stored times are set on it. The JSON
        /// written to the object store comes from the snapshot taken next. All statement rows,
        /// voiding updates and index entries go through one batcher that is completed only at the
        /// end.
        /// </summary>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements, MultipartInputStream attachments, HashSet<string> duplicateAttachmentSha2s) {
            ValidateTCAPIContextArgument(ctx);
            // A JSON round trip produces an independent copy of the statements as submitted. That
            // copy is what gets serialized into the object store, so later in-place changes to the
            // working array, apart from the stored time copied back in updateStatementStored, do
            // not reach the saved JSON.
            var originalStatements = (Statement[]) JsonConverter.DeserializeJSON(JsonConverter.SerializeToJSON(statements),
                typeof (Statement[]));

            // Revision and platform in the context are only allowed when the object is an
            // Activity, so any other object type with either value set rejects the whole batch
            // before anything is written.
            foreach (Statement s in statements) {
                if (s.Object.ObjectType.Equals("Activity")) {
                    continue;
                }
                if (s.Context != null) {
                    if (!String.IsNullOrEmpty(s.Context.Revision)) {
                        throw new InvalidArgumentException("The \"revision\" property MUST only be used if the Statement's Object is an Activity.");
                    }
                    if (!String.IsNullOrEmpty(s.Context.Platform)) {
                        throw new InvalidArgumentException("The \"platform\" property MUST only be used if the Statement's Object is an Activity.");
                    }
                }
            }

            // 1. update activity data
            if (!ctx.__CreatingLaunchStatement) {
                // Skipped when the context is creating a launch statement. Otherwise activities
                // from every statement are merged into one map keyed by id, so an activity used by
                // several statements is saved once.
                IDictionary<string, TinCanActivity> activitiesToSave = new Dictionary<string, TinCanActivity>();
                foreach (Statement st in statements) {
                    foreach (TinCanActivity a in st.GetActivities().Values) {
                        a.MergeIntoDictionary(activitiesToSave);
                    }
                }
                // Assume no metadata change (2 of the first 3 args passed) so that we don't have to find existing metadata for each activity
                ActivityStorage.SaveActivityMap(ctx, activitiesToSave, false);
                // Make sure we get updated definition
                FetchActivityMetadata(ctx, ActivityStorage, new Set<string>(activitiesToSave.Keys));

                // Only statements whose id came from the client are offered to the configured
                // voided-statement filter; statements with generated ids are never voided here.
                var statementsWithClientIds = new List<Statement>();
                foreach (Statement statement in statements) {
                    if (statement.__IdProvidedByClient) {
                        statementsWithClientIds.Add(statement);
                    }
                }
                IEnumerable<Statement> statementsToBeVoidedViaExtendedConfig = Retrieve.Implementation.FilterVoidedStatements(ExternalConfig,
                    statementsWithClientIds);
                // Each statement matched by the filter is flagged voided before its row is built,
                // so the row is written with voided set. A matched statement whose verb is the
                // voiding verb aborts the batch, because it would void itself immediately.
                foreach (Statement statement in statementsToBeVoidedViaExtendedConfig) {
                    statement.__Voided = true;
                    // Storing voiding statements cannot be done when user statement filtering is enabled since the voiding statement will be "immediately voided." Something better might need to be done.    
                    if (ADLVerbs.Voided.Equals(statement.Verb)) {
                        throw new InvalidArgumentException("Statement with ID " + statement.Id +
                                                           " is a voiding statement, but has been voided.");
                    }
                }
            }

            // Attachments are stored before any statement rows are queued;
            // duplicateAttachmentSha2s is handed to the version-specific implementation unchanged.
            StoreAttachments(statements, attachments, duplicateAttachmentSha2s);

            // One parameter list per statement, in input order, later written as one
            // statements-table row each.
            var statementRowsParams = new List<List<SPParam>>();

            // Ids of statements targeted by voiding statements in this batch; they are marked
            // voided in the same batch below.
            var statementIdsVoided = new List<string>();
            string[] statementIds = new string[statements.Length];

            //Batch this partition of statements
            for (int i = 0; i < statements.Length; i++) {
                Statement statement = statements[i];
                var targetedInfo = StatementTargetingInfo.LoadFromStatement(statement);
                if (targetedInfo != null && targetedInfo.IsVoiding) {
                    statementIdsVoided.Add(targetedInfo.TargetedStatementId);
                }
                // Stamp statement pre-storage so we don't have to wait for and copy out db value post-storage
                // The modification to the start time will guarantee unique timestamps (DB and parameter value sets are set to equal precision in milliseconds)
                // Guarantee that there will be a unique timestamp for every statement through the use of a sequence value
                statement.Stored.Value = GetSequencedTimeStamp(statement.Stored.Value, i);

                // Queue the statement storage db insert
                statementRowsParams.Add(CreateStatementRowParams(ctx, statement));
                // The returned id array lines up with the input array by position.
                statementIds[i] = statement.Id;
            }

            // Store Each Statement
            ISimpleDataBatcher databatch = SimpleDataHelper.GetDataBatcher();
            // The indexer queues its writes into the shared batcher and reports whether its index
            // entries need a rescan after the batch is completed.
            var targetStatementIndexer = new TinCanTargetStatementIndexer(ExternalConfig);
            bool needRescanIndices = targetStatementIndexer.IndexTinCanTargetingStatements(statements, databatch);

            // Voiding reads the targeted statements from storage, so a target submitted in this
            // same batch is not yet found and is not updated. A targeted statement that is itself
            // a voiding statement throws before the batch completes.
            if (statementIdsVoided.Count > 0) {
                VoidStatements(statementIdsVoided.ToArray(typeof (String)) as String[], databatch);
            }

            // Copies the sequenced stored time from the working statements onto the snapshot
            // copies, matched by id, so the saved JSON carries the same stored time as the row.
            updateStatementStored(statements, originalStatements);
            // Writes the object store entries, queues the rows and completes the batch, which also
            // commits the index and voiding work queued earlier.
            MultiSaveStatementData(statementRowsParams, GetStatementObjectMap(originalStatements), databatch);

            // This is done here so that its connection doesn't pile up on top of other batch connections
            if (needRescanIndices) {
                // Runs only after the shared batch has been completed inside
                // MultiSaveStatementData.
                targetStatementIndexer.RescanIndexEntries();
            }

            return statementIds;
        }

        /// <summary>
        /// Adds sequence milliseconds to start but never returns a time later than the current UTC
        /// time. For example, start 12:00:00.000 with sequence 3 gives 12:00:00.003 unless that is
        /// already in the future, in which case UtcNow is returned.
        /// </summary>
        public static DateTime GetSequencedTimeStamp(DateTime start, int sequence) {
            DateTime result = start.AddMilliseconds(sequence);
            if (result > DateTime.UtcNow) {
                return DateTime.UtcNow;
            }
            return result;
        }

        /// <summary>
        /// Compares every source with every target, so cost grows as the product of the two
        /// lengths. Targets with no matching id keep their own Stored, and the Stored reference is
        /// shared, not copied.
        /// </summary>
        private void updateStatementStored(Statement[] sourceStatements, Statement[] targetStatements) {
            foreach (Statement source in sourceStatements) {
                foreach (Statement target in targetStatements) {
                    if (target.Id.Equals(source.Id)) {
                        target.Stored = source.Stored;
                    }
                }
            }
        }

        /// <summary>
        /// Keys are the object-store keys for each statement id and values are the statement JSON
        /// strings. Dictionary.Add throws on a repeated key, so two statements with the same id in
        /// one batch fail here.
        /// </summary>
        private Dictionary<string, object> GetStatementObjectMap(Statement[] statements) {
            var statementObjects = new Dictionary<string, object>();
            foreach (Statement statement in statements) {
                string statement_id = ObjectKeyMapper.StatementObjectKey(statement.Id);
                statementObjects.Add(statement_id, JsonConverter.SerializeToJSON(statement));
            }
            return statementObjects;
        }

        /// <summary>
        /// The object store write happens first and outside the batcher; the rows are only queued,
        /// and CompleteBatchTransactions then flushes everything queued on this batcher, including
        /// work queued by other callers.
        /// </summary>
        private void MultiSaveStatementData(List<List<SPParam>> statementRows, Dictionary<string, object> statementObjects, ISimpleDataBatcher batcher) {
            ObjectStore.setMulti(statementObjects, "Statement Storage"); //Save statement object
            ISimpleDataHelper simpleDataHelper = SimpleDataHelper;
            foreach (List<SPParam> statementRow in statementRows) {
                TinCanUtils.PutTable(simpleDataHelper, TinCanConstants.STATEMENTS_TABLE, statementRow, batcher); //Save statement database field data
            }
            simpleDataHelper.CompleteBatchTransactions(batcher);
        }

        /// <summary>
        /// Builds the statements-table column values for one statement. Ids are stored as binary:
        /// hex ids are converted to bytes, while verb and activity ids are SHA-1 hashed.
        /// Multi-valued columns such as agent_id, related_agent_id and related_actid_sha1 get one
        /// parameter per value.
        /// </summary>
        public virtual List<SPParam> CreateStatementRowParams(TCAPIContext ctx, Statement statement) {
            ValidateTCAPIContextArgument(ctx);
            String verb = statement.Verb.Id;

            // target_id stays null for object types other than Actor, Activity and StatementRef;
            // an agent object uses its internal hex id, an activity its SHA-1 hash, and a
            // statement reference its hex id.
            byte[] targetId = null;
            if (statement.Object is Actor) {
                targetId = EncryptUtils.ConvertHexStringToData(((Actor)(object)statement.Object).GetInternalId());
            } else if (statement.Object is TinCanActivity) {
                targetId = EncryptUtils.GetSha1Hash(((TinCanActivity)(object)statement.Object).Id);
            } else if (statement.Object is StatementRef) {
                targetId = EncryptUtils.ConvertHexStringToData(((StatementRef)(object)statement.Object).Id);
            }

            String registration = statement.GetXapiRegistrationId();

            var statementParams = new List<SPParam>();
            // version comes from the statement itself, but version_family comes from the statement
            // model version of this component's TCAPIVersion, so the two can describe different
            // versions.
            statementParams.Add(new SPParam("version", statement.__Version, SPParamType.ENUM));
            statementParams.Add(
                new EngineSPParam("version_family", TinCanVersionHelper.GetVersionFamilyOrdinal(TinCanVersionHelper
                    .GetStatementModelVersion(TCAPIVersion))));
            statementParams.Add(new EngineSPParam("statement_id", EncryptUtils.ConvertHexStringToData(statement.Id)));
            statementParams.Add(new SPParam("verb", EncryptUtils.GetSha1Hash(verb), SPParamType.BINARY));
            statementParams.Add(new SPParam("target_id", targetId, SPParamType.BINARY));
            statementParams.Add(new EngineSPParam("target_type", statement.Object.ObjectType));

            // Add Agents
            foreach (string id in statement.GetAgentIds(true)) {
                statementParams.Add(new SPParam("agent_id", EncryptUtils.ConvertHexStringToData(id), SPParamType.BINARY));
            }
            // Add Related Agents
            foreach (string id in statement.GetAgentIds(false)) {
                statementParams.Add(new SPParam("related_agent_id", EncryptUtils.ConvertHexStringToData(id), SPParamType.BINARY));
            }
            // Add Related Activities
            foreach (string id in statement.GetActivityIds(false)) {
                statementParams.Add(new SPParam("related_actid_sha1", EncryptUtils.GetSha1Hash(id), SPParamType.BINARY)); // Sha1 of the Id
            }
            // stored is written as milliseconds since the epoch, the same unit used for the since,
            // until and continuation filters in the query path.
            statementParams.Add(new EngineSPParam("ctx_registration", registration));
            statementParams.Add(new EngineSPParam("voided", statement.__Voided));
            statementParams.Add(new EngineSPParam("stored", DateUtil.GetMillisecondsSinceEpoch(statement.Stored.Value)));
            return statementParams;
        }

        /// <summary>
        /// Reads statements by id, silently omitting ids with no stored data.
        /// </summary>
        public Statement[] GetStatements(string[] statementIds) {
            return GetStatements(statementIds, GetStatementMetadata(statementIds), false);
        }

        /// <summary>
        /// Looks up voided and version for the given ids with a single IN query and returns them
        /// keyed by statement id as read back from the row. An empty id array returns an empty map
        /// without querying.
        /// </summary>
        protected IDictionary<string, StatementMetadata> GetStatementMetadata(string[] statementIds) {
            if (statementIds.Length == 0) {
                return new Dictionary<string, StatementMetadata>();
            }
            var statementIdDataList = new List<byte[]>();
            foreach (String statementId in statementIds) {
                statementIdDataList.Add(EncryptUtils.ConvertHexStringToData(statementId));
            }

            var columns = new List<string>(new[] {
                "statement_id", "voided", "version"
            });

            var statementRowParams = new List<SPParam>();
            statementRowParams.Add(new OperatingSPParam("statement_id", statementIdDataList.ToArray(typeof (byte[])),
                SPParamType.BINARY, OperatingParamType.IN));

            DbRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.STATEMENTS_TABLE, columns,
                statementRowParams);
            return BuildMetadataMapFromDbRows(rows);
        }

        /// <summary>
        /// Per-statement row values used to decide how stored JSON is deserialized and which flags
        /// to set on the loaded statement.
        /// </summary>
        protected class StatementMetadata {
            public bool Voided { get; set; }
            public TinCanVersion Version { get; set; }

            public TinCanVersionFamily VersionFamily {
                get { return TinCanVersionHelper.GetVersionFamily(Version); }
            }

            public override string ToString() {
                return String.Format("Metadata: voided({0}), version({1}), family({2})", Voided, Version, VersionFamily);
            }
        }

        /// <summary>
        /// Loads statement JSON for the ids in input order and keeps only ids that have both JSON
        /// and metadata. When statementsMustExist is false, incomplete ids are dropped. When it is
        /// true, the first incomplete id throws and the message names which of the two sources was
        /// missing.
        /// </summary>
        protected Statement[] GetStatements(string[] statementIds, IDictionary<string, StatementMetadata> metadataMap, bool statementsMustExist) {
            if (statementIds.Length < 1) {
                return new Statement[0];
            }

            // get statement objects
            String[] objectKeys = ObjectKeyMapper.StatementObjectKeys(statementIds);
            IDictionary<string, object> statementObjects = ObjectStore.getMulti(objectKeys);

            var statements = new List<Statement>();

            // setup our statements for return - pull from where the storage is based on SCORM engine version 

            for (int i = 0; i < statementIds.Length; i++) {
                string statementId = statementIds[i];
                string statementObjectId = objectKeys[i];

                if (statementObjects.ContainsKey(statementObjectId) && metadataMap.ContainsKey(statementId)) {
                    StatementMetadata statementMetadata = metadataMap[statementId];
                    var statementJson = (String) statementObjects[statementObjectId];

                    Statement statement;
                    TinCanVersionFamily statementModelVersionFamily = TinCanVersionHelper.GetStatementModelVersion(TCAPIVersion);
                    // A statement stored in another version family is upconverted when this API
                    // serves 1.0.x. Otherwise it is skipped and logged, so the result can be
                    // shorter than the id list even when statementsMustExist is true.
                    if (statementMetadata.VersionFamily != statementModelVersionFamily) {
                        if (statementModelVersionFamily == TinCanVersionFamily.V1_0_x) {
                            statement = UpconvertStatementFromJson(statementMetadata.Version, statementJson);
                        } else {
                            Logger.InfoFormat("Not downconverting statement: {0}", statementId);
                            continue;
                        }
                    } else {
                        statement = (Statement) JsonConverter.DeserializeJSON(statementJson, typeof (Statement));
                    }
                    // Voided and stored version come from the table, not from the JSON, so voiding
                    // a row changes what readers see without rewriting the object.
                    statement.__Voided = statementMetadata.Voided;
                    statement.__StoredVersion = statementMetadata.Version;
                    // __Version is overwritten only for known versions other than 0.95; otherwise
                    // the version deserialized from JSON stays.
                    if (statementMetadata.Version != TinCanVersion.UNKNOWN && statementMetadata.Version != TinCanVersion.V0_95) {
                        statement.__Version = statementMetadata.Version;
                    }
                    statements.Add(statement);
                } else if (statementsMustExist) {
                    var missingData = new List<string>();
                    if (!statementObjects.ContainsKey(statementObjectId)) {
                        missingData.Add("statementObjects");
                    }
                    if (!metadataMap.ContainsKey(statementId)) {
                        missingData.Add("metadataMap " + new ToStringWrapper(metadataMap));
                    }

                    string errorMessage = string.Format(
                        "Statement with ID {0} was returned in a query, but its associated data was not found in {1}",
                        statementId, new ToStringWrapper(missingData));
                    throw new Exception(errorMessage);
                }
            }
            return statements.ToArray(typeof (Statement));
        }

        /// <summary>
        /// Runs one query per id rather than one IN query, and returns only ids that have a row, in
        /// input order. Ids are read back from the row, so their formatting follows GetUuidString,
        /// not the caller's string.
        /// </summary>
        public string[] GetExistingStatementIds(string[] statementIds) {
            var columns = new List<string>(new[] {"statement_id"});
            var existingStatements = new ArrayList();
            foreach (string s in statementIds) {
                var statementRowParams = new List<SPParam>();
                statementRowParams.Add(new EngineSPParam("statement_id", EncryptUtils.ConvertHexStringToData(s)));
                DbRow[] rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.STATEMENTS_TABLE, columns, statementRowParams);
                foreach (DbRow row in rows) {
                    existingStatements.Add(row.GetUuidString("statement_id"));
                }
            }

            return (string[]) existingStatements.ToArray(typeof (string));
        }

        /// <summary>
        /// Marks the given statements voided in the table. Ids with no stored statement are skipped
        /// silently. If any found statement is itself a voiding statement, the method throws before
        /// any update is queued. With a null batcher it creates and completes its own batch; with a
        /// supplied batcher it only queues the updates and leaves completion to the caller.
        /// </summary>
        public void VoidStatements(String[] statementIds, ISimpleDataBatcher batcher) {
            Statement[] statements = GetStatements(statementIds, GetStatementMetadata(statementIds), false);
            foreach (Statement statement in statements) {
                if (ADLVerbs.Voided.Equals(statement.Verb)) {
                    throw new InvalidArgumentException("Cannot void statement with id " + statement.Id +
                                                       " because it is a voiding statement itself.");
                }
            }

            ISimpleDataHelper dataHelper = SimpleDataHelper;
            bool useExternalBatcher = true;
            if (batcher == null) {
                useExternalBatcher = false;
                batcher = dataHelper.GetDataBatcher();
            }

            foreach (Statement statement in statements) {
                var sourceParams = new List<SPParam>();
                sourceParams.Add(new EngineSPParam("voided", true));

                var queryParams = new List<SPParam>();
                queryParams.Add(new EngineSPParam("statement_id", EncryptUtils.ConvertHexStringToData(statement.Id)));
                TinCanUtils.UpdateTable(dataHelper, TinCanConstants.STATEMENTS_TABLE, sourceParams, queryParams, batcher);
            }

            if (!useExternalBatcher) {
                dataHelper.CompleteBatchTransactions(batcher);
            }
        }

        /// <summary>
        /// Query without a continuation point.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject) {
            return GetStatements(ctx, queryObject, null);
        }

        /// <summary>
        /// Answers a statement query. A single-id query returns that statement or throws
        /// NotFoundException. Otherwise a parameter list is built from continuation, query filters,
        /// read permission and version-specific filters, one page is read ordered by stored then
        /// statement_id, and the statements are loaded and formatted.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject, string lastStatementIdReturned) {
            ValidateTCAPIContextArgument(ctx);
            if (queryObject.IsSingleStatementQuery()) {
                string statementId = queryObject.GetSingleStatementId();
                Statement statement = GetSingleStatement(ctx, statementId);
                
                ValidateSingleStatementAgainstQuery(statement, queryObject);

                var singleStatementResult = new StatementsResult();
                singleStatementResult.Statements = new[] { statement };
                ApplyFormattingToStatements(singleStatementResult.Statements, queryObject);
                singleStatementResult.__Attachments = GetRequiredAttachments(queryObject, singleStatementResult);
                singleStatementResult.__ConsistentThrough =
                    new NullableDateTime(Integration.Implementation.TinCanGetConsistentThroughDate(ctx));
                return singleStatementResult;
            }

            var statementRowParams = new List<SPParam>();

            // load and validate info for continuation token, if provided
            if (lastStatementIdReturned != null) {
                // The continuation point is the stored time of the last returned statement, read
                // from its row; an unknown id or a row without a stored time makes the token
                // invalid.
                var idNeededForOrderingColumns = new List<string>();
                idNeededForOrderingColumns.Add("stored");

                var lastStatementInfoParams = new List<SPParam>();
                lastStatementInfoParams.Add(new EngineSPParam("statement_id",
                    EncryptUtils.ConvertHexStringToData(lastStatementIdReturned)));
                DbRow lastStatementRow = TinCanUtils.GetRow(SimpleDataHelper, TinCanConstants.STATEMENTS_TABLE,
                    idNeededForOrderingColumns, lastStatementInfoParams);
                if (lastStatementRow == null || lastStatementRow.GetNullableDateTime("stored") == Constants.NullDateTime) {
                    throw new InvalidArgumentException("Continue token for this request is not valid.");
                }

                // For an ascending query whose last row had stored 5000 and id X, the filters
                // become stored >= 5000 and (stored > 5000 or statement_id > X). A descending
                // query uses the same shape with <= and <.
                OperatingParamType inclusiveOperatingType = queryObject.Ascending
                    ? OperatingParamType.GREATER_THAN_OR_EQUAL
                    : OperatingParamType.LESS_THAN_OR_EQUAL;
                OperatingParamType exclusiveOperatingType = queryObject.Ascending
                    ? OperatingParamType.GREATER_THAN
                    : OperatingParamType.LESS_THAN;

                // Continuation builds on this page's filters: stored must be at or past the last
                // returned time, and either stored or statement_id must be strictly past the last
                // returned value. Together with the (stored, statement_id) ordering, this is
                // meant to resume right after the last returned row.
                DateTime lastStoredTime = lastStatementRow.GetDateTime("stored");
                var storedParam = new OperatingSPParam("stored",
                    DateUtil.GetMillisecondsSinceEpoch(lastStoredTime), SPParamType.BIGINT, inclusiveOperatingType);
                statementRowParams.Add(storedParam);

                var continueParams = new List<OperatingSPParam>();
                continueParams.Add(new OperatingSPParam("stored",
                    DateUtil.GetMillisecondsSinceEpoch(lastStoredTime), SPParamType.BIGINT, exclusiveOperatingType));
                continueParams.Add(new OperatingSPParam("statement_id",
                    EncryptUtils.ConvertHexStringToData(lastStatementIdReturned), SPParamType.BINARY,
                    exclusiveOperatingType));
                statementRowParams.Add(new OrOperatingSPParam(continueParams));
            }

            // The verb filter compares SHA-1 hashes, matching how the verb column is written in
            // CreateStatementRowParams.
            if (!String.IsNullOrEmpty(queryObject.Verb)) {
                statementRowParams.Add(new SPParam("verb", EncryptUtils.GetSha1Hash(queryObject.Verb), SPParamType.BINARY));
            }
            if (!String.IsNullOrEmpty(queryObject.Registration)) {
                statementRowParams.Add(new EngineSPParam("ctx_registration", queryObject.Registration));
            }
            // The scorm_registration_id filter is added before the check, but the query is never
            // run without a Registration, because the check below throws first.
            if (!String.IsNullOrEmpty(queryObject.ScormRegistrationId)) {
                statementRowParams.Add(new EngineSPParam("scorm_registration_id", queryObject.ScormRegistrationId));
                if (String.IsNullOrEmpty(queryObject.Registration)) {
                    throw new InvalidOperationException("StatementQueryObject Registration must be specified when ScormRegistrationId is.");
                }
            }
            // since is exclusive and until is inclusive: since 1000 with until 2000 matches stored
            // values 1001 through 2000 milliseconds.
            if (queryObject.Since != null) {
                statementRowParams.Add(new OperatingSPParam("stored",
                    DateUtil.GetMillisecondsSinceEpoch(queryObject.Since.Value), SPParamType.BIGINT,
                    OperatingParamType.GREATER_THAN));
            }
            if (queryObject.Until != null) {
                statementRowParams.Add(new OperatingSPParam("stored",
                    DateUtil.GetMillisecondsSinceEpoch(queryObject.Until.Value), SPParamType.BIGINT,
                    OperatingParamType.LESS_THAN_OR_EQUAL));
            }
            StatementReadPermissions readPermission = Integration.Implementation.TinCanGetStatementReadPermissions(ctx);
            // NONE returns an empty result with no statements, attachments or consistent-through
            // date.
            if (StatementReadPermissions.NONE.Equals(readPermission)) {
                return new StatementsResult();
            }

            // For restricted permissions the filter uses the asserter id. That is the authority's
            // own internal id, or the group's user id when the authority is an AuthorityGroup. An
            // authority with no internal id gets an empty result.
            if (!StatementReadPermissions.ALL.Equals(readPermission)) {
                string userId = ctx.Asserter.Authority.GetInternalId();
                string asserterId = userId;
                if (ctx.Asserter.Authority is AuthorityGroup) {
                    AuthorityGroup tempGroup = (AuthorityGroup) ctx.Asserter.Authority;
                    asserterId = tempGroup.GetUser().GetInternalId();
                }

                if (userId == null) {
                    return new StatementsResult();
                }

                //Here, we need to add parameterized filtering do that only statements 
                //associated with the appropriate user are returned 
                if (StatementReadPermissions.ASSERTER.Equals(readPermission)) {
                    // ASSERTER limits rows to statements where the asserter is a related agent.
                    // REGISTRATION adds the authorization context's registration id, so both must
                    // match. Other restricted values add no filter here.
                    statementRowParams.Add(new SPParam("related_agent_id", EncryptUtils.ConvertHexStringToData(asserterId), SPParamType.BINARY));
                } else if (StatementReadPermissions.REGISTRATION.Equals(readPermission)) {
                    statementRowParams.Add(new EngineSPParam("ctx_registration", ctx.Asserter.Authority.__AuthorizationContext.TinCanRegistrationId));
                    statementRowParams.Add(new SPParam("related_agent_id", EncryptUtils.ConvertHexStringToData(asserterId), SPParamType.BINARY));
                }
            }
            AddVersionSpecificQueryParameters(queryObject, statementRowParams);

            // Both ordering keys use the query's direction; statement_id breaks ties between equal
            // stored times, which the continuation filters also depend on.
            SPParam[] orderingSpParams = new SPParam[] {
                new SPParam("stored", queryObject.Ascending, SPParamType.BIT),
                /* Break to fully deterministic order for using it with a limit */
                new SPParam("statement_id", queryObject.Ascending, SPParamType.BIT)
            };

            var columns = new List<string>(new[] {"statement_id", "voided", "version"});
            DbRow[] statementRows = TinCanUtils.QueryStatementsReturnPage(SimpleDataHelper, columns, statementRowParams,
                orderingSpParams, queryObject.Limit);

            // Whether we hit our limit or not
            bool gotPage = queryObject.Limit > 0 && queryObject.Limit == statementRows.Length;

            // A full page sets the more link even if no rows remain after it. With limit 10 and 10
            // rows returned the link is included; with 7 rows, or a limit of 0, it is not.
            var statementIds = new List<string>();
            foreach (DbRow row in statementRows) {
                string statementId = row.GetUuidString("statement_id");
                statementIds.Add(statementId);
            }
            string[] finalStatementIds = statementIds.ToArray(typeof (string));

            // Metadata comes from the page rows already read, so no second metadata query is made.
            IDictionary<string, StatementMetadata> metadataMap = BuildMetadataMapFromDbRows(statementRows);

            var result = new StatementsResult();
            // statementsMustExist is true here, so a row whose JSON is missing from the object
            // store makes the whole query throw.
            result.Statements = GetStatements(finalStatementIds, metadataMap, true);
            ApplyFormattingToStatements(result.Statements, queryObject);
            result.__Attachments = GetRequiredAttachments(queryObject, result);
            result.__IncludeMoreLink = gotPage;

            result.__ConsistentThrough = new NullableDateTime(Integration.Implementation.TinCanGetConsistentThroughDate(ctx));

            return result;
        }

        /// <summary>
        /// Loads one statement by id or throws NotFoundException when it is missing or the caller's
        /// permissions do not allow reading it. On a 0.95 API a statement stored under a different
        /// version is reported as not found, and the message names its stored version.
        /// </summary>
        protected Statement GetSingleStatement(TCAPIContext ctx, string statementId) {
            ValidateTCAPIContextArgument(ctx);
            // try to get the statement. 
            var statementIds = new string[] {statementId};
            IDictionary<string, StatementMetadata> metadata = GetStatementMetadata(statementIds);
            if (TCAPIVersion == TinCanVersion.V0_95 && metadata.ContainsKey(statementId) &&
                metadata[statementId].Version != TinCanVersion.V0_95) {
                throw new NotFoundException("Statement with ID " + statementId + " was not found. However, a version " +
                                   metadata[statementId].Version + " statement was found with the given statement id.");
            }
            Statement[] statementList = GetStatements(new[] {statementId}, metadata, false);
            Statement statement = statementList.Length > 0 ? statementList[0] : null;
            if (statement == null || !IsAllowedToReadStatement(statement, ctx)) {
                throw new NotFoundException("Statement with ID " + statementId + " was not found");
            }
            return statement;
        }

        /// <summary>
        /// Only applies to 1.0 query objects; a voided statement asked for without the voided
        /// query, or the reverse, is treated as not found.
        /// </summary>
        private void ValidateSingleStatementAgainstQuery(Statement statement, StatementQueryObject queryObject) {
            if (queryObject is V10_StatementQueryObject && queryObject.IsVoidedQuery() != statement.__Voided) {
                Logger.DebugFormat("Discarded statement due to unexpected void status {0}", statement.__Voided);
                throw new NotFoundException("Statement with ID " + statement.Id + " was not found");
            }
        }

        /// <summary>
        /// EXACT returns statements as loaded. IDS strips statements and their sub-statements down
        /// to identifiers. CANONICAL fills in stored activity definitions and applies the requested
        /// language preferences. Any other format throws.
        /// </summary>
        private void ApplyFormattingToStatements(Statement[] statements, StatementQueryObject queryObject) {
            StatementQueryFormat format = queryObject.GetStatementQueryFormat();
            if (format == StatementQueryFormat.EXACT) {
                // Do nothing
            } else if (format == StatementQueryFormat.IDS) {
                foreach (Statement s in IncludeSubStatements(statements)) {
                    s.StripToIds();
                }
            } else if (format == StatementQueryFormat.CANONICAL) {
                Statement[] statementsAndSubStatements = IncludeSubStatements(statements);
                AddActivitiesToStatements(statementsAndSubStatements);
                ApplyLanguagePreferencesToStatements(queryObject.LanguagePreferences, statementsAndSubStatements);
            } else {
                throw new ArgumentException("Unrecognized query format: " + format);
            }
        }

        /// <summary>
        /// When several rows share a statement id, the first row's voided and version values are
        /// kept and later rows are ignored.
        /// </summary>
        protected IDictionary<string, StatementMetadata> BuildMetadataMapFromDbRows(DbRow[] statementRows) {
            IDictionary<string, StatementMetadata> metadataMap = new Dictionary<string, StatementMetadata>();
            foreach (DbRow row in statementRows) {
                if (!metadataMap.ContainsKey(row.GetUuidString("statement_id"))) {
                    var metadata = new StatementMetadata();
                    metadata.Voided = row.GetBoolean("voided");
                    metadata.Version = (TinCanVersion) row.GetInt("version");
                    metadataMap[row.GetUuidString("statement_id")] = metadata;
                }
            }
            return metadataMap;
        }

        /// <summary>
        /// Returns the input array itself when no statement has a sub-statement object. Otherwise
        /// it returns a new array with the sub-statements first, then all the original statements,
        /// so formatting reaches nested statements too.
        /// </summary>
        private Statement[] IncludeSubStatements(Statement[] statements) {
            ICollection<Statement> subStatements = new List<Statement>();
            foreach (Statement s in statements) {
                if (s.Object is SubStatement) {
                    subStatements.Add((Statement) s.Object);
                }
            }
            if (subStatements.Count == 0) {
                return statements;
            }
            var allStatements = new List<Statement>();
            foreach (Statement s in subStatements) {
                allStatements.Add(s);
            }
            foreach (Statement s in statements) {
                allStatements.Add(s);
            }
            return allStatements.ToArray(typeof (Statement));
        }

        /// <summary>
        /// Gives every statement the full map of activity definitions found for all their activity
        /// ids. Stored definitions come first, then upconverted 0.9 definitions for ids still
        /// missing, then id-only placeholders for anything left.
        /// </summary>
        private void AddActivitiesToStatements(Statement[] statements) {
            if (statements == null || statements.Length < 1) {
                return;
            }

            var activityIds = new Set<string>();
            foreach (Statement statement in statements) {
                foreach (string id in statement.GetActivities().Keys) {
                    activityIds.Add(id);
                }
            }

            IDictionary<string, TinCanActivity> activities = ActivityStorage.GetActivities(activityIds);

            IDictionary<string, TinCanActivity> upconvertedActivities = FetchUpconvertedV09Activities(statements);
            foreach (string id in upconvertedActivities.Keys) {
                if (!activities.ContainsKey(id)) {
                    activities[id] = upconvertedActivities[id];
                }
            }

            // If any activities requested were not returned, create placeholder
            foreach (string id in activityIds) {
                if (!activities.ContainsKey(id)) {
                    Logger.InfoFormat("Warning: Missing expected definition for activity with id {0}", id);
                    activities.Add(id, new TinCanActivity(id));
                }
            }

            foreach (Statement statement in statements) {
                statement.SetActivities(activities);
            }
        }

        /// <summary>
        /// Each statement applies the same preference list; the selection rules live in
        /// Statement.ApplyLanguagePreferences.
        /// </summary>
        private void ApplyLanguagePreferencesToStatements(string[] languagePreferences, Statement[] statements) {
            foreach (Statement statement in statements) {
                statement.ApplyLanguagePreferences(languagePreferences);
            }
        }

        /// <summary>
        /// Collects activity ids only from statements stored as version 0.9 that still hold their
        /// previous-version object. Those ids are fetched through a 0.9 API instance and
        /// upconverted, keyed by the upconverted id. With no such statements it returns an empty
        /// map without creating the API.
        /// </summary>
        private IDictionary<string, TinCanActivity> FetchUpconvertedV09Activities(Statement[] statements) {
            var ids = new Set<string>();

            bool needsUpconvert;
            foreach (Statement statement in statements) {
                needsUpconvert = statement.__PreviousVersionObject != null &&
                                 statement.__StoredVersion == TinCanVersion.V0_9;
                if (needsUpconvert) {
                    var stmt = (V09.Statement) statement.__PreviousVersionObject;
                    foreach (string id in stmt.GetActivities().Keys) {
                        ids.Add(id);
                    }
                }
            }

            IDictionary<string, TinCanActivity> upconvertedActivities = new Dictionary<string, TinCanActivity>();

            if (ids.Count == 0) {
                return upconvertedActivities;
            }

            V09.ITCAPI api = V09.TCAPI.CreateImplementation(ExternalConfig);
            IDictionary<string, V09.TinCanActivity> activities = api.GetActivities(ids);

            V09.TinCanActivity oldActivity;
            TinCanActivity newActivity;
            foreach (string id in activities.Keys) {
                oldActivity = activities[id];
                newActivity = oldActivity.UpConvert();
                upconvertedActivities[newActivity.Id] = newActivity;
            }
            return upconvertedActivities;
        }

        /// <summary>
        /// Uses the cache when one is available and otherwise the expirable object store; the
        /// choice must match SaveContinueInformation or saved tokens are not found. Returns null
        /// for unknown or expired tokens.
        /// </summary>
        public ContinueInformation GetContinueInformation(string continueToken) {
            IExpirableObjectStore store = (CacheAvailable) ? Cache : ExpirableObjectStore;
            object info = store.get(ObjectKeyMapper.ContinueTokenObjectKey(continueToken));
            if (info == null) {
                return null;
            }
            return (ContinueInformation) JsonConverter.DeserializeJSON((string) info, typeof (ContinueInformation));
        }

        /// <summary>
        /// Saves the continue information as JSON under the token's key, expiring after
        /// ContinueTokenSecondsTillExpires.
        /// </summary>
        public void SaveContinueInformation(ContinueInformation continueInfo) {
            IExpirableObjectStore store = (CacheAvailable) ? Cache : ExpirableObjectStore;
            string key = ObjectKeyMapper.ContinueTokenObjectKey(continueInfo.ContinueToken);
            store.set(key, ContinueTokenSecondsTillExpires,
                JsonConverter.SerializeToJSON(continueInfo));
        }


        /// <summary>
        /// Casts the shared helper's result back to List&lt;T&gt;.
        /// </summary>
        public static List<T> AddRange<T>(List<T> lst, ICollection<T> col) {
            return (List<T>) CommonFunctions.AddRange(lst, col);
        }

        /// <summary>
        /// Supplies the attachment data to return with a query result, depending on the query and
        /// the statements found.
        /// </summary>
        protected abstract List<AttachmentData> GetRequiredAttachments(StatementQueryObject queryObject,
            StatementsResult result);

        /// <summary>
        /// Adds filters that exist only in a given API version to the parameter list before the
        /// page query runs.
        /// </summary>
        protected abstract void AddVersionSpecificQueryParameters(StatementQueryObject queryObject,
            List<SPParam> spParams);

        /// <summary>
        /// Stores incoming multipart attachments for the statements before their rows are written.
        /// </summary>
        protected abstract void StoreAttachments(Statement[] statements, MultipartInputStream attachments,
            HashSet<string> duplicateAttachmentSha2s);

        /// <summary>
        /// Converts JSON stored under an older version into the current statement model.
        /// </summary>
        protected abstract Statement UpconvertStatementFromJson(TinCanVersion tinCanVersion, String statementJson);

        /// <summary>
        /// A null statement, or ALL permission, returns true. ASSERTER requires the authority's own
        /// internal id among the statement's related agents. REGISTRATION also requires a context
        /// registration that equals the authority's registration id, ignoring case. An unknown
        /// permission value throws InvalidOperationException.
        /// </summary>
        public static bool IsAllowedToReadStatement(Statement statement, TCAPIContext ctx) {
            StatementReadPermissions allowedPermission = ctx.Asserter.Permissions.StatementRead;
            if (StatementReadPermissions.ALL.Equals(allowedPermission) || statement == null) {
                return true;
            }
            if (StatementReadPermissions.NONE.Equals(allowedPermission)) {
                Logger.DebugFormat("Discarding statement {0} from results, due to permissions {1}", statement.Id,
                    allowedPermission);
                return false;
            }
            else if (StatementReadPermissions.ASSERTER.Equals(allowedPermission)) {
                return statement.GetAgentIds(false).Contains(ctx.Asserter.Authority.GetInternalId());
            } else if (StatementReadPermissions.REGISTRATION.Equals(allowedPermission)) {
                if (statement.GetAgentIds(false).Contains(ctx.Asserter.Authority.GetInternalId())) {
                    if (statement.Context == null || String.IsNullOrEmpty(statement.Context.Registration)) {
                        return false;
                    }
                    return statement.Context.Registration.ToLowerInvariant()
                        .Equals(ctx.Asserter.Authority.__AuthorizationContext.TinCanRegistrationId.ToLowerInvariant());
                }
                return false;
            }
            throw new InvalidOperationException("Unhandled Permission Level: " + allowedPermission);
        }
    }
}
