/*
 * Implements the Tin Can / xAPI controller over a pluggable storage back end, with a factory that
 * picks a version-specific subclass. Statement writes pass through one pipeline: drop in-batch
 * duplicates, fill in server-side fields, compare against stored statements, collect voiding
 * statements, apply cmi5 session rules, ask the integration layer for approval, store, then
 * post-process. Post-processing updates either the cmi5 session and registration or the plain Tin
 * Can registration summary and run-time data, under a database lock per registration. Statement
 * queries clamp page size, resolve and issue continue tokens, and tidy interaction definitions
 * before returning them. Document, activity and agent calls check their arguments and then
 * delegate to storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Metrics;
using log4net;

using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V095.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Implementation;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using LogManager = TorsaNor.ScormContentPlayer.Logic.Logging.LoggingFacade;
using StatementTypes = TorsaNor.ScormContentPlayer.Logic.Cmi5.StatementTypes;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public abstract class ControllerImplementation : ITCAPI
    {
        /// <summary>
        /// Static, so one logger serves every controller instance and the static post-store
        /// helpers.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ControllerImplementation));

        /// <summary>
        /// Page size used when the "TinCanMaxQueryLimit" setting is empty or absent.
        /// </summary>
        private static int DEFAULT_MAX_STATEMENTS_QUERY_LIMIT = 500;

        /// <summary>
        /// Cached query limit shared by all instances; -1 means the setting has not been read yet,
        /// and GetMaxQueryLimit replaces it on first use.
        /// </summary>
        private static int maxQueryLimit = -1;

        /// <summary>
        /// Set once in the constructor; every read, write and lookup in this class goes through it.
        /// </summary>
        private readonly ITCAPIStorage storage;

        /// <summary>
        /// Called by StoreStatements only when the batch holds at least one voiding statement. It
        /// receives those statements plus the full list of new statements, which already contains
        /// them, so a subclass can check targets against both stored data and the same batch.
        /// </summary>
        protected abstract void ValidateVoidingStatements(TCAPIContext ctx, ArrayList voidingStatements, ArrayList statementsToStore)
            ;

        /// <summary>
        /// Version 0.95 maps to the V095 controller, and every version in the 1.0.x family maps to
        /// the V10 controller. Any other version raises InvalidArgumentException instead of
        /// returning null.
        /// </summary>
        public static ControllerImplementation Create(TinCanVersion version, ITCAPIStorage storage)
        {
            if (TinCanVersion.V0_95 == version)
            {
                return new V095_ControllerImplementation(storage);
            }

            if (TinCanVersionFamily.V1_0_x == TinCanVersionHelper.GetVersionFamily(version))
            {
                return new V10_ControllerImplementation(storage);
            }

            throw new InvalidArgumentException("No controller implementation available for version " +
                                               TinCanVersionHelper.StringValue(version));
        }

        public ITCAPIStorage Storage
        {
            get { return storage; }
        }

        /// <summary>
        /// Protected so that instances come only from Create or from the version subclasses.
        /// </summary>
        protected ControllerImplementation(ITCAPIStorage storage)
        {
            this.storage = storage;
        }

        public ITCAPIStorage GetStorageFacilities()
        {
            return storage;
        }

        public AboutDocument About(TCAPIContext ctx)
        {
            return storage.About(ctx);
        }

        /// <summary>
        /// The setting is read only on the first call; later calls return the cached value. An
        /// empty or missing setting yields 500, and a non-numeric value makes Int32.Parse throw, so
        /// the cache stays at -1 and the next call tries again.
        /// </summary>
        protected int GetMaxQueryLimit()
        {
            if (maxQueryLimit == -1)
            {
                string setting = Integration.Implementation.GetConfigurationSetting("TinCanMaxQueryLimit", "");
                maxQueryLimit = (String.IsNullOrEmpty(setting)) ? DEFAULT_MAX_STATEMENTS_QUERY_LIMIT : Int32.Parse(setting);
            }
            return maxQueryLimit;
        }

        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements)
        {
            return StoreStatements(ctx, statements, null);
        }

        /// <summary>
        /// Passes a fresh, empty set so duplicate attachment hashes collected during this call stay
        /// local to it.
        /// </summary>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements,
                                        MultipartInputStream attachments)
        {
            return StoreStatements(ctx, statements, attachments, new HashSet<string>());
        }

        /// <summary>
        /// The steps run in a fixed order: ids must be assigned before the existing-statement
        /// lookup, and cmi5 and integration checks must finish before anything reaches storage, so
        /// a rejected batch leaves nothing stored. The returned array has one id per input
        /// statement, in input order, including in-batch duplicates that were dropped.
        /// </summary>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements,
                                        MultipartInputStream attachments, HashSet<string> duplicateAttachmentSha2s)
        {
            // Statements repeated within the batch are collapsed here; a repeated id with
            // different content throws before any other work is done.
            Statement[] statementsToStore = RemoveDuplicates(ctx, statements);

            ArrayList newStatements = new ArrayList();
            ArrayList voidingStatements = new ArrayList();

            // Each statement is prepared in place, which gives id-less statements a new GUID. The
            // same objects are later read back to build the result ids.
            for (int i = 0; i < statementsToStore.Length; i++)
            {
                PrepareStatement(statementsToStore[i], ctx);
            }

            // A launch statement is new by definition, so the storage lookup is skipped and an
            // empty map means every statement counts as new.
            IDictionary<string, Statement>
                existingStatementsById = ctx.__CreatingLaunchStatement
                                             ? new Dictionary<string, Statement>()
                                             : GetExistingStatementsById(ctx, statementsToStore);

            for (int i = 0; i < statementsToStore.Length; i++)
            {
                Statement newStatement = statementsToStore[i];

                // A statement whose id is already stored is never re-added. If it matches the
                // stored copy it is skipped silently; if it differs, the whole batch is rejected.
                if (existingStatementsById.ContainsKey(newStatement.Id))
                {
                    Statement existingStatement = existingStatementsById[newStatement.Id];
                    if (existingStatement == null || newStatement.Equals(existingStatement))
                    {
                        // Tin Can does not consider attachment fileUrl in duplicate check.
                        // This logic "harvests" attachment sha2s from duplicate statements and makes sure we didn't already store them.
                        V10_Statement savedStatement = existingStatement as V10_Statement;
                        if (savedStatement != null && savedStatement.Attachments != null)
                        {
                            foreach (Attachment attachment in savedStatement.Attachments)
                            {
                                duplicateAttachmentSha2s.Add(attachment.Sha2);
                            }
                        }
                    }
                    else
                    {
                        throw new ConflictException(
                            string.Format("Statement submitted with Id '{0}' but different contents than the stored statement.",
                                          newStatement.Id));
                    }
                }
                else
                {
                    // A voiding statement is one whose object is a StatementRef and whose verb is
                    // the ADL "voided" verb. It is still added to newStatements, so it gets stored
                    // like any other statement once validation passes.
                    if ((newStatement.Object is StatementRef) && ADLVerbs.Voided.Equals(newStatement.Verb))
                    {
                        voidingStatements.Add(newStatement);
                    }
                    newStatements.Add(newStatement);
                }
            }

            if (voidingStatements.Count > 0)
            {
                ValidateVoidingStatements(ctx, voidingStatements, newStatements);
                // ValidateVoidingStatements runs first, so its own errors take precedence.
                // Credentials launched under cmi5 are refused outright whenever the batch contains
                // any voiding statement.
                if (ctx.Asserter.Authority.__AuthorizationContext.LaunchLearningStandard.IsCmi5())
                {
                    throw new ForbiddenException("cmi5 AU credentials may not store voiding statements");
                }
            }

            //
            // For Cmi5 session requests we must apply the statements that effect the 
            // session: abandoned, terminate, etc.  In addition, certain statements like 'satisfied' 
            // may generate additional statements that must themselves be validated and processed.
            //
            // In addition, certain statements can only come from the context of a learning session, this
            // means the AU or AUAssesable credentials.  This means that the 'StatementWritePermissions'
            // need to match.
            //
            if (ctx.Cmi5Session != null)
            {
                // True only when the asserter's permissions equal exactly the launch permissions,
                // that is, the request comes from an AU rather than the LMS.
                bool auContext = false;
                if (ctx.Asserter.Permissions.Equals(TinCanPermissions.GetLaunchPermissions()))
                {
                    auContext = true;

                }
                // The foreach casts every new statement to V10_Statement, so this branch assumes
                // cmi5 batches hold only 1.0.x statements. A cmi5-defined statement is allowed
                // only when its type's AU flag matches the request origin: for example, an AU-type
                // statement sent with LMS credentials gives true != false and is forbidden.
                foreach (V10_Statement newStatement in newStatements)
                {
                    try
                    {
                        IStatementType sType = StatementType.GetByStatement(newStatement);

                        if (newStatement.IsCmi5Defined() && auContext != (sType is IStatementTypeAu))
                        {
                            throw new ForbiddenException("Forbidden cmi5 defined statement: origin of statement does not match request context: '" + typeof(IStatementTypeAu).IsAssignableFrom(sType.GetType()) + "', '" + auContext + "'");
                        }

                        sType.ValidateStatement(newStatement);
                        // Session state is changed before storage; a later statement in the loop
                        // that fails validation still aborts the whole request.
                        sType.ApplyStatementToSessionPreStore(newStatement, ctx.Cmi5Session, ctx);
                    }
                    catch (ValidationException ve){
                        // Validation failures are reported as 403 Forbidden, not as a bad-request
                        // error, and the original exception is kept as the inner exception.
                        throw new ForbiddenException("Forbidden cmi5 statement: statement invalid (" + ve.Message + ")", ve);   
                    }
                }
            }

            Statement[] finalStatements = (Statement[])newStatements.ToArray(typeof(Statement));

            // Gives the integration layer a veto over the whole batch; the reason it returns
            // becomes the message of the Forbidden response.
            AllowStatementResult allowedResult = Integration.Implementation.TinCanAllowStatements(ctx, finalStatements);
            if (!allowedResult.Value)
            {
                throw new ForbiddenException(allowedResult.Reason);
            }
            // A batch made up entirely of already-stored duplicates skips storage and
            // post-processing, but it still returns all ids.
            if (finalStatements.Length > 0)
            {
                if (ctx.Cmi5Session != null)
                {
                    //
                    // Certain statements in cmi5 must generate new statements that will be used to represent some
                    // of the semantics associated with cmi5 move on states, this is where such statements are detected
                    // and handled.
                    //
                    finalStatements = AddCmi5SatisfiedIfMoveOn(finalStatements, ctx);
                }

                ((ITCAPI)Storage).StoreStatements(ctx, finalStatements, attachments, duplicateAttachmentSha2s);
                // Runs only after a successful store. It catches and logs its own failures, so the
                // caller still gets the ids.
                PostStoreStatements(ctx, finalStatements);
            }
            // Reads from the original input array, not the de-duplicated one, so a batch of [A, A,
            // B] returns three ids: A, A, B.
            var resultIds = new string[statements.Length];
            for (int i = 0; i < statements.Length; i++)
            {
                resultIds[i] = statements[i].Id;
            }
            return resultIds;
        }

        /// <summary>
        /// Mutates the statement in place and ends with Validate, so a statement that fails
        /// validation throws only after its id, authority and stored time have been set.
        /// </summary>
        private static void PrepareStatement(Statement statement, TCAPIContext ctx)
        {
            if (string.IsNullOrEmpty(statement.Id))
            {
                statement.Id = Guid.NewGuid().ToString();
            }
            else
            {
                // Records that the client chose the id, as opposed to the GUID assigned above.
                statement.__IdProvidedByClient = true;
            }

            // A client-supplied authority is kept only when the asserter holds ALL statement-write
            // permission; in every other case the asserter's own authority replaces it.
            if ((statement.Authority == null) ||
                (ctx.Asserter.Permissions.StatementWrite != StatementWritePermissions.ALL))
            {
                statement.Authority = ctx.Asserter.Authority;
            }
            // Stored is always the server's UTC time. Timestamp defaults to the same instant, so a
            // statement sent without a timestamp ends up with Timestamp equal to Stored.
            statement.Stored = new NullableDateTime(DateTime.UtcNow);
            if (statement.Timestamp == null)
            {
                statement.Timestamp = new NullableDateTime(statement.Stored.Value);
            }

            statement.Validate();
        }

        /// <summary>
        /// Provides an opportunity to add statements in whatever way is required in response to certain
        /// Statements being added.
        /// 
        /// Catches and logs exceptions but does not alter the proceeding of the client request.
        /// </summary>
        /// <param name="ctx">Context for the call, allows implementations access to authority and configuration values</param>
        /// <param name="statements">The statments processed in a given call to #storeStatements</param>
        public static void PostStoreStatements(TCAPIContext ctx, Statement[] statements)
        {
            // Any exception from registration persistence, user-count reporting or the integration
            // callback is logged and swallowed here.
            try
            {
                // cmi5 session requests and ordinary registration requests are handled by separate
                // paths, never both.
                if (statements.Length > 0)
                {
                    if (ctx.Cmi5Session != null)
                    {
                        PersistCmi5Results(ctx, statements);
                    }
                    else
                    {
                        PersistRegistrationResults(ctx, new ArrayList(statements));
                    }
                    // Reporting runs only when the tenant enables it, and ReportUserCountIfDue
                    // decides whether a report is due now.
                    if (ctx.ExternalConfiguration.Settings.UserCountReportEnabled)
                    {
                        UserCountReporter.Instance.ReportUserCountIfDue(ctx.ExternalConfiguration);
                    }
                    Integration.Implementation.TinCanStatementsStored(ctx, statements);
                }
            }
            catch (Exception e)
            {
                Logger.Error("General Tin Can statement post-processing failure.", e);
            }
        }


        /// <summary>
        /// Returns the input array itself when the session produces no extra satisfied statements.
        /// Otherwise it returns a larger copy with the generated statements appended after the
        /// originals: for example, 3 submitted plus 1 generated gives a 4-element array with the
        /// new one at index 3.
        /// </summary>
        private static Statement[] AddCmi5SatisfiedIfMoveOn(Statement[] srcStatements, TCAPIContext ctx)
        {
            Statement[] returnArr = srcStatements;
            IList<V10_Statement> extraSatisifed = ctx.Cmi5Session.CheckMoveOnCreateSatisfied(ctx);

            if (extraSatisifed.Count > 0)
            {
                returnArr = new Statement[srcStatements.Length + extraSatisifed.Count];

                Array.Copy(srcStatements, returnArr, srcStatements.Length);

                int progress = srcStatements.Length;

                foreach (Statement toAdd in extraSatisifed)
                {
                    //
                    // This is a bit of a hack, but because cmi5 favors extra statements for 
                    // processing pathways in Scorm Cloud this is likely the easiest way to
                    // artifically generate satisifed statments as part of the batch that
                    // triggered them.  Otherwise, we would require wiring all of the upstream
                    // plugins that things like score calls go through and this seems much
                    // less error prone right now.
                    //
                    TCAPIContext innerCtx = Integration.Implementation.TinCanBuildContext(ctx.ExternalConfiguration, true);
                    // Each generated statement is prepared with a context built separately from
                    // the request's configuration, so it gets an authority from that context
                    // rather than from the AU credentials. It is validated like client statements
                    // but is not checked against existing stored ids.
                    PrepareStatement(toAdd, innerCtx);

                    returnArr[progress++] = toAdd;
                }
            }

            return returnArr;
        }

        /// <summary>
        /// Keeps the first occurrence of each id and preserves order. Statements without an id are
        /// always kept, since they cannot be duplicates yet. For example, ids [A, B, A'] where A'
        /// equals A give [A, B]; if A' differs, an InvalidArgumentException is thrown.
        /// </summary>
        private Statement[] RemoveDuplicates(TCAPIContext ctx, Statement[] statements)
        {
            Dictionary<string, Statement> idToStatement = new Dictionary<string, Statement>();
            ArrayList newStatements = new ArrayList();

            for (int i = 0; i < statements.Length; i++)
            {
                Statement newStatement = statements[i];

                if (string.IsNullOrEmpty(newStatement.Id))
                {
                    newStatements.Add(newStatement);
                }
                else if (idToStatement.ContainsKey(newStatement.Id))
                {
                    // just skip if they are equal, business as usual
                    if (!(idToStatement[newStatement.Id]).Equals(newStatement))
                    {
                        throw new InvalidArgumentException(
                            string.Format("Multiple statements submitted with Id '{0}' but different contents.",
                                          newStatement.Id));
                    }
                }
                else
                {
                    idToStatement[newStatement.Id] = newStatement;
                    newStatements.Add(newStatement);
                }
            }
            return (Statement[])newStatements.ToArray(typeof(Statement));
        }

        /// <summary>
        /// Makes two storage calls: one to learn which incoming ids already exist, and one to load
        /// those statements for content comparison.
        /// </summary>
        private IDictionary<string, Statement> GetExistingStatementsById(TCAPIContext ctx, Statement[] incomingStatements)
        {
            ArrayList incomingIdsWithData = new ArrayList();

            for (int i = 0; i < incomingStatements.Length; i++)
            {
                Statement incomingStatement = incomingStatements[i];

                // If we don't have the client statement data, this is the easiest
                // we can duplicate detection check
                if (!string.IsNullOrEmpty(incomingStatement.Id))
                {
                    incomingIdsWithData.Add(incomingStatement.Id);
                }
            }

            string[] incomingCheckIDs = (string[])
                incomingIdsWithData.ToArray(typeof(string));
            string[] existingIds = Storage.GetExistingStatementIds(ctx, incomingCheckIDs);
            Statement[] existingStatements = Storage.GetStatements(ctx, existingIds);
            IDictionary<string, Statement> existingStatementsById = new Dictionary<string, Statement>();

            foreach (Statement existingStatement in existingStatements)
            {
                // Dictionary.Add throws if storage returns the same statement id twice.
                existingStatementsById.Add(existingStatement.Id, existingStatement);
            }

            return existingStatementsById;
        }

        /// <summary>
        /// The filter groups statements by the registration they belong to. An empty result means
        /// no statement targets a known registration, so no lock is taken and nothing is loaded.
        /// </summary>
        private static void PersistRegistrationResults(TCAPIContext ctx, ArrayList statements)
        {
            TCAPIContext innerCtx = Integration.Implementation.TinCanBuildContextForRegistrationStatementStorage(ctx, false);
            StatementBatchDisposition dispositions = XapiPluginHelper.FilterAndSortStatements(innerCtx, statements);
            if (dispositions.Count == 0)
            {
                return;
            }

            PersistRegistrationResults(ctx, dispositions);
        }

        // Determine whether there are interactions OR summary updates (including registration creation)
        // to which the statement may apply; used to decide whether persistence is necessary
        private static StatementImpact DetermineStatementImpact(Statement statement, string pkgActivityId, Actor regActor,
            bool interactionsEnabled)
        {
            // Both flags start false, so an early return means the statement touches neither
            // interactions nor the summary.
            StatementImpact impact = new StatementImpact(false, false);

            // If the client provided an actor validation override that is not a complete
            // actor match we bind the result an empty statement impact.
            if (!statement.__OverrideActorMatchCheck && !statement.Actor.Equals(regActor))
            {
                return impact;
            }

            // Interactions count only when the registration setting enables them; the candidate
            // check receives null when the object is not a TinCanActivity.
            if (interactionsEnabled &&
                ActivityRunTimeInteraction.IsRunTimeInteractionCandidate(statement.Object as TinCanActivity))
            {
                impact.Interaction = true;
            }

            // This cast assumes the statement's object is an activity; a non-activity object
            // throws InvalidCastException here.
            string tinCanActivityId = ((TinCanActivity)statement.Object).Id;

            // The root activity matches either its plain id or the same id with the up-convert
            // prefix that 0.9 data carries. For example, with package activity id X, both X and
            // the prefix followed by X count as root.
            bool targetsRootActivity = tinCanActivityId.Equals(pkgActivityId) ||
                                       tinCanActivityId.Equals(V09.TinCanActivity.UPCONVERT_URI_PREFIX + pkgActivityId);

            // Only root-activity statements that carry a result change the summary.
            if (targetsRootActivity && statement.Result != null)
            {
                impact.SummaryUpdate = true;
            }
            return impact;
        }

        // Determine whether any statements will impact the registration; this is less granular than per statement,
        // because it's relevant for the registration record's last modified time and therefore cache entires for
        // manifests and policies.
        private static RegistrationImpact DetermineImpactOnRegistration(StatementDispositionsForReg regDispositions,
            string pkgActivityId, Actor regActor, bool interactionsEnabled)
        {
            // Starts with both flags false, which tells the caller to skip locking and loading
            // entirely.
            RegistrationImpact regUpdated = new RegistrationImpact();

            // based in logic in TinCanRegistration.CalculateRegistrationSummary
            // as of 2016-3-4, CalculateRegistrationSummary only looks at root activity state
            // specifically: Result, Completion and Success while also considering
            // interactionsEnabled setting and run-time interactions
            if (regDispositions.RegistrationToBeCreated)
            {
                regUpdated.HasSummaryUpdate = true;
                regUpdated.HasImpact = true;
                return regUpdated;
            }

            foreach (StatementDisposition disposition in regDispositions.Dispositions)
            {
                StatementImpact statementImpact = DetermineStatementImpact(disposition.Statement, pkgActivityId,
                    regActor, interactionsEnabled);
                
                if (statementImpact.Interaction)
                {
                    regUpdated.HasImpact = true;
                }
                // Summary update implies impact, so once one root statement is found, the
                // remaining statements cannot change the result and the loop stops.
                if (statementImpact.SummaryUpdate)
                {
                    regUpdated.HasImpact = true;
                    regUpdated.HasSummaryUpdate = true;
                    // check all statements first to determine if interactons are enabled
                    // we break when we find the first 'root' statement to cease processing
                    break;
                }
            }
            return regUpdated;
        }

        /// <summary>
        /// Args mirror respective dictionary on these objects
        /// 
        /// Designed to be relatively bullet-proof when being passed off to an implementation specific
        /// plugin so as not to cause the original submission of statements to fail.
        /// </summary>
        /// <param name="ctx"> TCAPIContext which is a abstraction away the http request </param>
        /// <param name="filteredSortedStatements">Statements sorted by the registrations they belong to</param>
        private static void PersistRegistrationResults(TCAPIContext ctx,
            StatementBatchDisposition filteredSortedStatements)
        {
            DefaultIntegration baseImplementation = Integration.Implementation;

            ITenantSettings settings = ctx.ExternalConfiguration.Settings;

            foreach (string externalRegistrationId in filteredSortedStatements.Keys)
            {
                StatementDispositionsForReg regDispositions = filteredSortedStatements[externalRegistrationId];
                ExternalRegistrationId externalRegId = regDispositions.Registration;

                string internalRegId =
                    Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalRegId,
                        ctx.ExternalConfiguration);
                ExternalPackageId externalPkgId = baseImplementation.GetExternalPackageIdFromExternalRegId(externalRegId,
                    ctx.ExternalConfiguration, true);
                string internalPkgId = baseImplementation.GetScormPackageIdFromExternalPackageId(externalPkgId,
                    ctx.ExternalConfiguration);
                string pkgActivityId = Retrieve.Implementation.GetTinCanActivityId(internalPkgId,
                    ctx.ExternalConfiguration);

                Actor regActor = baseImplementation.TinCanGetActor(externalRegId, ctx.ExternalConfiguration);
                bool interactionsEnabled = externalRegId.GetSettings(ctx.ExternalConfiguration).TinCanInteractionsEnabled;

                RegistrationImpact regUpdated = DetermineImpactOnRegistration(regDispositions, pkgActivityId, regActor,
                    interactionsEnabled);

                // The lock wait comes from the tenant's setting, but a summary update forces a
                // 60-second wait.
                if (regUpdated.HasImpact)
                {
                    int lockWait = settings.UpdateRunTimeDataLockWaitSeconds;

                    if (regUpdated.HasSummaryUpdate)
                    {
                        // this was previously '0', which changes lock semantics to wait indefinitely
                        // as a consequence there won't be any event to decide that the lock has failed
                        // meaning we won't log failures to obtain the lock, as such we pick 60 for consistency
                        lockWait = 60;
                    }

                    // The lock key is built from the internal registration id, so concurrent
                    // requests for the same registration are serialized. The using block releases
                    // the lock on exit, including through the continue below.
                    using (
                        var lck =
                        new DbLock(SqlPersistImplementation.RUNTIME_DATA_LOCK_PREFIX + internalRegId,
                            settings.UpdateRunTimeDataLockExpireSeconds, lockWait, ctx.ExternalConfiguration))
                    {
                        Registration registration = Retrieve.Implementation.GetRegistrationInfo(internalRegId,
                            ctx.ExternalConfiguration);

                        TinCanRegistration tcReg = registration as TinCanRegistration;
                        // A registration of another kind is logged and skipped, and the loop moves
                        // on to the next registration.
                        if (tcReg == null)
                        {
                            Logger.InfoFormat(
                                "Registration for PersistRegistrationResults was not a TinCanRegistration. ExternalRegID: '{0}', ScormRegID: '{1}'",
                                externalRegistrationId, internalRegId);
                            continue;
                        }

                        tcReg.EnsureRegistrationHasRunTime(ctx.ExternalConfiguration, externalRegId);

                        String sourceid = "TinCan.ControllerImplementation.PersistRegResults";

                        foreach (StatementDisposition disposition in regDispositions.Dispositions)
                        {
                            // Statements the filter marked as unable to update the registration
                            // are passed over, even if they would otherwise have impact.
                            if (disposition.MayUpdateRegistration)
                            {
                                Statement statement = disposition.Statement;
                                StatementImpact statementImpact = DetermineStatementImpact(statement, pkgActivityId,
                                    regActor, interactionsEnabled);

                                if (statementImpact.Interaction)
                                {
                                    ActivityRunTimeInteraction interaction =
                                        ActivityRunTimeInteraction.FromStatement(statement as V10_Statement);
                                    // Interactions always go onto the root activity's run-time
                                    // data, whichever activity the statement targeted.
                                    tcReg.GetRootActivity().RunTime.AddInteraction(interaction);
                                }

                                if (statementImpact.SummaryUpdate)
                                {
                                    if (Logger.IsDebugEnabled)
                                    {
                                        Logger.DebugFormat(
                                            "Found statement with results for \"scorm\" registration with id '{0}' matching Tin Can registration '{1}', persisting registration summary",
                                            internalRegId,
                                            (tcReg.TinCanRegistrationId +
                                             TinCanJsonConverter.Instance.SerializeToJSON(statement) + " : "
                                             + regDispositions.RegistrationToBeCreated));
                                    }
                                    // Each summary-changing statement applies its result to the
                                    // root run time and saves a freshly calculated summary. With
                                    // several such statements, the last one in disposition order
                                    // wins.
                                    tcReg.GetRootActivity().RunTime.ApplyTinCanResult(statement.Result);
                                    RegistrationSummary regSummary = tcReg.CalculateRegistrationSummary();

                                    NullableDateTime timestamp = null;
                                    // The statement's own timestamp is used only when the tenant
                                    // enables it; otherwise null is passed, leaving the time
                                    // choice to the persistence call.
                                    if (settings.UseStatementTimestampInRegistrationUpdates)
                                    {
                                        timestamp = statement.Timestamp;
                                    }
                                    Persist.Implementation.SaveTinCanRegistrationSummary(internalRegId, regSummary, ctx.ExternalConfiguration, "TinCanBaseImplementation", timestamp);
                                }
                            }
                        }
                        // Runs after all statements are applied, so the rollup and the update
                        // document reflect the whole batch.
                        tcReg.GetRootActivity().TransferRteDataToActivity(tcReg.Package.Properties);

                        ArrayList changedActivities = tcReg.RollupActivityState(tcReg.GetRootActivity(), true);
                        XmlDocument updateDoc = tcReg.GenerateUpdateData(changedActivities);

                        // Pass in the lock that we have already obtained at the start of reg reporting
                        // to sharepoint updates runtime data, this is required due to the interactions
                        // starting to occur consistently on updating the registration.
                        Delivery.Implementation.PersistRuntimeData(
                            updateDoc,
                            false,
                            externalRegId,
                            ctx.ExternalConfiguration,
                            sourceid, true, lck);

                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes over the batch. The first pass, taken without a lock, decides
        /// whether the registration is affected and how long to wait for the lock. The second pass,
        /// under the lock, applies each statement to the session and the reporting activity, then
        /// saves the session, the rollup and, when needed, a satisfied course summary.
        /// </summary>
        private static void PersistCmi5Results(TCAPIContext ctx, Statement[] statements)
        {
            Session session = ctx.Cmi5Session;
            ExternalConfiguration configuration = ctx.ExternalConfiguration;
            IRegistrationSettings settings = session.RegistrationId.GetSettings(configuration);
            Package package = session.RegistrationId.GetPackage(configuration, false);
            String sourceId = "TinCan.ControllerImplementation.PersistCmi5Results";

            // Starts from the registration's configured wait; a cmi5-defined statement later
            // raises it to at least 60 seconds and never lowers it.
            int lockWait = settings.UpdateRunTimeDataLockWaitSeconds;

            bool hasSatisfied = false;
            bool hasImpactOnRegistration = false;

            foreach (Statement s in statements)
            {
                V10_Statement tcs = s as V10_Statement;

                if (tcs != null)
                {
                    //
                    // In some cases we update state that requires a special lock wait (total time logged)
                    //
                    if (tcs.IsCmi5Defined())
                    {
                        if (lockWait < 60)
                        {
                            lockWait = 60;
                        }
                        hasImpactOnRegistration = true;
                    }

                    //
                    // Satisfied that impacts the Course object requires updating
                    // the registration
                    //
                    hasSatisfied = hasSatisfied || StatementTypes.Satisfied.IsSatisfiedStatementForLearningObject(tcs, package.LearningObjects[0]);

                    //
                    // Cmi5 uses the standard Tin Can interactions mechanic, we must determine
                    // if this is something that requires an activity update or not
                    //
                    bool interactionStatement = ActivityRunTimeInteraction.IsInteractionStatment(tcs);

                    // Keeps an earlier true result; otherwise the registration is affected only
                    // when this statement is an interaction statement.
                    hasImpactOnRegistration = hasImpactOnRegistration ? true : interactionStatement;


                    //
                    // Debug Log
                    //
                    DebugLogCmi5Statement(tcs);
                }
            }

            //
            // Only statements of type 'defined' have any impact on the registration,
            // log it so we can tell the difference between this situation and
            // the situation where there is no impact do to an error.
            //
            if (!hasImpactOnRegistration)
            {
                Logger.DebugFormat("Received a cmi5 batch with {0} statements none of which impact the registration.", statements.Length);
                Persist.Implementation.StoreCmi5Session(session, sourceId, ctx.ExternalConfiguration);
                return;
            }

            // The lock key uses the session's internal registration id, the same prefix as the Tin
            // Can path, so both paths serialize on one registration.
            using (var lck = new DbLock(SqlPersistImplementation.RUNTIME_DATA_LOCK_PREFIX + session.ScormRegistrationId, settings.UpdateRunTimeDataLockExpireSeconds, lockWait, ctx.ExternalConfiguration))
            {
                Cmi5Registration regObj = Cmi5Registration.Load(session.ScormRegistrationId, configuration);
                Activity reportingActivity = regObj.GetActivityFromLearningObject(session.LearningObject);

                // The session's learning object must map to an activity in the loaded
                // registration; otherwise the whole post-store step fails, and PostStoreStatements
                // logs and swallows the error.
                if (reportingActivity == null)
                {
                    throw new InvalidOperationException("Registration does not have an activity with id: " + session.LearningObject.ItemIdentifier);
                }

                foreach (Statement s in statements)
                {
                    V10_Statement tcs = s as V10_Statement;

                    if (tcs != null)
                    {
                        IStatementType stmtType = StatementType.GetByStatement(tcs);
                        stmtType.ApplyStatementToSessionAndActivityPostStore(tcs, session, ctx, reportingActivity);
                    }
                }

                // A session that became terminated during this batch is deleted; one that was
                // already terminated, or is still open, is saved.
                if (session.Terminated && !session.WasTerminated)
                {
                    Session.Logger.Debug("Deleting cmi5 session: " + session.Id);
                    Persist.Implementation.DeleteCmi5Session(session, ctx.ExternalConfiguration);
                } else
                {
                    Persist.Implementation.StoreCmi5Session(session, sourceId, ctx.ExternalConfiguration);
                }

                reportingActivity.TransferRteDataToActivity(package.Properties);

                ArrayList changedActivities = regObj.RollupActivityState(reportingActivity, true);

                // Completion is not triggered only for a session that was launched but neither
                // initialized nor abandoned. For example, launched=true, initialized=false,
                // abandoned=false gives false; any other combination gives true.
                bool triggersCompletion = !(session.Launched && !session.Initialized && !session.Abandoned);

                XmlDocument updateDoc = regObj.GenerateUpdateData(changedActivities, ctx);

                // Satisfied sets the course-level flag on the registration summary directly,
                // separately from the rollup above.
                if (hasSatisfied)
                {
                    Cmi5RegistrationSummary registrationSummary = (Cmi5RegistrationSummary) regObj.GetRegistrationSummary();
                    registrationSummary.CourseSatisfied = new NullableBoolean(true);
                    Persist.Implementation.SaveTinCanRegistrationSummary(regObj.Id, registrationSummary, ctx.ExternalConfiguration, sourceId);
                }

                //
                // Pass in the lock that we have already obtained at the start of reg reporting
                // to sharepoint updates runtime data, this is required due to the interactions
                // starting to occur consistently on updating the registration.
                //
                Delivery.Implementation.PersistRuntimeData(updateDoc, session.Terminated, ctx.ExternalRegistrationId, ctx.ExternalConfiguration, sourceId, triggersCompletion, lck);
            }
        }

        /// <summary>
        /// Classifies the statement for the debug log only, in priority order LMS, then defined,
        /// then interaction, otherwise "allowed". It does nothing when debug logging is off.
        /// </summary>
        private static void DebugLogCmi5Statement(V10_Statement statement)
        {
            if (Logger.IsDebugEnabled)
            {
                String targetActivityId = "";
                String statementType = "allowed";
                TinCanActivity a = statement.Object as TinCanActivity;

                if (a != null)
                {
                    targetActivityId = a.Id;
                }

                IStatementType sType = StatementType.GetByStatement(statement);

                if (sType is StatementTypes.LMS)
                {
                    statementType = "LMS";
                }
                else if (statement.IsCmi5Defined())
                {
                    statementType = "defined";
                }
                else if (ActivityRunTimeInteraction.IsInteractionStatment(statement))
                {
                    statementType = "interaction";
                }
                Logger.DebugFormat("Saving cmi5 '{0}' statement with verb: '{1}' targeting: '{2}'", statementType, statement.Verb.Id, targetActivityId);
            }
        }

        /// <summary>
        /// A continue token replaces the caller's query with the saved one, so the remaining
        /// parameters of a continued request are ignored. An unknown token is rejected.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject)
        {
            string moreToken = queryObject.ContinueToken;
            ContinueInformation continueInfo = null;
            string lastIdReturned = null;
            if (moreToken != null)
            {
                continueInfo = Storage.GetContinueInformation(moreToken);
                if (continueInfo == null)
                {
                    throw new InvalidArgumentException("Unable to parse more token");
                }
                queryObject = continueInfo.StatementQueryObject;
                lastIdReturned = continueInfo.LastStatementIdReturned;
            }

            // Single-statement lookups keep their limit. Other queries get a limit of 0 or below
            // raised to the maximum and anything larger cut down to it: with the default maximum
            // of 500, a limit of 0 becomes 500 and a limit of 1000 becomes 500.
            if (!queryObject.IsSingleStatementQuery())
            {
                if (queryObject.Limit <= 0)
                {
                    queryObject.Limit = GetMaxQueryLimit();
                }
                queryObject.Limit = Math.Min(queryObject.Limit, GetMaxQueryLimit());
            }
            StatementsResult statementsResult = Storage.GetStatements(ctx, queryObject, lastIdReturned);

            // Cleans up interaction definitions before any more token is built or any rewriting is
            // done.
            ApplyScormToTinCanInteractionFilter(statementsResult);

            // The continue token records the id of the last statement on this page and the
            // effective query, so the next request resumes after that statement with the same
            // limit. This assumes the page is not empty whenever storage asks for a more link.
            if (statementsResult.__IncludeMoreLink)
            {
                continueInfo = new ContinueInformation();
                continueInfo.ContinueToken = Guid.NewGuid().ToString();
                continueInfo.LastStatementIdReturned = statementsResult.Statements[statementsResult.Statements.Length - 1].Id;
                continueInfo.StatementQueryObject = queryObject;
                Storage.SaveContinueInformation(continueInfo);
                Logger.InfoFormat("Adding continue token = {0} to result", continueInfo.ContinueToken);
                statementsResult.__ContinueToken = continueInfo.ContinueToken;
            }


            // Note for now, we are going to assume most of the data looks more like 1.0.x then 0.95
            // However we still need to make sure our rewriter is robust enough to handle
            // data from 0.95 since we don't ever actually adapt it to V10_Statement.
            V10_StatementQueryObject typedQueryObject = queryObject as V10_StatementQueryObject;
            // Rewriting applies only to 1.0.x query objects that request it and to non-empty
            // pages. Each statement is cast to V10_Statement and replaced in the result array.
            if (typedQueryObject != null && V10_StatementQueryObject.ShouldRewrite(typedQueryObject.Rewrite) && statementsResult.Statements.Length > 0)
            {
                StatementRewriter rewriter = new StatementRewriter();

                for (int i = 0; i < statementsResult.Statements.Length; i++)
                {
                    statementsResult.Statements[i] = rewriter.ReWriteStatement((V10_Statement)statementsResult.Statements[i], ctx.ExternalConfiguration, typedQueryObject.Rewrite);
                }
            }

            return statementsResult;
        }

        /// <summary>
        /// Mutates the returned statements in place. Only activities whose definition is a CMI
        /// interaction are touched.
        /// </summary>
        private static void ApplyScormToTinCanInteractionFilter(StatementsResult result)
        {
            foreach (Statement stmt in result.Statements)
            {
                TinCanActivity activity = stmt.Object as TinCanActivity;
                if (activity != null)
                {
                    InteractionDefinition definition = activity.Definition as InteractionDefinition;

                    if (definition != null && ADLActivityTypes.CMI_Interaction == definition.Type)
                    {
                        if (definition.Description != null)
                        {
                            // Null-valued keys are collected first and removed afterwards, because
                            // removing from a dictionary while enumerating its keys would throw.
                            List<string> toRemove = new List<string>();
                            foreach (String propertyKey in definition.Description.Keys)
                            {
                                if (definition.Description[propertyKey] == null)
                                {
                                    toRemove.Add(propertyKey);
                                }
                            }

                            foreach (String propertyKey in toRemove)
                            {
                                definition.Description.Remove(propertyKey);
                            }

                            // A description left with no entries is set to null instead of
                            // remaining an empty map.
                            if (definition.Description.Keys.Count == 0)
                            {
                                definition.Description = null;
                            }
                        }

                        // An empty correct-responses list is set to null in the same way; a
                        // non-empty list is left unchanged.
                        if (definition.CorrectResponsesPattern != null && definition.CorrectResponsesPattern.Count == 0)
                        {
                            definition.CorrectResponsesPattern = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a null or empty document id and an incomplete context before querying storage,
        /// and turns a missing document into NotFoundException instead of returning null.
        /// </summary>
        public Documents.Document GetDocument(TCAPIContext ctx, Documents.DocumentContext documentContext, string documentId)
        {
            CheckMissingArgument(documentId, "state or profile ID");
            ValidateDocumentContext(documentContext);

            Documents.Document document = Storage.GetDocument(ctx, documentContext, documentId);

            if (document == null)
            {
                throw new NotFoundException(documentContext + ": " + documentId);
            }
            return document;
        }

        public string[] GetDocumentIds(TCAPIContext ctx, Documents.DocumentContext documentContext, NullableDateTime since)
        {
            ValidateDocumentContext(documentContext);
            return Storage.GetDocumentIds(ctx, documentContext, since);
        }

        /// <summary>
        /// The stored-document event is raised only after storage succeeds; if SaveDocument throws,
        /// no event is sent.
        /// </summary>
        public void SaveDocument(TCAPIContext ctx, Documents.Document document, String updateTag, bool mustNotExist)
        {
            ValidateDocumentContext(document.Context);
            Logger.DebugFormat("Saving document {0} : {1}", document.Id, document);
            Storage.SaveDocument(ctx, document, updateTag, mustNotExist);
            Integration.Implementation.TinCanDocumentStored(new Documents.DocumentStoredEvent(ctx, document));
        }

        public void DeleteDocument(TCAPIContext ctx, Documents.DocumentContext documentContext, string documentId)
        {
            ValidateDocumentContext(documentContext);

            Storage.DeleteDocument(ctx, documentContext, documentId);
        }

        public void DeleteDocuments(TCAPIContext ctx, Documents.DocumentContext documentContext)
        {
            ValidateDocumentContext(documentContext);

            Storage.DeleteDocuments(ctx, documentContext);
        }

        /// <summary>
        /// Unlike SaveDocument, no stored-document event is raised here.
        /// </summary>
        public void MergeDocument(TCAPIContext ctx, Documents.Document document, string updateTag, bool mustNotExist)
        {
            ValidateDocumentContext(document.Context);

            Storage.MergeDocument(ctx, document, updateTag, mustNotExist);
        }

        /// <summary>
        /// An unknown activity id yields a new activity carrying just that id, never null; only a
        /// null or empty id throws.
        /// </summary>
        public TinCanActivity GetActivity(string activityId)
        {
            if (string.IsNullOrEmpty(activityId))
            {
                throw new MissingArgumentException("activityId");
            }
            TinCanActivity activity = Storage.GetActivity(activityId);
            return activity ?? new TinCanActivity(activityId);
        }

        public IDictionary<string, TinCanActivity> GetActivities(ICollection<String> activityIds)
        {
            // An empty request returns an empty map without calling storage.
            if (activityIds.Count == 0)
            {
                return new Dictionary<string, TinCanActivity>();
            }
            return Storage.GetActivities(activityIds);
        }

        /// <summary>
        /// Every activity is validated before any is stored, so one invalid activity rejects the
        /// whole batch without partial storage.
        /// </summary>
        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities, bool isCanonical)
        {
            for (int i = 0; i < activities.Length; i++)
            {
                activities[i].Validate();
            }
            Storage.StoreActivities(ctx, activities, isCanonical);
        }

        /// <summary>
        /// Both a null agent and an agent unknown to storage throw instead of returning null.
        /// </summary>
        public Person GetActor(TCAPIContext ctx, Actor agent)
        {
            if (agent == null)
            {
                throw new MissingArgumentException("agent");
            }
            Person person = Storage.GetActor(ctx, agent);
            if (person == null)
            {
                throw new NotFoundException("Agent not found");
            }
            return person;
        }

        public object PerformExtendedAction(TCAPIContext ctx, IDictionary paramMap)
        {
            return Storage.PerformExtendedAction(ctx, paramMap);
        }

        /// <summary>
        /// Treats null, and for strings also the empty string, as missing; any other value passes,
        /// including empty collections.
        /// </summary>
        private void CheckMissingArgument(object obj, string argName)
        {
            if (obj == null)
            {
                throw new MissingArgumentException(argName);
            }
            if (obj.GetType().Equals(typeof(string)) &&
                string.IsNullOrEmpty((string)obj))
            {
                throw new MissingArgumentException(argName);
            }
        }

        /// <summary>
        /// Matches exact runtime types only, so a subclass of these contexts, or any other context
        /// type, passes without checks. A state context needs both an activity id and an actor, and
        /// its actor must also pass its own validation.
        /// </summary>
        private void ValidateDocumentContext(Documents.DocumentContext documentContext)
        {
            Type type = documentContext.GetType();

            if (type.Equals(typeof(Documents.StateContext)))
            {
                Documents.StateContext sDocContext = (Documents.StateContext)documentContext;
                CheckMissingArgument(sDocContext.ActivityId, "activityId");
                CheckMissingArgument(sDocContext.Actor, "actor");
                sDocContext.Actor.Validate();
            }
            else if (type.Equals(typeof(Documents.ActivityProfileContext)))
            {
                CheckMissingArgument(((Documents.ActivityProfileContext)documentContext).ActivityId, "activityId");
            }
            else if (type.Equals(typeof(Documents.ActorProfileContext)))
            {
                CheckMissingArgument(((Documents.ActorProfileContext)documentContext).Actor, "actor");
            }
        }
    }
}
