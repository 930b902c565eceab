/*
 * Tracks one cmi5 session for a registration and AU: launch mode, launch token, lifecycle flags
 * and reported time. It saves them as stored-procedure parameter lists. Sessions come from static
 * factories (pre-launch, non-launch, alternate target) or are loaded from a database row. Row
 * values are kept in stateInDb, which GetParamsAndUpdateDbStateSnapshot compares against so that
 * updates send only changed columns, then refreshes. Statement lookups by verb and target pass
 * through a per-session cache that AddSingletonStatement also appends to, so a second singleton
 * statement with the same verb and object in one session is refused. CheckMoveOnCreateSatisfied
 * walks the package's learning-object tree and prepares Satisfied statements for non-AU nodes
 * whose children are all satisfied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class Session
    {
        private readonly ExternalConfiguration externalCfg;
        /// <summary>
        /// Set by the factories that receive it, or loaded on first access of RegistrationToAu.
        /// </summary>
        private Cmi5RegistrationToAu regToAu;
        /// <summary>
        /// Filled only by the database-row constructor; when non-empty, ScormRegistrationId returns
        /// it instead of asking the integration layer.
        /// </summary>
        private string loadedScormRegistrationId;
        /// <summary>
        /// Can be null for sessions rebuilt from a row without a registration; the RegistrationId
        /// getter then throws.
        /// </summary>
        private ExternalRegistrationId registrationId;

        /// <summary>
        /// The session starts as NONLAUNCH with a fresh GUID id and no launch token;
        /// SetLaunchDetails later supplies the real mode and token.
        /// </summary>
        public static Session CreatePreLaunchSession(Cmi5RegistrationToAu cmi5RegToAu, ExternalConfiguration extCfg)
        {
            return new Session(cmi5RegToAu, new LaunchMode(LaunchModeValue.NONLAUNCH), extCfg)
            {
                Id = Guid.NewGuid().ToString(),
            };
        }

        public void SetLaunchDetails(string launchTokenId, LaunchModeValue launchMode)
        {
            LaunchMode = new LaunchMode(launchMode);
            LaunchTokenId = launchTokenId;
        }

        /// <summary>
        /// Same as the pre-launch session, but the launch token is known up front.
        /// </summary>
        public static Session CreateNonLaunchSession(Cmi5RegistrationToAu cmi5RegToAu, string launchTokenId, ExternalConfiguration extCfg)
        {
            return new Session(cmi5RegToAu, new LaunchMode(LaunchModeValue.NONLAUNCH), extCfg)
            {
                Id = Guid.NewGuid().ToString(),
                LaunchTokenId = launchTokenId
            };
        }

        /// <summary>
        /// Rebuilds a session around an existing session id without a registration-to-AU record;
        /// RegistrationToAu loads one on first access.
        /// </summary>
        public static Session CreateNonLaunchSession(ExternalRegistrationId reg, string scormObjectId, string sessionId,
            ExternalConfiguration extCfg)
        {
            return new Session(null, reg, scormObjectId,
                new LaunchMode(LaunchModeValue.NONLAUNCH), extCfg)
            {
                Id = sessionId
            };
        }

        /// <summary>
        /// Copies id, registration, launch mode and configuration but targets another scorm object
        /// id. The copy has its own empty statement cache and snapshot, so it is IsNew and its
        /// lookups are not shared with the source session. The satisfaction walk creates one per
        /// child node.
        /// </summary>
        public static Session CreateAlternateTargetSession(Session session, string target)
        {
            var alternateSession = new Session(null, session.RegistrationId, target,
                session.LaunchMode, session.externalCfg)
            {
                Id = session.Id
            };
            return alternateSession;
        }

        public static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Session));
        
        /// <summary>
        /// Case-insensitive snapshot of the last values read from or written to the database, keyed
        /// by column and parameter base names such as is_terminated. It is empty only for sessions
        /// never loaded or saved, which is what IsNew tests.
        /// </summary>
        private IDictionary<string, object> stateInDb = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Keyed by verb id and target id joined with "|", for example "verbId|activityId"; entries
        /// are never removed.
        /// </summary>
        private IDictionary<string, IList<V10_Statement>> statementCache = new Dictionary<string, IList<V10_Statement>>();

        private Session(Cmi5RegistrationToAu cmi5RegToAu, ExternalRegistrationId regId,
            string scormObjectId, LaunchMode launchMode, ExternalConfiguration extCfg)
        {
            regToAu = cmi5RegToAu;
            RegistrationId = regId;
            ScormObjectId = scormObjectId;
            externalCfg = extCfg;
            LaunchMode = launchMode;
            // New sessions take the current UTC time as their creation time.
            CreateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Reads the registration and learning object id from cmi5RegToAu, so a null argument
        /// throws NullReferenceException.
        /// </summary>
        private Session(Cmi5RegistrationToAu cmi5RegToAu, LaunchMode launchMode, ExternalConfiguration extCfg)
            : this(cmi5RegToAu, cmi5RegToAu.RegistrationId, cmi5RegToAu.LearningObjectId, launchMode, extCfg)
        {
        }

        public Session(DbRow row, ExternalRegistrationId regId, ExternalConfiguration extCfg)
        {
            externalCfg = extCfg;

            // Copying every column makes the session non-new, so the next parameter build is an
            // update compared against these stored values.
            IDictionary<string, object> stateAsDict = row.ToIDictionary();
            foreach (string k in stateAsDict.Keys)
            {
                stateInDb.Add(k, stateAsDict[k]);
            }
            

            RegistrationId = regId;
            loadedScormRegistrationId = row.GetString("scorm_registration_id");
            Logger.Debug("Loaded cmi5 session for scormregistrationId: " + loadedScormRegistrationId);
            ScormObjectId = row.GetString("scorm_object_id");
            LaunchMode = new LaunchMode(row.GetString("launch_mode"));
            CreateTime = row.GetDateTime("create_time");

            // Loaded without a registration-to-AU record, which is loaded lazily if needed.
            Id = row.GetString("cmi5_session_id");
            LastRequestTime = row.GetDateTime("last_request_time");
            LaunchTokenId = row.GetUuidString("launch_token_id");
            LaunchTokenFetched = row.GetBoolean("launch_token_fetched");
            Launched = row.GetBoolean("is_launched");
            Initialized = row.GetBoolean("is_initialized");
            Terminated = row.GetBoolean("is_terminated");
            Failed = row.GetBoolean("is_failed");

            TimeReported = row.GetLong("time_reported");
            LaunchHistoryId = row.GetNullableString("launch_history_id");
        }

        // ideally we'd have a variant of this which doesn't update the activity
        // for now, callers manually reset the activity time back
        public void UpdateTimeReported(Iso8601TimeSpan newTime, Activity activity)
        {
            activity.ActivityExperiencedDurationReported.Value -= TimeReported;

            TimeReported = newTime.Value;

            activity.ActivityExperiencedDurationReported.Value += TimeReported;
            
            activity.RunTime.TotalTime = new ScormTimeSpan(newTime.ToIso8601String());
        }

        /// <summary>
        /// For a new session, returns the key parameters plus insert-only columns and every
        /// updatable column. For an existing session, returns only the updatable columns whose
        /// values differ from the snapshot, without key parameters.
        /// </summary>
        public ArrayList GetParamsAndUpdateDbStateSnapshot(string updateBy)
        {
            bool isUpdate = !IsNew;

            // Updates start with an empty list, so callers must add GetKeyParams themselves for
            // the update to find its row.
            var sppParams = isUpdate ? new ArrayList() : GetKeyParams();
            if (!isUpdate)
            {
                sppParams.Add(new EngineSPParam("@create_time", CreateTime));
                sppParams.Add(new EngineSPParam("@scorm_registration_id", ScormRegistrationId));
                sppParams.Add(new EngineSPParam("@scorm_object_id", ScormObjectId));
                sppParams.Add(new EngineSPParam("@launch_mode", LaunchMode.ToString()));
                sppParams.Add(new EngineSPParam("@launch_token_id", LaunchTokenId));
            }

            // Each updatable column goes through the snapshot comparison, so an unchanged flag
            // adds nothing to an update.
            AddUpdatableParam(sppParams, "@last_request_time", LastRequestTime, isUpdate);
            AddUpdatableParam(sppParams, "@launch_token_fetched", LaunchTokenFetched, isUpdate);
            AddUpdatableParam(sppParams, "@is_launched", Launched, isUpdate);
            AddUpdatableParam(sppParams, "@is_initialized", Initialized, isUpdate);
            AddUpdatableParam(sppParams, "@is_terminated", Terminated, isUpdate);
            AddUpdatableParam(sppParams, "@is_failed", Failed, isUpdate);
            AddUpdatableParam(sppParams, "@time_reported", TimeReported, isUpdate);
            AddUpdatableParam(sppParams, "@launch_history_id", LaunchHistoryId, isUpdate);

            // Audit fields are added only when something else is present, so an update with no
            // changes returns an empty list.
            if (sppParams.Count > 0)
            {
                sppParams.Add(new EngineSPParam("@update_by", updateBy));
                sppParams.Add(new EngineSPParam("@update_dt", DateTime.Now));
            }

            if (Logger.IsDebugEnabled) Logger.DebugFormat("GetParams{0}: {1}", isUpdate ? " for update" : "",
                new NoRedactionToStringWrapper(sppParams, 10000));

            // always record what the latest state is we've written to the db
            // (assertion - all fields are stored as rows passed in via DbRow)
            foreach (SPParam p in sppParams)
            {
                // The snapshot is refreshed as soon as the list is built, before any database
                // write. A second call with no further changes therefore returns an empty list.
                stateInDb[p.ParamBaseName] = p.ParamValue;
            }

            return sppParams;
        }

        private void AddUpdatableParam(ArrayList sppParams, string key, object value, bool forUpdate)
        {
            var param = new EngineSPParam(key, value);

            // Inserts take every value. Updates take a value only when Object.Equals says it
            // differs from the snapshot, so null compared with null counts as unchanged. The
            // indexer throws KeyNotFoundException if the snapshot lacks the column.
            if (!forUpdate || !Object.Equals(stateInDb[param.ParamBaseName], param.ParamValue))
            {
                sppParams.Add(param);
            }
        }


        /// <summary>
        /// A session row is identified by the session id together with the tenant id from the
        /// external configuration.
        /// </summary>
        public ArrayList GetKeyParams()
        {
            ArrayList sppParams = new ArrayList();
            sppParams.Add(new EngineSPParam("@cmi5_session_id", Id));

            int tenantId = externalCfg.EngineTenant.Id;
            sppParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            return sppParams;
        }
        
        /// <summary>
        /// Returns the Satisfied statements still to be sent. The list stays empty unless the
        /// registration-to-AU record exists, the mode is NORMAL or NONLAUNCH, and its moveOn
        /// criterion is met. When all hold, the walk starts at the package's first learning object
        /// with a system context that carries this session. Short-circuiting is off so that every
        /// qualifying node is visited.
        /// </summary>
        public IList<V10_Statement> CheckMoveOnCreateSatisfied(TCAPIContext ctx)
        {
            var newSatisfiedStatements = new List<V10_Statement>();

            if (RegistrationToAu != null)
            {
                if (LaunchMode.Value.Equals(LaunchModeValue.NORMAL) || LaunchMode.Value.Equals(LaunchModeValue.NONLAUNCH))
                {
                    if (RegistrationToAu.CheckMoveOnMet(ctx))
                    {
                        TCAPIContext systemCtx = Integration.Implementation.TinCanBuildContext(ctx.ExternalConfiguration, true);
                        systemCtx.ExternalRegistrationId = ctx.ExternalRegistrationId;
                        systemCtx.Cmi5Session = this;

                        CheckIfSatisfiedAndCreateSatisfiedStatements(Package.LearningObjects[0], systemCtx, this,
                            ctx.ExternalRegistrationId, newSatisfiedStatements, false);
                    }
                }
            }
            return newSatisfiedStatements;
        }

        /// <summary>
        /// Recursively reports whether a node is satisfied and appends new Satisfied statements for
        /// non-AU nodes. Objective children are skipped. oneBlockChildNotSatisfied starts true and
        /// turns false as soon as any child is not satisfied, and with shortCircuit the method then
        /// returns false at once. For example, a block holding one satisfied AU and one unsatisfied
        /// AU returns false, gets no statement, and so keeps its parent from being satisfied. A
        /// block with no counted children stays true and receives a statement.
        /// </summary>
        public static bool CheckIfSatisfiedAndCreateSatisfiedStatements(LearningObject node, TCAPIContext systemCtx,
            Session sessionMayBeAlt, ExternalRegistrationId extRegId, IList<V10_Statement> newSatisfiedStatements, bool shortCircuit)
        {
            var oneBlockChildNotSatisfied = true;
            foreach (LearningObject child in node.Children)
            {
                // Ignoring objectives for now for the purposes of completion - objectives 
                // do not affect course completion criteria in cmi5.
                if (child.Type.Value.Equals(ScormTypeValue.OBJECTIVE))
                {
                    continue;
                }
                
                // Each child is checked through an alternate session targeting that child's
                // ItemIdentifier.
                if (!CheckIfSatisfiedAndCreateSatisfiedStatements(child, systemCtx, CreateAlternateTargetSession(sessionMayBeAlt, child.ItemIdentifier), extRegId,
                    newSatisfiedStatements, shortCircuit))
                {
                    oneBlockChildNotSatisfied = false;
                    if (shortCircuit)
                    {
                        return oneBlockChildNotSatisfied;
                    }
                }
            }
            // AU results come from the stored Satisfied flag of their registration-to-AU record,
            // looked up by database identifier.
            if (node.Type.Value.Equals(ScormTypeValue.SCO))
            {
                var cRtA = Cmi5RegistrationToAu.Load(extRegId, node.DatabaseIdentifier, systemCtx.ExternalConfiguration);
                return cRtA.Satisfied;
            }
            else
            {
                // An existing cmi5 Satisfied statement for this node counts as satisfied without
                // adding another, even if some children are not satisfied.
                if (sessionMayBeAlt.GetCmi5Statements(Verbs.Satisfied, node.ItemIdentifier, systemCtx).Count > 0)
                {
                    return true;
                }

                // Newly prepared statements go only into the output list, not into the statement
                // cache.
                if (oneBlockChildNotSatisfied)
                {
                    Actor actor = Integration.Implementation.TinCanGetActor(extRegId, sessionMayBeAlt.ExternalConfig);

                    V10_Statement satisified = StatementType.Satisfied.PrepareStatement(actor,
                        sessionMayBeAlt, node.ItemIdentifier, node.ResourceIdentifier, systemCtx);
                    newSatisfiedStatements.Add(satisified);
                }
                
                return oneBlockChildNotSatisfied;
            }
        }

        /// <summary>
        /// Queries the LRS once per verb and target, then returns the same list instance on later
        /// calls. Additions made by AddSingletonStatement are therefore seen by later lookups
        /// within this session.
        /// </summary>
        public IList<V10_Statement> GetCmi5Statements(Verb verb, string targetId, TCAPIContext systemCtx)
        {
            string cacheKey = GetStatementCacheKey(verb, targetId);

            if (!statementCache.ContainsKey(cacheKey))
            {
                statementCache[cacheKey] = DoGetCmi5Statements(verb, targetId, systemCtx, TinCanRegistrationId);
            }

            return statementCache[cacheKey];
        }

        private string GetStatementCacheKey(Verb verb, string targetId)
        {
            return verb.Id + "|" + targetId;
        }

        private static List<V10_Statement> DoGetCmi5Statements(Verb verb, string targetId, TCAPIContext tcapiCtx,
            string tinCanRegistrationId)
        {
            var cmi5Statements = new List<V10_Statement>();

            // The query filters by verb id, activity id and the TinCan registration, and runs with
            // root permissions.
            var query = (V10_StatementQueryObject)StatementQueryObject.Create(tcapiCtx.RequestVersion);
            query.Verb = verb.Id;
            query.Activity = targetId;
            query.Registration = tinCanRegistrationId;
            
            var statements = tcapiCtx.TinCanImplementation.GetStatements(tcapiCtx.WithRootPermissions(), query).Statements;
            // Root permissions are used for the query, so results are then filtered by the
            // caller's read permission before cmi5-defined statements are kept.
            statements = tcapiCtx.FilterStatementsByReadPermission(statements);
            
            for (int i = 0; i < statements.Length; i++)
            {
                var statement = (V10_Statement)statements[i];
                if (statement.IsCmi5Defined())
                {
                    cmi5Statements.Add(statement);
                }
            }

            return cmi5Statements;
        }

        /// <summary>
        /// Enforces at most one cmi5 statement per verb and object within the session. A match in
        /// the cache or the LRS throws ForbiddenException with the caller's message. Otherwise,
        /// AU-only statement types must target this session's ActivityId or a ValidationException
        /// is thrown. The object must be a TinCanActivity, or the cast throws.
        /// </summary>
        public void AddSingletonStatement(TCAPIContext tcapiCtx, V10_Statement st, string duplicateMessage)
        {
            string objectId = ((TinCanActivity)st.Object).Id;
            IList<V10_Statement> matching = GetCmi5Statements(st.Verb, objectId, tcapiCtx);
            if (matching.Count > 0)
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.Debug("AddSingleton - conflicting statement: " +
                                 TinCanJsonConverter.Instance.SerializeToJSON(new[] { matching[0], st }));
                }
                throw new ForbiddenException(duplicateMessage);
            }
            else
            {
                // Make sure the 'object.id' of a singleton document type which is only valid for an AU actually is an AU
                if (!ActivityId.Equals(objectId) && StatementType.GetByStatement(st) is IStatementTypeAu)
                    throw new ValidationException("Invalid 'object.id' for AU");
                // Recording the statement in the cached list makes a repeat within the same
                // session fail the duplicate check.
                matching.Add(st);
            }
        }

        /// <summary>
        /// Resolved on each access through the package by ScormObjectId.
        /// </summary>
        public LearningObject LearningObject
        {
            get
            {
                return Package.GetLearningObjectByDbId(ScormObjectId);
            }
        }

        /// <summary>
        /// The LMS-side item identifier, which for an Au is its generated id.
        /// </summary>
        public string ActivityId
        {
            get
            {
                LearningObject learningObject = LearningObject;
                return learningObject.ItemIdentifier;
            }
        }

        /// <summary>
        /// The resource identifier, which for an Au is its publisher id.
        /// </summary>
        public string PublisherActivityId
        {
            get
            {
                LearningObject learningObject = LearningObject;
                return learningObject.ResourceIdentifier;
            }
        }

        /**
     * Unique cmi5 session id
     */
        public string Id { get; set; }

        public ExternalConfiguration ExternalConfig
        {
            get
            {
                return externalCfg;
            }
        }

        public string ScormObjectId { get; private set; }

        public LaunchMode LaunchMode { get; private set; }

        public DateTime CreateTime { get; set; }

        public DateTime LastRequestTime { get; set; }

        public string LaunchTokenId { get; private set; }

        public bool LaunchTokenFetched { get; set; }

        public bool Launched { get; set; }

        public bool Initialized { get; set; }

        public bool Abandoned { get; set; }

        public bool Terminated { get; set; }

        public bool Failed { get; set; }

        
        /// <summary>
        /// Reads the persisted value from the snapshot, not the Terminated property, so it reflects
        /// the last load or save. On a new session the key is absent and the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public bool WasTerminated
        {
            get
            { return DbRow.DoConvertToBoolean(stateInDb["is_terminated"]); }
        }

        public long TimeReported { get; set; }

        public string LaunchHistoryId { get; set; }

        /// <summary>
        /// True until the session is loaded from a row or its parameters are built for the first
        /// time.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return stateInDb.Count == 0;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the session was built without a registration, so
        /// any member that depends on it fails the same way.
        /// </summary>
        public ExternalRegistrationId RegistrationId
        {
            get {
                if (registrationId == null)
                {
                    throw new InvalidOperationException(
                        "RegistrationId not available on session objects loaded via GetCmi5Session(sessionId, externalConfig)");
                }
                return registrationId;
            }
            private set { registrationId = value; }
        }

        /// <summary>
        /// Prefers the id loaded from the database row and falls back to resolving it from the
        /// external registration.
        /// </summary>
        public String ScormRegistrationId
        {
            get {
                if (!String.IsNullOrEmpty(loadedScormRegistrationId))
                {
                    return loadedScormRegistrationId;
                }
                return Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(RegistrationId, ExternalConfig);
            }
        }
        
        /// <summary>
        /// Resolved through the engine manager on each access; statement lookups filter by this
        /// value.
        /// </summary>
        public String TinCanRegistrationId
        {
            get { return ScormEngineManager.Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(RegistrationId, ExternalConfig, false); }
        }

        /// <summary>
        /// Resolved from the registration on every access, so it also throws when no registration
        /// is set.
        /// </summary>
        public Package Package
        {
            get { return RegistrationId.GetPackage(ExternalConfig, false); }
        }

        /// <summary>
        /// Loaded once from the registration and object id, then cached in regToAu.
        /// </summary>
        public Cmi5RegistrationToAu RegistrationToAu
        {
            get
            {
                if (regToAu == null)
                {
                    regToAu = Cmi5RegistrationToAu.Load(RegistrationId, ScormObjectId, ExternalConfig);
                }
                return regToAu;
            }
        }
    }
}
