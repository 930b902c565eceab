/*
 * Runs one background thread that copies xAPI statements from a source to one or more
 * destinations, one checked-out pipe at a time. Each pass reads up to a batch of statements,
 * through an in-process query when the engine is the source or an HTTP GET returning multipart
 * data otherwise. The configured destination filter splits them into per-destination multipart
 * bodies (statements part, then matching attachments), and each body is POSTed. The pipe is then
 * released with its next run time, resume link and counters, or on any exception released as
 * failed with backoff. Start launches the thread and Cleanup stops the loop.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using Metrics;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    public class StatementForwardAsyncProcessor : AbstractRunnable, IBackgroundProcessor
    {
        private const string continueTokenParameter = "continueToken";
        private const string sinceParameter = "since";

        /// <summary>
        /// Constant used to calculate the minimum exponential growth rate for backofflog values
        /// </summary>
        private const int BaseBackoffMS = 1 * 1000;

        /// <summary>
        /// Single shared instance created by the static constructor, so settings are read once per
        /// process.
        /// </summary>
        public static StatementForwardAsyncProcessor Instance { get; private set; }

        private static readonly ILogger Logger =
            LoggingFacade.GetLogger(typeof(StatementForwardAsyncProcessor));

        private static readonly JsonConverter JsonConverter =
            TinCanJsonConverter.GetInstanceForVersion(TinCanVersionHelper.GetLatestVersion(), true);

        public bool ThrowErrors { get; set; }

        public SqlXApiPipeRepository Pairs { get; private set; }
        /// <summary>
        /// Volatile so a stop request set by Cleanup on another thread is seen by the loop. The
        /// loop checks it only between passes, so a pass in progress finishes first.
        /// </summary>
        public volatile bool ShouldStop = false;
        private readonly Thread procThread;

        private readonly int threadSleepTimeMs;
        private readonly int maxBackoffMs;
        private readonly int maxInactiveSourceBackoffMs;
        private readonly int timeoutMs;
        private readonly int statementsPerBatch;
        private readonly IStatementPipeDestinationFilter pipeFilter;
        private readonly int maxAttempts;

        static StatementForwardAsyncProcessor()
        {
            ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();
            Instance = new StatementForwardAsyncProcessor(SystemDataAccess.XApiPipeRepository,
                systemSettings);
        }

        private StatementForwardAsyncProcessor(SqlXApiPipeRepository repository,
                                               ISystemSettings settings)
        {
            ThrowErrors = false;

            Pairs = repository;

            // The thread runs this object's DoRun once Start is called; it is created here but not
            // started.
            procThread = ThreadUtil.Create(this, 1);

            threadSleepTimeMs = settings.XapiStatementPipeSleepTimeMilliseconds;
            // Hours converted to milliseconds: 2 hours gives 2 × 60 × 60 × 1000 = 7,200,000 ms,
            // the cap used for failure backoff.
            maxBackoffMs = settings.XapiStatementPipeMaxBackoffHours * 60 * 60 * BaseBackoffMS;
            maxInactiveSourceBackoffMs = settings.XapiStatementPipeInactiveSourceMaxBackoffMilliseconds;
            statementsPerBatch = settings.XapiStatementPipeBatchSize;
            timeoutMs = settings.XapiStatementPipeWebTimeoutMilliseconds;
            maxAttempts = settings.XapiStatementPipeMaxAttempts;
            // The filter implementation is chosen by a configuration setting and decides which
            // statements go to which endpoint.
            pipeFilter = ConfigurableImplementations.CreateInstanceForConfigSetting<
                         IStatementPipeDestinationFilter>(
                         settings.StatementPipeDestinationFilter,
                         "StatementPipeDestinationFilter");
        }

        /// <summary>
        /// Loops until ShouldStop is set. After a pass that checked out a pipe it moves straight to
        /// the next pass, so a backlog drains without pauses; it sleeps only when no pipe was
        /// found.
        /// </summary>
        public override void DoRun()
        {
            while (!ShouldStop)
            {
                bool successfulDbCheck = false;

                StatementPipe nextPipe = null;
                try
                {
                    if (SystemDataAccess.Enabled)
                    {
                        // Not tenant limited
                        nextPipe = Pairs.CheckoutNext(null);

                        if (nextPipe != null)
                        {
                            successfulDbCheck = true;
                            using (Metrics.TimerContext context = MetricsHelper.StartTimer("xapi_statement_pipe_processing", "pipe_id", nextPipe.PipeId))
                            {
                                ForwardStatementsAndRelease(nextPipe);
                            }
                            MetricsHelper.MarkMeter("xapi_statement_pipe_processing_successful_count", "pipe_id", nextPipe.PipeId);
                        }
                    }
                    else
                    {
                        // Without system-wide data access, each tenant's configuration is polled
                        // in turn, processing at most one pipe per tenant per pass.
                        IList<ExternalConfiguration> configs = ExternalConfiguration.CreateAll();

                        foreach (ExternalConfiguration config in configs)
                        {
                            // Tenant Limited
                            nextPipe = Pairs.CheckoutNext(config);

                            if (nextPipe != null)
                            {
                                successfulDbCheck = true;
                                using (Metrics.TimerContext context = MetricsHelper.StartTimer("xapi_statement_pipe_processing", "pipe_id", nextPipe.PipeId))
                                {
                                    ForwardStatementsAndRelease(nextPipe);
                                }
                                MetricsHelper.MarkMeter("xapi_statement_pipe_processing_successful_count", "pipe_id", nextPipe.PipeId);
                            }
                        }
                    }
                }
                catch (Exception t)
                {    
                    try
                    {
                        // nextPipe is the last pipe checked out in this pass. When nothing was
                        // checked out there is nothing to release or log.
                        if (nextPipe != null)
                        {
                            Logger.Warning("Exception while processing statement pipe: " + nextPipe, t);

                            int cooldown;
                            DateTime sleepTime;
                            // Backoff grows with the pipe's previous failures. With a 500 ms
                            // cooldown, 0 failures gives 1000 + 500 = 1,500 ms and 3 failures
                            // gives 8000 + 500 = 8,500 ms, capped at maxBackoffMs when that is
                            // positive.
                            if (SystemDataAccess.Tenants.UnconditionalGet(nextPipe.EngineTenantId) != null)
                            {
                                cooldown = ExternalConfiguration.Create(nextPipe.EngineTenantId).Settings.XapiStatementPipeCooldownMilliseconds;
                                sleepTime = ComputeBackoffUntil(nextPipe.PreviousAttempts, cooldown, maxBackoffMs);
                            }
                            else
                            {                                
                                Logger.Warning("The tenant " + nextPipe.EngineTenantId + " is invalid or missing. Can not create tenant object. Pipe will sleep indefinitely.");
                                // With no tenant record there is no cooldown setting, so the next
                                // run is pushed 32767 years ahead.
                                sleepTime = DateUtil.AddYears(DateTime.Now, 32767);
                            }
                            
                            // Release comes first; the lines after it only log and count, and the
                            // attempt total they report is PreviousAttempts + 1 as read at
                            // checkout.
                            Pairs.ReleaseAndFail(nextPipe.EngineTenantId, nextPipe.PipeId, sleepTime, nextPipe.LockExpireTime);

                            int numAttempts = nextPipe.PreviousAttempts + 1;
                            
                            // Reaching maxAttempts here only logs a warning; this method does not
                            // itself disable the pipe.
                            if (numAttempts >= maxAttempts)
                            {
                                Logger.WarningFormat("Max Attempts {0} exhausted for statement pipe {1}, the pipe will be disabled until XapiStatementPipeMaxAttempts setting is increased or either of the pipe endpoints are set again.", maxAttempts, nextPipe.PipeId);
                            }
                            else
                            {
                                Logger.DebugFormat("Statement pipe {0}, failed attempt {1}.", nextPipe.PipeId, numAttempts);
                            }
                            
                            MetricsHelper.MarkMeter("xapi_statement_pipe_processing_failed_count", "pipe_id", nextPipe.PipeId);
                        }
                    }
                    catch (Exception t1) { 
                        // Errors raised while recording the failure are logged and swallowed so
                        // the thread keeps running.
                        Logger.Warning("Unknown exception encountered while handling an xAPI statement pipe error: ", t1);
                    }

                    // Rethrows the original exception, not one from the handling block, which ends
                    // the loop.
                    if (ThrowErrors) throw;
                }

                if (!successfulDbCheck)
                {
                    Logger.Debug("Statement piping thread sleeping for " + threadSleepTimeMs + " ms");
                    Thread.Sleep(threadSleepTimeMs);
                }
            }
        }

        /// <summary>
        /// Starts the thread only if it is not already running. A thread that has finished cannot
        /// be started again, so calling this after the loop has ended throws.
        /// </summary>
        public void Start()
        {
            if (!procThread.IsAlive)
            {
                Logger.Debug("Starting Statement Piping Thread");
                procThread.Start();
            }
        }

        /// <summary>
        /// Only requests a stop; it neither waits for the thread nor interrupts a sleep in
        /// progress.
        /// </summary>
        public void Cleanup()
        {
            ShouldStop = true;
        }

        /// <summary>
        /// Expects a pipe already checked out by the caller. On success the pipe is released
        /// through ReleaseAndSucceed; any exception escaping here leaves the release to DoRun's
        /// failure path.
        /// </summary>
        private void ForwardStatementsAndRelease(StatementPipe stmtPipe)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("Processing statement pipe " +
                             JsonConverter.SerializeToJSON(stmtPipe));
            }
            StatementsResult statementsResult;
            IList<DestinationBatchHelper> batchHelpers;
            // The tenant configuration supplies the in-process query context and the cooldown used
            // when scheduling the next run.
            ExternalConfiguration config = ExternalConfiguration.Create(stmtPipe.EngineTenantId);
            if (stmtPipe.SourceIsEngine)
            {
                statementsResult = GetStatementsForEngineSourcePipe(stmtPipe, config);
                batchHelpers = BuildHelpersForEngineSourcePipe(stmtPipe, statementsResult, config);
            }
            else
            {
                // The response stream is read strictly in order. The first part is the statement
                // JSON, and the attachment parts after it are copied only once the statements part
                // of every outgoing body has been written. The using block disposes the stream
                // after the attachments are copied.
                using (MultipartInputStream allData = GetStatements(stmtPipe))
                {
                    string firstPartStatementText = TCAPIProcessor.GetFirstPartStatementText(allData);

                    statementsResult = (StatementsResult)JsonConverter.DeserializeJSON(
                                                              firstPartStatementText, typeof(StatementsResult));

                    Logger.DebugFormat("Found {0} statements from {1}",
                        statementsResult.Statements.Length, stmtPipe.Source.Url);

                    batchHelpers = BuildHelpers(
                                 pipeFilter.BuildStatementPipeFilterResults(stmtPipe,
                                     CommonFunctions.ToList(statementsResult.Statements)));

                    PopulateStatementAndAttachmentLists(batchHelpers, statementsResult.Statements);
                    WriteStatementsToStream(batchHelpers);

                    FillAttachmentStreams(batchHelpers, allData);
                }
            }

            for (int i = 0; i < batchHelpers.Count; i++)
            {
                // Destinations whose filtered list is empty get no request.
                if (batchHelpers[i].StatementList.Length > 0)
                {
                    try
                    {
                        RemoveAuthority(batchHelpers[i].StatementList);
                        SendStatements(batchHelpers[i].getStreamBytes(), batchHelpers[i].FilterResult.Endpoint,
                            batchHelpers[i].RequestStream.Boundary);
                    }
                    catch (Exception t)
                    {
                        Logger.Info(String.Format("Error occurred when processing statement batch for endpoint '{0}'",
                            batchHelpers[i].FilterResult.Endpoint.Url), t);
                        // A failed batch is logged and skipped unless its filter result says the
                        // whole pipe should fail. Rethrowing sends the pipe to DoRun's failure
                        // path, so no success metadata is saved and the same batch is fetched
                        // again later.
                        if (batchHelpers[i].FilterResult.PipeShouldFailIfBatchFails) throw;
                    }
                }
            }

            StatementPipeSuccess success = GetSuccessMetadata(statementsResult, stmtPipe);
            int cooldown = config.Settings.XapiStatementPipeCooldownMilliseconds;
            DateTime sleepTime;
            // Schedules the next run from this batch's size. For an empty batch with the idle cap
            // enabled, the idle backoff uses the count before it is incremented, so the first
            // empty run waits 2^0 × 1000 + cooldown ms. When the idle cap is negative, an empty
            // batch falls to the next branch instead.
            if ((statementsResult.Statements.Length == 0) && (maxInactiveSourceBackoffMs >= 0))
            {
                sleepTime = ComputeBackoffUntil(stmtPipe.AttemptsThatReturnedZeroStatements, cooldown, maxInactiveSourceBackoffMs);
                stmtPipe.PreviousAttempts = 0;
                // Add 1 to AttemptsThatReturnedZeroStatements, and save 0 as PreviousAttempts
                stmtPipe.AttemptsThatReturnedZeroStatements++;
            }
            else if (statementsResult.Statements.Length < statementsPerBatch)
            {
                // A partial batch suggests the source has no more statements for now, so the pipe
                // waits only the cooldown and both counters reset.
                DateTime now = DateTime.UtcNow;
                sleepTime = now.AddMilliseconds(cooldown);
                // Reset idle attempts counter to 0 and old attempt counter to 0
                stmtPipe.PreviousAttempts = 0;
                stmtPipe.AttemptsThatReturnedZeroStatements = 0;
            }
            else
            {
                // A full batch suggests more statements remain, so the next run time is set a day
                // in the past instead of waiting for the cooldown.
                sleepTime = DateTime.UtcNow.AddDays(-1);
                // Reset idle attempts counter to 0 and old attempt counter to 0
                stmtPipe.PreviousAttempts = 0;
                stmtPipe.AttemptsThatReturnedZeroStatements = 0;
            }

            // Saves the counters just set, together with the new resume link and last forwarded
            // date.
            Pairs.ReleaseAndSucceed(stmtPipe.EngineTenantId, stmtPipe.PipeId, sleepTime, success, stmtPipe.PreviousAttempts, stmtPipe.AttemptsThatReturnedZeroStatements, stmtPipe.LockExpireTime);
        }

        /// <summary>
        /// Builds the same parameters a remote fetch would send (resume link or source URL, plus
        /// ascending, limit and attachments). It then runs them as a read-only query against this
        /// engine for the pipe's tenant.
        /// </summary>
        private StatementsResult GetStatementsForEngineSourcePipe(StatementPipe stmtPipe, ExternalConfiguration config)
        {
            EnginePipeParameters parameters = new EnginePipeParameters(ExtractParametersForForwarding(stmtPipe, statementsPerBatch));

            TCAPIContext context = new TCAPIContext();
            context.ExternalConfiguration = config;
            context.Asserter = new Asserter();
            context.Asserter.Permissions = Permissions.TinCanPermissions.GetReadOnlyPermissions();

            StatementQueryObject query = TCAPIProcessor.BuildStatementQueryObject(parameters, TinCanVersion.V1_0_3,
                JsonConverter);

            // Must follow BuildStatementQueryObject, the only use of the parameters before this
            // check.
            parameters.AssertAllParametersUsed();

            return context.TinCanImplementation.GetStatements(context, query);
        }

        /// <summary>
        /// Unlike the remote path, every attachment in the query result is written to every
        /// destination body, whatever that body's statement list holds. Each attachment is first
        /// buffered fully in memory.
        /// </summary>
        private IList<DestinationBatchHelper> BuildHelpersForEngineSourcePipe(StatementPipe stmtPipe, StatementsResult statements,
                                                                    ExternalConfiguration config)
        {
            Logger.DebugFormat("Found {0} statements from {1}",
                statements.Statements.Length, stmtPipe.Source.Url);

            IList<DestinationBatchHelper> helpers = BuildHelpers(
                pipeFilter.BuildStatementPipeFilterResults(stmtPipe,
                                                           CommonFunctions.ToList(statements.Statements)));

            PopulateStatementAndAttachmentLists(helpers, statements.Statements);

            WriteStatementsToStream(helpers);

            for (int i = 0; i < statements.__Attachments.Count; i++)
            {
                AttachmentData attachment = statements.__Attachments[i];

                IDictionary<string,string> headers = new Dictionary<string, string>();
                headers.Add("Content-Type", attachment.ContentType);
                headers.Add("Content-Transfer-Encoding", "binary");
                headers.Add("X-Experience-API-Hash", attachment.Sha2);

                // The attachment body is copied as bytes, so any content type survives unchanged.
                MemoryOutputStream attachmentContent = new MemoryOutputStream();
                Copier.Copy(attachment.DataInputStream, attachmentContent);
                byte[] data = attachmentContent.GetAsArray();

                for (int j = 0; j < helpers.Count; j++)
                {
                    helpers[j].RequestStream.WriteBoundary();
                    helpers[j].RequestStream.WriteHeaders(headers);
                    helpers[j].RequestStream.Write(data, 0, data.Length);
                }
            }

            //write a closing boundary to the end of each stream
            for (int i = 0; i < helpers.Count; i++)
            {
                helpers[i].RequestStream.WriteTerminator();
            }

            return helpers;
        }

        /// <summary>
        /// Builds one helper per filter result, in the same order, each owning its own outgoing
        /// multipart stream.
        /// </summary>
        private IList<DestinationBatchHelper> BuildHelpers(IList<StatementDestinationFilterResult> filterResults)
        {
            List<DestinationBatchHelper> helpers = new List<DestinationBatchHelper>();

            for (int i = 0; i < filterResults.Count; i++)
            {
                helpers.Add(new DestinationBatchHelper(filterResults[i]));
            }

            return helpers;
        }

        /// <summary>
        /// Keeps statements whose id is in the list, in their original order; ids in the list that
        /// match no statement are ignored.
        /// </summary>
        private Statement[] GetFilteredStatements(Statement[] unfilteredStatements, IList<String> statementIds)
        {
            List<Statement> filteredStatements = new List<Statement>();

            for (int i = 0; i < unfilteredStatements.Length; i++)
            {
                if (statementIds.Contains(unfilteredStatements[i].Id))
                {
                    filteredStatements.Add(unfilteredStatements[i]);
                }
            }

            return (Statement[])CollectionUtils.ToArray(filteredStatements, typeof(Statement));
        }

        /// <summary>
        /// Attachment hashes are taken after the statement list is set, since FillAttachmentStreams
        /// later selects parts by those hashes.
        /// </summary>
        private void PopulateStatementAndAttachmentLists(IList<DestinationBatchHelper> helpers, Statement[] allStatements)
        {
            for (int i = 0; i < helpers.Count; i++)
            {
                helpers[i].StatementList = GetFilteredStatements(allStatements, helpers[i].FilterResult.StatementIds);
                helpers[i].SetAttachmentHashesFromStatements();
            }
        }

        /// <summary>
        /// Writes the first part of each body. Authority is cleared before serializing, so it is
        /// absent from the JSON sent. Content-Length counts UTF-8 bytes, not characters: a
        /// two-character string with one accented letter gives 3.
        /// </summary>
        private void WriteStatementsToStream(IList<DestinationBatchHelper> helpers)
        {
            for (int i = 0; i < helpers.Count; i++)
            {
                RemoveAuthority(helpers[i].StatementList);
                byte[] serializedStatements =
                    Encoding.UTF8.GetBytes(JsonConverter.SerializeToJSON(helpers[i].StatementList));
                IDictionary<string, string> headers = new Dictionary<string, string>();
                headers["Content-Type"] = "application/json";
                headers["Content-Length"] = "" + serializedStatements.Length;

                helpers[i].RequestStream.WriteBoundary();
                helpers[i].RequestStream.WriteHeaders(headers);
                helpers[i].RequestStream.Write(serializedStatements, 0, serializedStatements.Length);
            }
        }

        /// <summary>
        /// Copies every remaining part of the source response to each body whose statements
        /// reference its hash, keeping the part's original headers. A part lacking the hash header,
        /// or matched by no body, is read and dropped, and one part can go to several bodies. Every
        /// body is then closed with a terminator, including bodies that received no attachments.
        /// </summary>
        private void FillAttachmentStreams(IList<DestinationBatchHelper> helpers, MultipartInputStream allAttachments)
        {
            while (allAttachments.ReadBoundary())
            {
                IDictionary<string, string> headers = allAttachments.ReadHeaders();
                MemoryOutputStream attachmentContent = new MemoryOutputStream();
                allAttachments.ReadBodyData(attachmentContent);

                byte[] attachment = attachmentContent.GetAsArray();

                for (int i = 0; i < helpers.Count; i++)
                {
                    if (headers.ContainsKey("X-Experience-API-Hash") &&
                        helpers[i].AttachmentHashes.Contains(headers["X-Experience-API-Hash"]))
                    {
                        helpers[i].RequestStream.WriteBoundary();
                        helpers[i].RequestStream.WriteHeaders(headers);
                        helpers[i].RequestStream.Write(attachment, 0, attachment.Length);
                    }
                }
            }

            for (int i = 0; i < helpers.Count; i++)
            {
                helpers[i].RequestStream.WriteTerminator();
            }
        }

        /// <summary>
        /// Returns now plus 2^numAttempts seconds plus the cooldown. With 40 attempts the shift is
        /// held at 31, giving 2,147,483,648,000 ms plus cooldown, which is clamped to int.MaxValue
        /// (about 24.8 days) and then to maximumBackoffTime when that is positive. A maximum of
        /// zero or less adds no further cap.
        /// </summary>
        private DateTime ComputeBackoffUntil(int numAttempts, int cooldownTimeMs, int maximumBackoffTime)
        {
            DateTime now = DateTime.UtcNow;

            //Shifts beyond 31 already exceed Int32::MaxValue ms and are capped below anyway;
            //larger shifts would overflow the long arithmetic
            int shift = Math.Min(numAttempts, 31);
            long backoff = (1L << shift) * BaseBackoffMS + cooldownTimeMs;
            int backoffMs = (int)Math.Min(backoff, int.MaxValue);

            if (maximumBackoffTime > 0)
            {
                backoffMs = Math.Min(backoffMs, maximumBackoffTime);
            }

            return now.AddMilliseconds(backoffMs);
        }

        /// <summary>
        /// Calls the source's statements endpoint at its URL path with the forwarding parameters
        /// appended; the caller owns the returned stream and must dispose it.
        /// </summary>
        private MultipartInputStream GetStatements(StatementPipe stmtPipe)
        {
            string contentType;
            string absoluteUrl = stmtPipe.Source.Url;
            IDictionary parameters = ExtractParametersForForwarding(stmtPipe, statementsPerBatch);
            string endpoint = EnsureValidStatementEndpoint(HttpUtilities.GetAbsoluteUrlPath(absoluteUrl));
            absoluteUrl = endpoint + ReassembleParameters(parameters);
            Logger.DebugFormat("Making GET request to {0} (timeout: {1})", absoluteUrl, timeoutMs);
            InputStream responseData = HttpUtilities.MakeWebGetRequest(absoluteUrl, timeoutMs, GetHeaders(),
                stmtPipe.Source.Credentials.UserName, stmtPipe.Source.Credentials.Password, out contentType);
            return HttpUtilities.GetMultipartStream(responseData, contentType);
        }

        /// <summary>
        /// Clears authority on each statement object in place, so the caller's array is changed.
        /// </summary>
        private static void RemoveAuthority(Statement[] statements)
        {
            foreach (Statement s in statements)
            {
                s.Authority = null;
            }
        }

        /// <summary>
        /// The content type carries this body's own boundary so the receiver can split the
        /// statements part from the attachment parts.
        /// </summary>
        private void SendStatements(byte[] batchToPost, StatementPipeEndpoint stmtPipeEndpoint, string boundary)
        {
            string endpoint = EnsureValidStatementEndpoint(stmtPipeEndpoint.Url);
            Logger.DebugFormat("Making POST request to {0} (timeout: {1})", endpoint, timeoutMs);
            HttpUtilities.MakeWebPostRequest(endpoint, timeoutMs,
                GetHeaders(), stmtPipeEndpoint.Credentials.UserName,
                stmtPipeEndpoint.Credentials.Password, batchToPost, "multipart/mixed; boundary=" + boundary);
        }

        /// <summary>
        /// Trims trailing slashes and appends /statements when it is absent: base/xapi/ becomes
        /// base/xapi/statements, and base/xapi/statements/ becomes base/xapi/statements.
        /// </summary>
        private string EnsureValidStatementEndpoint(string url)
        {
            string cleanedEndpoint = url.TrimEnd('/');
            if (!cleanedEndpoint.EndsWith("/statements"))
            {
                cleanedEndpoint += "/statements";
            }

            return cleanedEndpoint;
        }

        /// <summary>
        /// Builds where the next fetch resumes and the date of the last forwarded statement. With
        /// an empty batch both are copied from the previous success, so the next fetch repeats the
        /// same request.
        /// </summary>
        private StatementPipeSuccess GetSuccessMetadata(StatementsResult result, StatementPipe pipe)
        {
            StatementPipeSuccess success = new StatementPipeSuccess();

            if (result.Statements.Length > 0)
            {
                string lastStoredDate = result.Statements[result.Statements.Length - 1].Stored.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                IDictionary parameters = new Hashtable();

                //Update the more link
                if (!pipe.SourceIsEngine || string.IsNullOrEmpty(result.__ContinueToken))
                {
                    parameters = ExtractParameters(pipe.Source.Url);
                    parameters[sinceParameter] = lastStoredDate;
                }
                else
                {
                    parameters.Add(continueTokenParameter, result.__ContinueToken);
                }
                success.MoreLink = GetPossiblyEmptyAbsoluteUrlPath(pipe.Source.Url) + ReassembleParameters(parameters);

                //Update the last forwarded statement date
                Statement lastStatement = result.Statements[result.Statements.Length - 1];
                // Falls back from stored time to timestamp, then to the null date constant.
                if (lastStatement.Stored != null)
                {
                    success.LastForwardedStatementDate = (DateTime)lastStatement.Stored;
                }
                else if (lastStatement.Timestamp != null)
                {
                    success.LastForwardedStatementDate = (DateTime)lastStatement.Timestamp;
                }
                else
                {
                    success.LastForwardedStatementDate = Constants.NullDateTime;
                }
            }
            else
            {
                success.LastForwardedStatementDate = pipe.LastSuccess.LastForwardedStatementDate;
                success.MoreLink = pipe.LastSuccess.MoreLink;
            }

            return success;
        }

        /// <summary>
        /// A source URL that is empty or only a query string yields an empty base, so the resume
        /// link becomes just the query string.
        /// </summary>
        private static string GetPossiblyEmptyAbsoluteUrlPath(string srcUrl)
        {
            if (string.IsNullOrEmpty(srcUrl) || srcUrl.StartsWith("?"))
            {
                return "";
            }
            return HttpUtilities.GetAbsoluteUrlPath(srcUrl);
        }

        /// <summary>
        /// Prefers the saved resume link over the configured source URL, then overwrites ascending,
        /// limit and attachments whatever they held; with a batch size of 100 the limit sent is
        /// 100.
        /// </summary>
        private static IDictionary ExtractParametersForForwarding(StatementPipe stmtPipe, int statementsPerBatch)
        {
            string srcUrl = !String.IsNullOrEmpty(stmtPipe.LastSuccess.MoreLink) ? stmtPipe.LastSuccess.MoreLink : stmtPipe.Source.Url;
            IDictionary parameters = ExtractParameters(srcUrl);
            parameters["ascending"] = "true";
            parameters["limit"] = statementsPerBatch.ToString();
            parameters["attachments"] = "true";
            return parameters;
        }

        /// <summary>
        /// Returns the parsed query after the first '?'. A null, empty or '?'-free URL gives an
        /// empty Hashtable, and a URL ending in '?' parses an empty string.
        /// </summary>
        public static IDictionary ExtractParameters(string url)
        {
            string parameters = null;

            int qIndex = -1;
            if (!string.IsNullOrEmpty(url))
            {
                qIndex = url.IndexOf('?');
            }

            // No parameters, so just return an empty hash table
            if (qIndex == -1)
            {
                return new Hashtable();
            }

            if (qIndex >= 0)
            {
                if (qIndex < url.Length - 1)
                {
                    parameters = url.Substring(qIndex + 1);
                }
                else
                {
                    parameters = string.Empty;
                }
            }

            IDictionary parsedParams = HttpUtil.ParseQueryString(parameters);

            return parsedParams;
        }

        /// <summary>
        /// The result always starts with '?' and ends each pair with '&amp;': {since: X} gives
        /// '?since=X&amp;', and an empty dictionary gives '?'. Null keys are skipped, and pair
        /// order follows the dictionary's key order.
        /// </summary>
        public static string ReassembleParameters(IDictionary parameters, bool encode)
        {
            StringBuilder allParams = new StringBuilder("?");
            foreach (string key in parameters.Keys)
            {
                if (key != null)
                {
                    if (encode)
                    {
                        allParams.Append(key + "=" + HttpUtility.UrlEncode(parameters[key].ToString()) + "&");
                    } else
                    {
                        allParams.Append(key + "=" + parameters[key] + "&");
                    }
                }
            }
            return allParams.ToString();
        }

        public static string ReassembleParameters(IDictionary parameters)
        {
            return ReassembleParameters(parameters, false);
        }

        /// <summary>
        /// Creates a new header table per request, announcing the latest supported xAPI version.
        /// </summary>
        private static IDictionary GetHeaders() {
            IDictionary headers = new Hashtable();

            headers.Add("X-Experience-API-Version", TinCanVersionHelper.StringValue(TinCanVersionHelper.GetLatestVersion()));

            return headers;
        }

        /// <summary>
        /// Uses a repository built from the given tenant's configuration and lock time rather than
        /// the shared Pairs instance, deleting by that tenant's id.
        /// </summary>
        public void DeleteStatementPipes(ExternalConfiguration configuration)
        {
            SqlXApiPipeRepository repo = new SqlXApiPipeRepository(configuration, configuration.Settings.XapiStatementPipeLockTimeSeconds);
            repo.Delete(configuration.EngineTenant.Id, null);
        }
    }
}
