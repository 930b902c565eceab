/*
 * Stores and reads version 0.9 TinCan statements in two places: a JSON copy of each statement in
 * an object store under a per-statement key, and an index row in the statements table that the
 * query methods filter on. StoreStatements merges actors and activities across the whole batch,
 * saves them through ActorStorage and ActivityStorage, builds one row per statement, voids any
 * statements targeted by voiding statements, and then completes one shared data batcher. Reads
 * fetch JSON by key, drop statements the caller may not read, and swap activity references for
 * stored definitions. Paged queries use the stored time plus statement id as the page boundary,
 * and continue tokens are kept in an expiring store.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;


namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Implementation
{
    /// <summary>
    /// Keeps the actor and activity storages it is given at construction and passes actors,
    /// authorities and activities to them while storing statements and filtering queries.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class StatementStorage : TinCanComponent
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(StatementStorage));
        /// <summary>
        /// 259200 seconds is three days; this is the lifetime passed with every continue token
        /// written by SaveContinueInformation.
        /// </summary>
        private const int ContinueTokenSecondsTillExpires = 259200;

        /// <summary>
        /// Both storages are settable, so any replacement takes effect on the next store or read
        /// call.
        /// </summary>
        public ActorStorage ActorStorage { get; set; }
        public ActivityStorage ActivityStorage { get; set; }

        public StatementStorage(TinCanFacilities tcFacilities, ActorStorage actorStorage, ActivityStorage activityStorage)
            : base(tcFacilities)
        {
            ActorStorage = actorStorage;
            ActivityStorage = activityStorage;
        }

        /// <summary>
        /// Changes the passed-in statements as it goes (authority objects, Stored timestamps and
        /// actor internal ids) and returns their ids in input order. The index rows come from these
        /// changed statements, while the JSON saved to the object store comes from the untouched
        /// copy made first.
        /// </summary>
        public String[] StoreStatements(TCAPIContext ctx, Statement[] statements)
        {
            ValidateTCAPIContextArgument(ctx);

            //clone passed in statements to convert back to while returning
            var returnStatements = ((Statement[])JsonConverter.DeserializeJSON(JsonConverter
                .SerializeToJSON(statements), typeof(Statement[])));

            // Unroll Groups and actors across statements to reduce redundant db hits
            var mergedActors = new ActorList();
            // Keyed by activity id, so an activity used by several statements in the batch is
            // saved only once.
            IDictionary<String, TinCanActivity> mergedActivities = new Dictionary<String, TinCanActivity>();
            // Merging every statement before any save means each distinct actor is stored only
            // once, however many statements share it.
            foreach (Statement statement in statements)
            {
                // consolidate statement authority
                statement.Authority = MergeAuthority(mergedActors, statement.Authority);
                // Actors are added to the shared mergedActors list, which later supplies the
                // internal ids that getActorId reads while building rows.
                statement.ConsolidateActors(mergedActors);

                foreach (TinCanActivity act in statement.GetActivities().Values)
                {
                    // MergeIntoDictionary folds this activity into the shared dictionary, so
                    // repeated ids collapse into one entry.
                    act.MergeIntoDictionary(mergedActivities);
                }
            }

            // consolidate context asserter authority
            ctx.Asserter.Authority = MergeAuthority(mergedActors, ctx.Asserter.Authority);

            // store actors that have been consolidated
            foreach (Actor actor in mergedActors.Actors)
            {
                // Each merged actor gets the internal id returned by AddActor; this has to happen
                // before CreateStatementRowParams, which reads __InternalId back through
                // getActorId.
                actor.__InternalId = ActorStorage.AddActor(ctx, actor);
            }

            // update the matching actors
            foreach (Statement s in statements)
            {
                // Points each authority at the merged instance that carries the saved id. A group
                // authority must have members at indexes 0 and 1, the application and user pair
                // that MergeAuthority added to the list.
                if (s.Authority != null)
                {
                    // Update the group members 
                    if (s.Authority is Group)
                    {
                        var group = (Group)s.Authority;
                        group.Member[0] = mergedActors.Get(group.Member[0]);
                        group.Member[1] = mergedActors.Get(group.Member[1]);
                    }
                    else
                        s.Authority = mergedActors.Get(s.Authority);

                    // The id returned by AddAuthority is written onto the statement's authority
                    // object, after the AddActor pass above.
                    s.Authority.__InternalId = ActorStorage.AddAuthority(ctx, s.Authority);
                }
            }

            // store the consolidated activities
            ActivityStorage.MultiSaveActivitiesReturnNew(ctx, mergedActivities);


            // statementRows and statementIds are filled in the same order as statements, one entry
            // per statement.
            var statementRows = new List<List<SPParam>>();
            var statementIds = new String[statements.Length];
            // Collects ids of the statements that voiding statements in this batch target, so they
            // can be marked voided in the same batch.
            var voidedStatementIds = new List<String>();

            for (int i = 0; i < statements.Length; i++)
            {
                Statement statement = statements[i];
                // Passing the index i gives statements in the batch that share one Stored value
                // distinct timestamps. This matters because paging orders and cuts pages by stored
                // first.
                statement.Stored.Value = TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.StatementStorage
                    .GetSequencedTimeStamp(statement.Stored.Value, i); //making all timestamps unique
                statementRows.Add(CreateStatementRowParams(statement, mergedActors));
                statementIds[i] = statement.Id;

                // Whether a statement voids another is read from its upconverted form, which also
                // names the targeted statement id.
                var upconvertedStatement = statement.UpConvert();
                var statementTargetingInfo = StatementTargetingInfo.LoadFromStatement(upconvertedStatement);
                if (statementTargetingInfo != null && statementTargetingInfo.IsVoiding)
                {
                    voidedStatementIds.Add(statementTargetingInfo.TargetedStatementId);
                }
            }

            // A single batcher is shared by the target index, the voiding updates and the
            // statement rows. It is completed only once, in MultiSaveStatementData.
            var batcher = SimpleDataHelper.GetDataBatcher();


            var cachestore = new TinCanTargetStatementIndexer(ExternalConfig);
            // The indexer queues its writes on the shared batcher and reports whether a rescan of
            // index entries is needed afterwards.
            var needsRescan = cachestore.IndexTinCanTargetingStatements(Statement.UpConvert(statements), batcher);


            // The batcher is passed in, so VoidStatements queues its updates and leaves completion
            // to MultiSaveStatementData.
            if (voidedStatementIds.Count > 0)
                VoidStatements(ctx, CollectionUtils.ToArray<String>(voidedStatementIds, typeof(String)), batcher);


            // put the returnStatements to ensure we have TCAPIv2 spec adherence
            UpdateStatementStored(statements, returnStatements);


            // Rows come from the changed statements and the JSON from the copies, which now carry
            // the sequenced Stored values.
            MultiSaveStatementData(statementRows, GetStatementObjectMap(returnStatements), batcher);

            // Do this last since we don't see an actual dependency we'd incur by doing it last
            // And this scan could take a while 
            if (needsRescan)
            {
                // Runs after the batch has completed, so the rescan sees this call's rows already
                // written.
                cachestore.RescanIndexEntries();
            }
            // Ids are returned in the same order the statements were passed in.
            return statementIds;
        }

        /// <summary>
        /// Copies Stored from each source statement onto every target with an equal Id. Every pair
        /// is compared, so n statements cost n×n checks. With duplicate ids, the last matching
        /// source wins.
        /// </summary>
        private void UpdateStatementStored(Statement[] sourceStatements, Statement[] targetStatements)
        {
            foreach (var returnStatement in sourceStatements)
            {
                foreach (var statement in targetStatements)
                {
                    if (statement.Id.Equals(returnStatement.Id))
                    {
                        statement.Stored = returnStatement.Stored;
                    }
                }

            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so two statements with the
        /// same id in one array make this method throw.
        /// </summary>
        private Dictionary<String, Object> GetStatementObjectMap(Statement[] statements)
        {
            var statementObjects = new Dictionary<String, Object>();
            foreach (Statement stmt in statements)
            {
                var objKey = ObjectKeyMapper.StatementObjectKey(stmt.Id);
                statementObjects.Add(objKey, JsonConverter.SerializeToJSON(stmt));
            }
            return statementObjects;
        }

        /// <summary>
        /// The object store write runs first and on its own; the table rows are only queued here.
        /// The JSON is therefore already saved before CompleteBatchTransactions runs the queued row
        /// writes.
        /// </summary>
        private void MultiSaveStatementData(List<List<SPParam>> statementRows, Dictionary<String, Object> statementObjects, ISimpleDataBatcher batcher)
        {
            ObjectStore.setMulti(statementObjects, "Statement Storage");

            ISimpleDataHelper sdh = SimpleDataHelper;

            foreach (var statementRow in statementRows)
            {
                // Each row is queued on the batcher rather than written at once.
                TinCanUtils.PutTable(SimpleDataHelper, TinCanConstants.STATEMENTS_TABLE, statementRow, batcher);
            }

            // Runs everything queued on this batcher, including the index and voiding work queued
            // earlier by StoreStatements.
            sdh.CompleteBatchTransactions(batcher);
        }

        /// <summary>
        /// A group authority is split by AuthorityGroup into application and user, both added to
        /// the list, and the method returns AuthorityGroup's Authority. Any other authority goes
        /// straight to ActorList.Add, and whatever Add returns becomes the statement's authority.
        /// </summary>
        private static Actor MergeAuthority(ActorList actorList, Actor authority)
        {
            if (authority is Group)
            {
                var stmtAuth = new AuthorityGroup(authority);

                actorList.Add(stmtAuth.Application);
                actorList.Add(stmtAuth.User);

                return stmtAuth.Authority;
            }

            return actorList.Add(authority);
        }

        /// <summary>
        /// Returns null for a null actor or one not found in mergedActors. Otherwise it returns the
        /// internal id set on the merged instance during StoreStatements.
        /// </summary>
        private String getActorId(ActorList mergedActors, Actor actor)
        {
            if (actor == null) return null;

            var commonActor = mergedActors.Get(actor);

            if (commonActor != null)
            {
                return commonActor.__InternalId;
            }

            return null;

        }

        /// <summary>
        /// Builds one table row as a list of named parameters. Multi-valued columns
        /// (ctx_activity_id_sha1, agent_id, related_agent_id, related_actid_sha1) repeat the same
        /// name once per value. Actor ids must already be set on mergedActors, or actor_id and
        /// ctx_instructor_id are built from null.
        /// </summary>
        public List<SPParam> CreateStatementRowParams(Statement statement, ActorList mergedActors)
        {
            // Actor - done this way because we need the hex id for the actor if he already existed
            // We turn the hex into bytes later to put in the row

            // done this way because all we really care about is setting the actor id appropriately
            // setting it to getActorId for consolidated Actors
            // setting it to the id for consolidated Authorities
            // setting it to the id for the matching consolidated group for any group
            string actorId = getActorId(mergedActors, statement.Actor);

            // Target...can be Activity, Statement, or Agent
            byte[] targetIdBytes = null;

            // The target id is chosen in order, and each later match overwrites the earlier one:
            // the actor's id, then the SHA-1 of an activity id, then, for a voided verb, the
            // referenced statement id.
            Actor targetActor = statement.Object as Actor;
            // done this way because all we really care about is setting the target id appropriately - see above comment for Actor
            if (targetActor != null) targetIdBytes = EncryptUtils.ConvertHexStringToData(getActorId(mergedActors, targetActor));

            TinCanActivity act = statement.Object as TinCanActivity;
            if (act != null)
            {
                targetIdBytes = EncryptUtils.GetSha1Hash(act.Id);
            }

            // A statement with the voided verb must have a TargetedStatement as its object, or
            // this cast throws InvalidCastException.
            if (statement.GetVerbAsEnum().Equals(StatementVerb.Voided))
            {
                // The referenced statement's hex id is stored as bytes, so the target can be
                // matched against statement_id values.
                targetIdBytes = EncryptUtils.ConvertHexStringToData(((TargetedStatement)statement.Object).Id);
            }

            // Context Info
            String ctxRegistration = null;
            String ctxInstructor = null;

            // With no context, registration stays null and no instructor parameter is added.
            if (statement.Context != null)
            {
                Context ctx = statement.Context;
                ctxRegistration = ctx.Registration;
                ctxInstructor = getActorId(mergedActors, ctx.Instructor);
            }

            // The Set drops repeated activity ids, so each context activity hash is added only
            // once.
            Set<String> ctxActivities = new Set<String>(statement.GetActivities().Keys);
            var rowParams = new List<SPParam>();

            // The statement's own version value goes through CreateNameConflictSPParam, typed as
            // ENUM.
            rowParams.Add(SPParam.CreateNameConflictSPParam("version",
                         statement.__Version,
                         SPParamType.ENUM));

            // version ordinal
            rowParams.Add(new EngineSPParam("version_family", TinCanVersionHelper.GetVersionFamilyOrdinal(TinCanVersionFamily.V0_9)));

            // insert statement_id
            rowParams.Add(new EngineSPParam("statement_id", EncryptUtils.ConvertHexStringToData(statement.Id)));

            // insert actor_id            
            rowParams.Add(new EngineSPParam("actor_id", CommonFunctions.HexStringToPaddedBytes(actorId, 20)));

            // insert verb
            rowParams.Add(new EngineSPParam("verb", EncryptUtils.GetSha1Hash(ADLVerbs.VERB_URI_PREFIX + statement.Verb)));

            // insert target object id
            rowParams.Add(new SPParam("target_id", targetIdBytes, SPParamType.BINARY));

            // Object is dereferenced here, so a statement with a null Object throws
            // NullReferenceException. The type name "Statement" is stored as "StatementRef".
            var targetType = statement.Object.ObjectType;

            if (targetType.Equals("Statement")) targetType = "StatementRef";

            // insert target_type
            rowParams.Add(new EngineSPParam("target_type", targetType));

            // insert context registration
            rowParams.Add(new EngineSPParam("ctx_registration", ctxRegistration));

            foreach (String ctxActivity in ctxActivities)
            {
                // Each activity id is stored as its SHA-1 hash. Queries with the Context flag hash
                // the queried activity id the same way and match it against this column.
                rowParams.Add(new EngineSPParam("ctx_activity_id_sha1",
                                   EncryptUtils.GetSha1Hash(ctxActivity)));
            }

            // insert context instructor
            if (ctxInstructor != null)
            {
                // The instructor id is sized to 20 bytes, the same width used for actor_id and by
                // the instructor filter in GetStatements.
                rowParams.Add(new EngineSPParam("ctx_instructor_id", CommonFunctions.HexStringToPaddedBytes(ctxInstructor, 20)));
            }


            rowParams.Add(new EngineSPParam("authoritative", statement.__Authoritative));
            // A null Voided counts as not voided.
            rowParams.Add(new EngineSPParam("voided", (statement.Voided != null) && statement.Voided.Value));

            // This is the sequenced Stored value from StoreStatements, which paging uses to order
            // and cut pages.
            rowParams.Add(new EngineSPParam("stored", statement.Stored.Value));

            // Start Tie in of Upconvert
            var upconvertedStatement = statement.UpConvert();
            // Use our upconverted agent ids
            var agentIds = upconvertedStatement.GetAgentIds(true);
            // agent_id holds ids from GetAgentIds(true) and related_agent_id holds those from
            // GetAgentIds(false). The ASSERTER read filter matches on related_agent_id.
            foreach (string agentId in agentIds)
            {
                rowParams.Add(new EngineSPParam("agent_id", EncryptUtils.ConvertHexStringToData(agentId)));
            }

            var relatedAgentIds = upconvertedStatement.GetAgentIds(false);
            foreach (string agentId in relatedAgentIds)
            {
                rowParams.Add(new EngineSPParam("related_agent_id", EncryptUtils.ConvertHexStringToData(agentId)));
            }

            // Take up convered IDs as well
            var activityIds = upconvertedStatement.GetActivityIds(false);
            // Related activity ids from the upconverted statement are stored hashed, in the same
            // SHA-1 form as the other activity columns.
            foreach (string activityId in activityIds)
            {
                rowParams.Add(new EngineSPParam("related_actid_sha1", EncryptUtils.GetSha1Hash(activityId)));
            }
            // end tie in of upconvert

            return rowParams;
        }

        /// <summary>
        /// Adds one parameter per value under the same name; a null set adds nothing.
        /// </summary>
        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
        protected void AddParamForEach(List<SPParam> spParams, String paramName, Set<String> paramValues,
                                       SPParamType paramType)
        {
            if (paramValues != null)
            {
                foreach (String paramValue in paramValues)
                {
                    spParams.Add(new SPParam(paramName, paramValue, paramType));
                }
            }
        }

        /// <summary>
        /// When exactly one id is asked for, a table row with a version other than 0.9 makes this
        /// throw NotFoundException naming that version. For any other number of ids, the check is
        /// skipped and missing ids are just left out.
        /// </summary>
        public Statement[] GetStatements(TCAPIContext ctx, String[] statementIds)
        {
            ValidateTCAPIContextArgument(ctx);

            // 2009323 - Temp call to distinguish between statement not present in 2009323
            // and in 1.0.x...remove this once we don't need to check for 1.0.x statements
            if (statementIds.Length == 1)
            {
                // Builds the IN parameter even though it holds a single id, because the outer
                // check allows only one.
                var ids = new List<byte[]>();
                foreach (string id in statementIds)
                {
                    ids.Add(EncryptUtils.ConvertHexStringToData(id));
                }

                var columns = new List<String>(new String[] { "statement_id", "voided", "version" });

                var queryParams = new List<SPParam>();
                queryParams.Add(new OperatingSPParam("statement_id", CollectionUtils.ToArray<byte[]>(ids, typeof(byte[])), SPParamType.BINARY, OperatingParamType.IN));

                var rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.STATEMENTS_TABLE, columns, queryParams);
                if (rows.Length == 1)
                {
                    // The stored integer version is cast to TinCanVersion for comparison with
                    // V0_9.
                    var version = (TinCanVersion)rows[0].GetInt("version");
                    if (version != TinCanVersion.V0_9)
                    {
                        throw new NotFoundException("Statement with ID " + statementIds[0] + " was not found."
                                                    + "  However, a version " + version + " statement was found with"
                                                    + " the given statement id.");
                    }
                    // No else, there's a row, but no statement throws exception.
                }
                // No else, there aren't any statements with that id, so continue execution normally, it won't match anything
            }

            // Not sparse and not requiring existence, so unknown ids are skipped rather than
            // raising an error.
            return GetStatements(ctx, statementIds, false, false);
        }

        /// <summary>
        /// Returns the readable statements in the order of statementIds. Ids with no stored JSON
        /// are skipped, or throw when statementsMustExist is set. Statements the caller may not
        /// read are dropped without an error. An empty id array returns an empty result before any
        /// store access.
        /// </summary>
        public Statement[] GetStatements(TCAPIContext ctx, String[] statementIds, bool sparse, bool statementsMustExist)
        {

            ValidateTCAPIContextArgument(ctx);
            if (statementIds.Length < 1) return new Statement[0];

            // keys lines up with statementIds by index, which is how a missing key is traced back
            // to its id in the exception message.
            String[] keys = ObjectKeyMapper.StatementObjectKeys(statementIds);

            IDictionary<String, Object> statementsobj = ObjectStore.getMulti(keys);

            ArrayList statements = new ArrayList();
            for (int i = 0; i < keys.Length; i++)
            {
                String key = keys[i];
                if (statementsobj.ContainsKey(key))
                {

                    String json = (String)statementsobj[key];

                    Statement statement = (Statement)JsonConverter.DeserializeJSON(json, typeof(Statement));
                    // The read check uses upconverted forms of both the statement and the context.
                    if (TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.StatementStorage
                        .IsAllowedToReadStatement(statement.UpConvert(), ctx.UpConvert()))
                        statements.Add(statement);
                }
                else if (statementsMustExist)
                {
                    // Used by paged queries, where an id came from the table, so a missing JSON
                    // copy means the table and object store disagree.
                    throw new Exception("Statement with ID " + statementIds[i] + " was returned in a query, but its associated data was not found");
                }
            }

            Statement[] retStatements = (Statement[])statements.ToArray(typeof(Statement));

            // Activity references are replaced after filtering, so only returned statements drive
            // activity lookups.
            AddActivitiesToStatements(retStatements, sparse);

            return retStatements;
        }

        /// <summary>
        /// Runs one table query per id and returns the statement_id values of the rows found, read
        /// back as UUID strings. There is no context check and no version filter here.
        /// </summary>
        public string[] GetExistingStatementIds(String[] statementIds)
        {
            var columns = new List<String>(new String[] { "statement_id" });

            var stmtIds = new ArrayList();
            foreach (String stmtId in statementIds)
            {
                var queryParams = new List<SPParam>();
                queryParams.Add(new EngineSPParam("statement_id", EncryptUtils.ConvertHexStringToData(stmtId)));

                var rows = TinCanUtils.QueryTable(SimpleDataHelper, TinCanConstants.STATEMENTS_TABLE, columns, queryParams);

                foreach (DbRow row in rows)
                {
                    stmtIds.Add(row.GetUuidString("statement_id"));
                }
            }

            return stmtIds.ToArray(typeof(String)) as String[];
        }

        /// <summary>
        /// Void the statements with the given ids.  If a batcher is supplied, it's assumed that
        /// the appropriate actors and activities already exist, and that the caller will execute
        /// the batcher/transaction when appropriate.  If no batcher is supplied, one will be
        /// created and completed before this function returns.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="statementIds"></param>
        /// <param name="batcher"></param>
        public void VoidStatements(TCAPIContext ctx, string[] statementIds, ISimpleDataBatcher batcher)
        {
            // Find the relevant statements
            var origStmts = GetStatements(ctx, statementIds, true, false);

            // GetStatements can return fewer statements than requested, because unknown or
            // unreadable ids are dropped, so only the statements found are voided. Any voiding
            // statement in the set throws before anything is written.
            for (int i = 0; i < origStmts.Length; i++)
            {
                if (StatementVerb.Voided.Equals(origStmts[i].GetVerbAsEnum()))
                {
                    throw new InvalidArgumentException("Cannot void statement with id " + origStmts[i].Id +
                                                       " because it is a voiding statement itself.");
                }

                // The flag is set on the loaded objects so the rewritten JSON carries voided=true.
                origStmts[i].Voided = new NullableBoolean(true);
            }

            // Update all statements in one call
            // Mark all as voided in the obj store (no need to update our index, they were already indexed and it doesn't change anything)
            ObjectStore.setMulti(GetStatementObjectMap(origStmts));

            // complete stays true when the caller supplied the batcher and owns its completion. It
            // is false only when this method creates its own batcher.
            bool complete = true;
            var helper = SimpleDataHelper;
            if (batcher == null)
            {
                complete = false;
                batcher = helper.GetDataBatcher();
            }

            // Then DB Indices...
            // statement_id is a binary and it won't properly quote it as OperatingParams without update_table reworking
            // to have a specific SQL statement mode
            for (int i = 0; i < origStmts.Length; i++)
            {
                // One update per statement, matching on the binary statement_id.
                var updateParams = new List<SPParam>();
                updateParams.Add(new EngineSPParam("voided", true));

                var whereParams = new List<SPParam>();
                whereParams.Add(new EngineSPParam("statement_id", EncryptUtils.ConvertHexStringToData(origStmts[i].Id)));

                TinCanUtils.UpdateTable(helper, TinCanConstants.STATEMENTS_TABLE, updateParams, whereParams, batcher);
            }

            // If no batcher passed in, complete the one we created
            if (!complete) helper.CompleteBatchTransactions(batcher);

            return;
        }

        /// <summary>
        /// Starts from the first page, with no last statement id.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject)
        {
            return GetStatements(ctx, queryObject, null);
        }

        /// <summary>
        /// Builds table filters from the query object, fetches one page of statement ids ordered by
        /// stored and then statement_id, and loads those statements. An unknown actor, object actor
        /// or instructor, or NONE read permission, returns an empty result instead of throwing.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject, String lastStatementIdReturned)
        {

            ValidateTCAPIContextArgument(ctx);

            var queryParams = new List<SPParam>();

            // Limits every query to rows written for the 0.9 version family.
            queryParams.Add(new EngineSPParam("version_family", TinCanVersionHelper.GetVersionFamilyOrdinal(TinCanVersionFamily.V0_9)));


            // Added AS part of the continue paging support
            if (lastStatementIdReturned != null)
            {
                // Continuing a page needs the stored time of the last statement returned, which
                // this row lookup supplies.
                var columns = new List<String>();
                columns.Add("stored");

                var lastStatementIdParams = new List<SPParam>();
                lastStatementIdParams.Add(new EngineSPParam("version_family", TinCanVersionHelper.GetVersionFamilyOrdinal(TinCanVersionFamily.V0_9)));
                lastStatementIdParams.Add(new EngineSPParam("statement_id", EncryptUtils.ConvertHexStringToData(lastStatementIdReturned)));

                var row = TinCanUtils.GetRow(SimpleDataHelper, TinCanConstants.STATEMENTS_TABLE, columns, lastStatementIdParams);

                // Should not happen via normal code paths as continues are hashed and should be valid, but may happen
                // if the hmac_secret is replaced
                if (row == null)
                {
                    // There is no row for the last statement id, so the page cannot be resumed.
                    throw new InvalidArgumentException("Continue token for this request is not valid.");
                }

                var lastStoredDateTime = row.GetDateTime("stored");

                // set up comparators depending on the ascending/descending and return the current page and not the last page
                OperatingParamType inclusiveComparator =
                    queryObject.Ascending
                        ? OperatingParamType.GREATER_THAN_OR_EQUAL
                        : OperatingParamType.LESS_THAN_OR_EQUAL;
                // Example ascending with last stored T and id X: the filters give stored >= T AND
                // (stored > T OR statement_id > X). Rows at T with ids after X are kept and X
                // itself is skipped. Descending flips every comparison.
                OperatingParamType exclusiveComparator =
                    queryObject.Ascending
                        ? OperatingParamType.GREATER_THAN
                        : OperatingParamType.LESS_THAN;

                // The inclusive bound keeps rows that share the last stored time in play; the OR
                // below then excludes those already returned.
                queryParams.Add(new OperatingSPParam("stored", lastStoredDateTime, SPParamType.BIGINT, inclusiveComparator));

                IList<OperatingSPParam> orParams = new List<OperatingSPParam>();
                orParams.Add(new OperatingSPParam("stored", lastStoredDateTime, SPParamType.BIGINT, exclusiveComparator));
                orParams.Add(new OperatingSPParam("statement_id", EncryptUtils.ConvertHexStringToData(lastStatementIdReturned), SPParamType.BINARY, exclusiveComparator));

                queryParams.Add(new OrOperatingSPParam(orParams));
            }

            // Statements are stored under an actor's internal id, so the filter matches against
            // every alias of the canonical id.
            if (queryObject.Actor != null)
            {
                // Filter needs to find canonical data

                string actorId = this.ActorStorage.GetActorId(queryObject.Actor);
                if (actorId == null)
                { // Actor doesn't exist.
                    return new StatementsResult();
                }

                var conProvConsumerKeys = ActorStorage.GetInternalIdAliases(actorId);
                // Aliases are turned into 20-byte values to match how actor_id was written.
                queryParams.Add(new OperatingSPParam("actor_id", CommonFunctions.StringArrayToBytes(conProvConsumerKeys, 20), OperatingParamType.IN));
            }

            if (!String.IsNullOrEmpty(queryObject.Verb))
            {
                // Hashes the verb with the same URI prefix used when rows were written, so the
                // values match.
                queryParams.Add(new EngineSPParam("verb", EncryptUtils.GetSha1Hash(ADLVerbs.VERB_URI_PREFIX + queryObject.Verb)));
            }

            // Object Section - could be Actor for Agent or Group, or Activity
            if (queryObject.Object != null)
            {
                // Any object that is not an Actor is cast to TinCanActivity; another type throws
                // InvalidCastException.
                var queryObjType = queryObject.Object.GetType();
                if (typeof(Actor).IsAssignableFrom(queryObjType))
                {
                    // Statements of the type StatementRef can't be queried for by an object

                    // Filter needs to find canonical actor id
                    string actorId = this.ActorStorage.GetActorId((Actor)queryObject.Object);
                    if (actorId == null)
                    { // Actor doesn't exist.
                        return new StatementsResult();
                    }
                    // Each alias is matched as a SHA-1 hash in the target_id column.
                    List<byte[]> hashes = new List<byte[]>();
                    foreach (string actorIdAlias in this.ActorStorage.GetInternalIdAliases(actorId))
                    {
                        hashes.Add(EncryptUtils.GetSha1Hash(actorIdAlias));
                    }

                    queryParams.Add(new OperatingSPParam("target_id", CollectionUtils.ToArray<byte[]>(hashes, typeof(byte[])), OperatingParamType.IN));
                }
                else
                {
                    byte[] actId = EncryptUtils.GetSha1Hash(((TinCanActivity)queryObject.Object).Id);
                    // The Context flag redirects the match from the statement's target to its
                    // context activities.
                    String paramName = queryObject.Context ? "ctx_activity_id_sha1" : "target_id";

                    queryParams.Add(new SPParam(paramName, actId, SPParamType.BINARY));
                }
            }

            if (!String.IsNullOrEmpty(queryObject.Registration))
            {
                queryParams.Add(new EngineSPParam("ctx_registration", queryObject.Registration));
            }

            // Instructor Section - only a canonical actor is valid, Statements of type StatementRef don't support this field
            if (queryObject.Instructor != null)
            {
                string instructorId = this.ActorStorage.GetActorId(queryObject.Instructor);
                if (instructorId == null)
                { // Actor doesn't exist.
                    return new StatementsResult();
                }

                var conProvConsumerKeys = ActorStorage.GetInternalIdAliases(instructorId);
                // The instructor's aliases are sized to 20 bytes, as in the actor filter.
                queryParams.Add(new OperatingSPParam("ctx_instructor_id", CommonFunctions.StringArrayToBytes(conProvConsumerKeys, 20), OperatingParamType.IN));
            }

            // Since and Until apply only on the first page; a continued query relies on the stored
            // bounds set above. Since is exclusive and Until inclusive, so since=T1 and until=T2
            // select stored in (T1, T2].
            if ((queryObject.Since != null) && (lastStatementIdReturned == null))
            {
                queryParams.Add(new OperatingSPParam("stored", queryObject.Since.Value,
                                                     SPParamType.BIGINT, OperatingParamType.GREATER_THAN));
            }

            if ((queryObject.Until != null) && (lastStatementIdReturned == null))
            {
                queryParams.Add(new OperatingSPParam("stored", queryObject.Until.Value,
                                                     SPParamType.BIGINT, OperatingParamType.LESS_THAN_OR_EQUAL));
            }

            // Only true adds a filter; false returns both authoritative and non-authoritative
            // statements.
            if (queryObject.Authoritative)
            {
                queryParams.Add(new OperatingSPParam("authoritative", queryObject.Authoritative));
            }

            // Add permissions for read of statements
            var permissions = Integration.Implementation
                .TinCanGetStatementReadPermissions(ctx.UpConvert());

            // NONE returns empty, ALL adds no filter, and ASSERTER restricts to statements whose
            // related_agent_id matches. Any other value adds no parameter here.
            if (StatementReadPermissions.NONE.Equals(permissions))
            {
                return new StatementsResult();
            }

            if (!StatementReadPermissions.ALL.Equals(permissions))
            {
                // For a group authority, the match uses member 1's internal id instead of the
                // group's own id.
                String canAgentId = ctx.Asserter.Authority.UpConvert().GetInternalId();
                String idToMatch = canAgentId;

                if (ctx.Asserter.Authority is Group)
                {
                    idToMatch = ((Group)ctx.Asserter.Authority).Member[1].UpConvert().GetInternalId();
                }

                if (canAgentId == null)
                {
                    return new StatementsResult(); // Actor doesn't exist.
                }

                if (StatementReadPermissions.ASSERTER.Equals(permissions))
                {
                    queryParams.Add(new EngineSPParam("related_agent_id", EncryptUtils.ConvertHexStringToData(idToMatch)));
                }
            }

            // support continue paging - sort by stored and then statement_id descending or ascending depending on incoming queryObject
            var orderBys = new SPParam[]
                {
                    new SPParam("stored", queryObject.Ascending, SPParamType.BIT),
                    new SPParam("statement_id", queryObject.Ascending, SPParamType.BIT)           
                };

            // Only statement_id is read from the table; the full statements come from the object
            // store.
            IList<String> queryResults = new List<String>();
            queryResults.Add("statement_id");

            // Ordering by stored and then statement_id gives the fixed order that the continue
            // filters depend on.
            var queryResult = TinCanUtils.QueryStatementsReturnPage(SimpleDataHelper, queryResults, queryParams, orderBys, queryObject.Limit);


            var pagedStatements = new String[queryResult.Length];

            for (int i = 0; i < queryResult.Length; i++)
            {
                // Ids keep the page order, and the GetStatements call below keeps that order.
                pagedStatements[i] = queryResult[i].GetUuidString("statement_id");
            }
            // End support continue paging

            return new StatementsResult
            {
                Statements = GetStatements(ctx, pagedStatements, queryObject.Sparse, true)
            };

        }

        /// <summary>
        /// Builds activities holding only their ids, without reading stored definitions.
        /// </summary>
        private IDictionary<String, TinCanActivity> GetSparseActivityMap(Set<String> activityIds)
        {
            var activities = new Dictionary<String, TinCanActivity>();
            foreach (String id in activityIds)
            {
                activities.Add(id, new TinCanActivity(id));
            }
            return activities;
        }

        /// <summary>
        /// Replaces activity references in statements, in place, with full or id-only activity
        /// objects. Statements that refer to the same id end up sharing one activity instance.
        /// </summary>
        private void AddActivitiesToStatements(Statement[] statements, bool sparse)
        {

            if (statements == null || statements.Length < 1) return;

            // Compile list of needed activities	
            var neededActivities = new Set<String>();
            // Collects ids from every statement first, so activities are fetched in one call
            // rather than once per statement.
            for (int i = 0; i < statements.Length; i++)
            {
                Statement stmt = statements[i];
                foreach (String id in stmt.GetActivities().Keys)
                {
                    neededActivities.Add(id);
                }
            }
            // end compile list of needed activities

            var retrievedActivities = sparse ? GetSparseActivityMap(neededActivities) : ActivityStorage.GetActivities(neededActivities);

            // If this activity doesn't exist, let's add it so that there are values at least in the id field.
            foreach (String id in neededActivities)
            {
                // Activities without a stored definition get an id-only placeholder, so the
                // lookups below always find a key.
                if (!retrievedActivities.ContainsKey(id))
                {
                    Logger.InfoFormat("Warning: Missing expected definition for activity with id {0}", id);
                    retrievedActivities.Add(id, new TinCanActivity(id));
                }
            }


            for (int i = 0; i < statements.Length; i++)
            {
                Statement stmt = statements[i];

                // Only activity objects are replaced; actor and statement objects are left as they
                // are.
                if (stmt.Object is TinCanActivity)
                {
                    String objId = ((TinCanActivity)stmt.Object).Id;
                    stmt.Object = retrievedActivities[objId];
                }

                if (stmt.Context != null)
                {

                    var ctxActs = stmt.Context.ContextActivities;
                    if (ctxActs != null)
                    {

                        // Parent, Grouping and Other each hold a single activity here and are
                        // swapped by id.
                        if (ctxActs.Parent != null)
                        {
                            ctxActs.Parent = retrievedActivities[ctxActs.Parent.Id];
                        }

                        if (ctxActs.Grouping != null)
                        {
                            ctxActs.Grouping = retrievedActivities[ctxActs.Grouping.Id];
                        }

                        if (ctxActs.Other != null)
                        {
                            ctxActs.Other = retrievedActivities[ctxActs.Other.Id];
                        }

                    }

                }
            }


        }

        /// <summary>
        /// Returns null when nothing is stored under the token's key. Otherwise the stored JSON is
        /// turned back into a ContinueInformation.
        /// </summary>
        public ContinueInformation GetContinueInformation(string continueToken)
        {
            // Uses the same choice of store as SaveContinueInformation; if CacheAvailable changes
            // between save and read, the lookup goes to the other store.
            IExpirableObjectStore cacheStore = CacheAvailable ? Cache : ExpirableObjectStore;
            var continueInfo = cacheStore.get(ObjectKeyMapper.ContinueTokenObjectKey(continueToken));
            if (continueInfo == null)
                return null;
            return (ContinueInformation)JsonConverter.DeserializeJSON((string)continueInfo, typeof(ContinueInformation));
        }

        public void SaveContinueInformation(ContinueInformation continueInfo)
        {
            IExpirableObjectStore cacheStore = CacheAvailable ? Cache : ExpirableObjectStore;
            var objKey = ObjectKeyMapper.ContinueTokenObjectKey(continueInfo.ContinueToken);
            // Saved as JSON under the token's key with the three-day lifetime.
            cacheStore.set(objKey, ContinueTokenSecondsTillExpires, JsonConverter.SerializeToJSON(continueInfo));
        }
    }
}
