/*
 * Processes PENS collect requests: a request is checked and accepted, then its command moves
 * through the DOWNLOAD, RECEIPT and IMPORT steps until it reaches DONE. The work runs in the
 * request itself, on a thread-pool thread, or in a worker that loads a stored, locked command
 * through ProcessStep. Before each step an integration hook decides whether to go on. The step
 * runs, a receipt or alert may be sent by mailto or URL, the step advances and the command is
 * saved. An import reuses an earlier package found through database associations or, when the
 * system database is disabled, through two linked entries in an expirable object store guarded by
 * a named DbLock. Dispose releases the lock on a stored command.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Inherits AbstractRunnable so AcceptCommand can hand the instance to the thread pool, which
    /// enters through DoRun. It is IDisposable because a worker created by Load holds a lock on its
    /// stored command until Save(true) or Dispose.
    /// </summary>
    public class PensManagerImplementation : AbstractRunnable, IPensManager, IDisposable
    {
        /// <summary>
        /// The declaration order sets the manifest priority in FindManifestPathInZip, because its
        /// SortedDictionary orders entries by enum value: cmi5 (1) beats scorm (2), aicc (3) and
        /// tinCan (4). undefined (0) marks a file that is not a manifest and is never stored.
        /// </summary>
        private enum ManifestType
        {
            undefined = 0,
            cmi5,
            scorm,
            aicc,
            tinCan,
        }
        
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PensManagerImplementation));


        private ExternalConfiguration config;
        private HttpRequest httpRequest;
        /// <summary>
        /// Lock id from Load. A non-empty value means Dispose must release the stored command's
        /// lock. Save(true) clears it, and logPrefix shows it.
        /// </summary>
        private string lockFlag = "";
        /// <summary>
        /// Built once by the LocalPackagePath getter and reused by download, import cleanup and
        /// manifest loading.
        /// </summary>
        private string localPackagePath;
        /// <summary>
        /// Created on first use by the Store property.
        /// </summary>
        private IExpirableObjectStore store;

        /// <summary>
        /// updateBy is required: null or empty throws. The command is linked back to this manager
        /// and its external configuration is loaded for it. req is dereferenced at once, so a null
        /// command throws here.
        /// </summary>
        public PensManagerImplementation(PensCommand req, HttpRequest httpRequest, string updateBy)
        {

            if (string.IsNullOrEmpty(updateBy))
                throw new ArgumentNullException("updateBy");

            UpdateBy = updateBy;

            req.PensManager = this;

            Command = req;

            this.httpRequest = httpRequest;

            config = Integration.Implementation.PensLoadExternalConfiguration(req);
            // A Step that still equals the enum text of InternalStep (for example "DOWNLOAD") has
            // no display name yet, so the integration's step name replaces it.
            if (req.Step == req.InternalStep.ToString())
                req.Step = Integration.Implementation.PensGetStepName(req, config);
        }

        public PensCommand Command { get; private set; }
        public string UpdateBy { get; set; }

        /// <summary>
        /// Only commands built from a live request have one. Commands loaded by Load pass null, so
        /// reading this property from a background step throws.
        /// </summary>
        public HttpRequest HttpRequest
        {
            get
            {
                if (httpRequest == null)
                    throw new Exception(
                        "HttpRequest only available during initial PENS command acceptance (PensShouldAcceptCommand and PensCommandAccepted).");

                return httpRequest;
            }
            set { httpRequest = value; }
        }

        /// <summary>
        /// The path is computed once: the integration's upload folder gets a trailing separator,
        /// then CourseName plus ".zip" is added. For example, folder "/data/pens" and course
        /// "Intro" give "/data/pens/Intro.zip". Because the value is cached, a later change to the
        /// course name does not move the file.
        /// </summary>
        public string LocalPackagePath
        {
            get
            {
                if (localPackagePath == null)
                {
                    var folder = Integration.Implementation.GetFilePathToUploadedZippedPackage(config);
                    if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        folder += Path.DirectorySeparatorChar;
                    localPackagePath = folder + CourseName + ".zip";
                }
                return localPackagePath;
            }
        }

        /// <summary>
        /// Recomputed by the integration on every read, unlike LocalPackagePath.
        /// </summary>
        public string CourseName
        {
            get
            {
                return Integration.Implementation.GetPensCourseName(Command, config);
            }
        }


        /// <summary>
        /// Acquires the next stored command at the given step under lockId. It returns null when
        /// none is waiting. Setting lockFlag makes Dispose release that lock, and the null
        /// HttpRequest marks a background worker.
        /// </summary>
        public static PensManagerImplementation Load(PensInternalStep step, string lockId)
        {
            var cmd = SystemDataAccess.PensCommands.AcquireNext(step, lockId);
            if (cmd != null)
                return new PensManagerImplementation(cmd, null, "PensManager") {lockFlag = lockId};
            return null;
        }

        /// <summary>
        /// Runs one step of one stored command. It returns true only when a command was found and
        /// its step ran without an exception escaping. On an escaped exception the command is
        /// disabled and saved with unlock so no worker picks it up again. The finally block always
        /// disposes the worker.
        /// </summary>
        public static bool ProcessStep(PensInternalStep step, string lockId)
        {
            PensManagerImplementation worker = null;
            try
            {
                worker = Load(step, lockId);
                if (worker == null)
                    return false;
                worker.ProcessCurrentStep();
                return true;
            }
            catch (Exception ex)
            {
                if (worker != null)
                {
                    worker.Command.ShouldProcess = false;
                    worker.Save(true);
                    Logger.Error(worker.logPrefix + "unexpected error, disabling command", ex);
                }

                return false;
            }
            finally
            {
                if (worker != null)
                    worker.Dispose();
            }
        }

        /// <summary>
        /// Validates the request, records it, runs the integration's accepted hook, then starts
        /// processing. In sync mode the whole workflow finishes before the response is built. In
        /// in-memory async mode the workflow is queued on the thread pool. In database async mode
        /// the saved command waits for ProcessStep workers. A PensException becomes a response
        /// carrying its error; any other exception becomes a GENERAL error.
        /// </summary>
        public PensResponse AcceptCommand()
        {
            PensError error;
            try
            {
                Command.RequestTime = DateTime.Now;
                //Validate request
                error = shouldAccept();
                // A non-fatal error falls through: the command is still accepted and the error is
                // carried in the final response.
                if (error.IsFatal)
                    return new PensResponse(Command, error);

                //make record of command

                if (IsProcessingInMemory)
                {
                    //we need this to associate the package with the tenant id while processing in memory
                    if (string.IsNullOrEmpty(Command.Id))
                        Command.Id = Guid.NewGuid().ToString();
                }
                else
                {
                    // Saved without unlocking; a database command is persisted here before any
                    // processing starts.
                    SystemDataAccess.PensCommands.Save(Command, false);
                }

                // Runs before processing starts, while httpRequest is still available to the hook.
                Integration.Implementation.PensCommandAccepted(Command, httpRequest, config);

                //start processing
                if (PensAsyncProcessor.IsProcessingSync())
                {
                    // Sync mode: exceptions rethrown by HandleError surface in the catch blocks
                    // below as the response error.
                    ProcessSync();
                }
                else if (IsProcessingInMemory)
                {
                    // Without database storage no worker would ever find this command, so it is
                    // run here on a pool thread.
                    ThreadUtil.ThreadPoolRun(this);
                }
                return new PensResponse(Command, error);
            }
            catch (PensException e)
            {
                return new PensResponse(Command, e.Error);
            }
            catch (Exception e)
            {
                var pe = new PensError(PensError.Error.GENERAL, e.Message);
                Logger.Error("Error processing PENS command.", e);
                return new PensResponse(Command, pe);
            }
        }

        /// <summary>
        /// Thread-pool entry point used when AcceptCommand queues an in-memory command.
        /// </summary>
        public override void DoRun()
        {
            ProcessSync();
        }

        /// <summary>
        /// Public import that does not throw just because the import result is unsuccessful (it
        /// logs instead). Exceptions from the integration's import still propagate.
        /// </summary>
        public ImportResult ImportPackage()
        {
            return DoImport(false);
        }

        /// <summary>
        /// Saves without releasing the lock, then sends an alert built from the updated command
        /// state.
        /// </summary>
        public void RecordStepAndSendAlert(string step)
        {
            Command.Step = step;
            Save(false);
            SendAlert(new PensStepInfo(Command));
        }

        /// <summary>
        /// Maps the external id to a package id. In memory, the id is added once to the JSON list
        /// stored under the command's PackageId, and the reverse key from package id to PackageId
        /// is always rewritten. With a database, the association is recorded with the tenant id.
        /// </summary>
        public void AssociatePackage(ExternalPackageId externalPackageId)
        {
            var scormPackageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(externalPackageId, config);
            if (IsProcessingInMemory)
            {
                var associatedIds = SystemlessGetAssociationsForCmdPackage(Store, Command.PackageId);

                if (!associatedIds.Contains(scormPackageId))
                {
                    associatedIds.Add(scormPackageId);
                    Store.set(GetCommandPackageIdObjectStoreKey(Command.PackageId),
                              JsonConverterHelper.DefaultInstance.SerializeToJSON(associatedIds));
                }

                Store.set(GetScormPackageIdObjectStoreKey(scormPackageId), Command.PackageId);
            }
            else
            {
                SystemDataAccess.PensCommands.AssociateCommand(Command.Id, config.EngineTenant.Id, scormPackageId);
            }
        }

        /// <summary>
        /// Loops until the command reaches DONE or is disabled. Each pass sleeps until
        /// ProcessAfter, so a step set by HandleError to retry 30 seconds from now waits 30
        /// seconds. In sync mode, fail and retry decisions rethrow from HandleError and leave this
        /// loop instead.
        /// </summary>
        private void ProcessSync()
        {
            while (Command.InternalStep != PensInternalStep.DONE && Command.ShouldProcess)
            {
                // A step set to retry later waits for ProcessAfter, as the stored commands do.
                var wait = Command.ProcessAfter - DateTime.Now;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
                ProcessCurrentStep();
            }
        }

        /// <summary>
        /// Runs the action for the current InternalStep. Each action finishes through StepFinished,
        /// which advances the step. Failures go to HandleError. The command is then saved with
        /// unlock, which also clears lockFlag so Dispose does not release the lock a second time.
        /// </summary>
        private void ProcessCurrentStep()
        {
            try
            {
                // Starts as true, so RECEIPT, which has no integration hook, always proceeds.
                var proceed = new ShouldProceed(true, ""); //Start true, get turned false if a should* comes back false
                if (Command.InternalStep == PensInternalStep.IMPORT)
                {
                    proceed = Integration.Implementation.PensShouldImport(Command, config);
                }
                else if (Command.InternalStep == PensInternalStep.DOWNLOAD)
                {
                    proceed = Integration.Implementation.PensShouldRetreivePackage(Command, config);
                }

                //If user didn't tell us to stop, then do the step specific action
                if (proceed.Value)
                {
                    switch (Command.InternalStep)
                    {
                        case PensInternalStep.DOWNLOAD:
                            RetrievePackage();
                            break;
                        case PensInternalStep.RECEIPT:
                            DoReceipt();
                            break;
                        case PensInternalStep.IMPORT:
                            DoImport(true);
                            break;
                        // Reached for DONE or any step without an action; the command is disabled
                        // rather than looping forever.
                        default:
                            var message = logPrefix + "Unexpected internal step '" + Command.InternalStep +
                                          "'  in ProcessCurrentStep.  Processing canceled.";
                            Logger.Error(message, new ArgumentException(message));
                            Command.ShouldProcess = false;
                            break;
                    }
                }
                else
                {
                    //User must not have all all steps
                    Logger.InfoFormat("{0} Processing halted because: {1}", logPrefix, proceed.Reason);
                    // A hook declined, so the command stops here but is still saved below.
                    Command.ShouldProcess = false;
                }
            }
            catch (Exception ex)
            {
                // In sync mode HandleError may save and rethrow, in which case the Save below is
                // skipped.
                HandleError(ex, new PensStepInfo(Command), false);
            }
            Save(true);
        }

        public void RetrievePackage()
        {
            try
            {
                // The SSL-bypass setting defaults to "false" when it is not configured.
                bool bypassSSLValidation = CommonFunctions.ConvertStringToBoolean(Integration.Implementation.GetConfigurationSetting("Pens_ByPass_SSL_Validation", "false"));
                var dir = new FileInfo(LocalPackagePath).DirectoryName;
                // The upload folder may not exist yet, so it is created before the download writes
                // into it.
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                HttpUtil.SaveFromURL(Command.PackageUrl, LocalPackagePath, Command.PackageUrlUserId, null,
                                     Command.PackageUrlPassword, bypassSSLValidation);
            }
            catch (Exception ex)
            {
                Logger.Info("Exception retrieving package for PENS", ex);
                // Any download failure, including directory creation, becomes GENERAL_RETRIEVE,
                // which HandleError then stores as Command.Error.
                throw new PensException(PensError.Error.GENERAL_RETRIEVE, ex);
            }

            // No alert here; StepFinished still stores the package title and runs the
            // post-retrieve hook.
            StepFinished(new PensStepInfo(Command), false);
        }


        /// <summary>
        /// A receipt failure is only logged, so the step always advances to IMPORT.
        /// </summary>
        private void DoReceipt()
        {
            //doesn't matter if the call succeeds or not, move on.
            try
            {
                SendMessage(PensMessageType.RECEIPT, new PensStepInfo(Command));
            }
            catch (Exception e)
            {
                Logger.Info(logPrefix + "Failed to send receipt.", e);
            }
            StepFinished(new PensStepInfo(Command), false);
        }

        /// <summary>
        /// Looks for a package this PackageId was already imported into, imports (new or into that
        /// package), records the association, and deletes the zip when the integration allows. In
        /// memory, a named lock on the PackageId (wait up to 300 s, hold 30 s) keeps concurrent
        /// imports of the same PackageId from racing on the object store. With a database, all
        /// commands sharing the PackageId are loaded instead.
        /// </summary>
        private ImportResult DoImport(bool exceptionOnFailure)
        {
            ExternalPackageId externalPackageId = null;

            PensCommand[] associatedCommands;
            DbLock dbLock = null;

            if (IsProcessingInMemory)
            {
                /*
                 * When processing in memory, the PackageId of the command is also associated with the import by 
                 * storing in the object store a tenant id and external package id, keyed off the PackageID that comes 
                 * in on the PENS command.  When processing in the database this is all managed by the PensPackageAssociation
                 * table rather than the object store
                 */

                associatedCommands = new PensCommand[0];

                dbLock = ObtainLock(config, Command.PackageId, 300, 30);

                externalPackageId = GetExistingPackageId(Command.PackageId);
            }
            else
            {
                associatedCommands = SystemDataAccess.PensCommands.Load(Command.PackageId, true);
            }

            // leave the current command out of the associated list
            var tempAssociatedCommands = new PensCommand[Math.Max(associatedCommands.Length - 1, 0)];

            var dedupedCount = 0;
            foreach (var possibleDuplicate in associatedCommands)
            {
                if (!Command.Id.Equals(possibleDuplicate.Id))
                {
                    tempAssociatedCommands[dedupedCount] = possibleDuplicate;
                    ++dedupedCount;
                }
            }

            associatedCommands = tempAssociatedCommands;


            // Handle the case where we can find a habitual import based on the package ID directly inside the PENS command 
            if (associatedCommands.Length > 0)
            {
                /* we have a package that was already imported
                 * if a previous import for the cmd was associated with the same tenant we can link to the PackageId for the previously imported content
                 * otherwise we can link the previous command to the new API
                 * 
                 * If we're processing file system then we can check for a completed command with the same PackageId
                 * If we're processing in memory then we check for an entry into the hash set
                 */
                
                //Traversing the list in reverse because the most recently added instance is likely to be the most useful/reliable
                for (var i = associatedCommands.Length - 1; i >= 0 && externalPackageId == null; --i)
                {
                    PensCommand possibleMatch = associatedCommands[i];

                    ExternalConfiguration matchingTenantConfig = null;

                    // Commands that were never imported have no association and are skipped.
                    var pensPackageAssociation = SystemDataAccess.PensCommands.GetAssociation(possibleMatch.Id);

                    if (pensPackageAssociation != null)
                        matchingTenantConfig = ExternalConfiguration.Create(pensPackageAssociation.TenantId);

                    /*
                     * verify that the tenant id for a prior PENS command matches the incoming
                     * command.  
                     */
                    if (matchingTenantConfig != null &&
                        matchingTenantConfig.InvariantEngineTenantName.Equals(config.InvariantEngineTenantName))
                    {
                        var possibileExternalPackageId =
                            Integration.Implementation.GetExternalPackageIdFromScormPackageId(
                                pensPackageAssociation.ScormPackageId, config);
                        if (possibileExternalPackageId != null)
                        {
                            externalPackageId = possibileExternalPackageId;
                            var commandIdsBuilder = new StringBuilder();
                            // Logs every associated command id, not only the one that matched.
                            foreach (var cmd in associatedCommands)
                            {
                                commandIdsBuilder.Append(
                                    (commandIdsBuilder.Length != 0 ? ", " : "") + cmd.Id);
                            }
                            Logger.InfoFormat(
                                "{0} duplicate package ID, matches command ID(s): {1} and package id {2}",
                                logPrefix, commandIdsBuilder, possibileExternalPackageId.PersistToString(false));
                        }
                    }
                }

            }
            if (externalPackageId != null)
                Logger.DebugFormat("PENS command package ID {0} is already associated with package {1}",
                        Command.PackageId, externalPackageId);
            ImportResult r = null;

            try
            {
                // A null externalPackageId means a new package. Otherwise the integration imports
                // against the package found above.
                r = Integration.Implementation.PensImport(Command, externalPackageId, config);
                if (r.WasSuccessful)
                {
                    var id = Integration.Implementation.GetExternalPackageIdObject();
                    // The serialized id is parsed into the integration's id type and then
                    // recorded, so later commands with the same PackageId can find this package.
                    id.ParseFromString(r.SerializedExternalPackageId);
                    AssociatePackage(id);
                    Logger.InfoFormat("{0} PENS Import succeeded, package ID: {1}",
                        logPrefix, r.SerializedExternalPackageId);
                }
                else
                {
                    // The finally block below still runs before this exception leaves the method.
                    if (exceptionOnFailure)
                        throw new ApplicationException(logPrefix + "import failed, " + r.Message);
                }
            }
            finally
            {
                // Releases the in-memory package lock before the file clean-up.
                if (dbLock != null)
                    dbLock.Dispose();

                // delete file as soon as possible
                bool importSuccessful = r != null && r.WasSuccessful;
                if (Integration.Implementation.PensShouldDeletePackageAfterImport(Command, importSuccessful))
                {
                    // if we downloaded, then we have it to delete
                    if (File.Exists(LocalPackagePath))
                    {
                        try
                        {
                            File.Delete(LocalPackagePath);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Error occurred deleting downloaded PENS file after import", ex);
                        }
                    }
                }

                // Only an unsuccessful result counts here, not an exception. With
                // exceptionOnFailure true, this throw replaces the ApplicationException already
                // raised in the try block, so callers see this Exception.
                var importFailed = r != null && !r.WasSuccessful;
                if (importFailed)
                {
                    var msg = logPrefix + "import failed. " + r.Message;
                    if (exceptionOnFailure)
                        throw new Exception(msg);
                    Logger.Error(msg);
                }
            }

            // Reached only without an exception. The post-import info carries the result for the
            // post-import hook, and an alert is sent.
            StepFinished(new PensPostImportInfo(Command, r));
            return r;
        }

        /// <summary>
        /// Default path sends an alert.
        /// </summary>
        private void StepFinished(PensStepInfo info)
        {
            StepFinished(info, true);
        }

        /// <summary>
        /// At DOWNLOAD it stores the manifest title (failures only debug-logged), may send an alert
        /// and runs the post-step hook. Any failure is handled as a post-process error, so no error
        /// message is sent. The step then advances anyway, unless HandleError rethrows in sync
        /// mode.
        /// </summary>
        private void StepFinished(PensStepInfo info, bool alert)
        {
            try
            {
                Logger.DebugFormat("{0}advanced in workflow.", logPrefix);

                if (Command.InternalStep == PensInternalStep.DOWNLOAD)
                {
                    // store the package title for display to users
                    try
                    {
                        StorePackageInformation();
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug("Error storing PENS package information", ex);
                    }
                }

                if (alert)
                    SendAlert(info);

                if (Command.InternalStep == PensInternalStep.DOWNLOAD)
                    Integration.Implementation.PensPerformPostRetreiveActions(info, config);
                if (Command.InternalStep == PensInternalStep.IMPORT)
                    Integration.Implementation.PensPerformPostImportActions((PensPostImportInfo) info, config);
            }
            catch (Exception e)
            {
                HandleError(e, info, true);
            }
            AdvanceStep();
        }

        /// <summary>
        /// Logs, counts the failure and asks the integration how to react. For step errors it
        /// records Command.Error (the PensException's error, or GENERAL with the message) and tries
        /// to send ALERT_ERROR. Then fail disables the command, retry sets ProcessAfter, and ignore
        /// returns true at once. In sync mode fail and retry save with unlock and rethrow, so the
        /// request gets the error. Returns true only for ignore.
        /// </summary>
        private bool HandleError(Exception ex, PensStepInfo info, bool isPostProcessError)
        {
            Logger.Error("Exception occurred during PENS processing of command " + info.CollectRequest.Command,
                          ex);

            var synchronous = false;
            try
            {
                // If the mode cannot be read, the error is handled as asynchronous and nothing is
                // rethrown.
                synchronous = PensAsyncProcessor.IsProcessingSync();
            }
            catch
            {
            }


            // Counted before the retry hook runs, so the hook sees this failure included.
            Command.FailedCount++;
            var retry = Integration.Implementation.PensShouldRetryAfter(ex, info, Command.InternalStep,
                                                                         isPostProcessError, config);

            //there is no need to try to send an error email for post process errors since it is likely the email servie is having the problem
            if (!isPostProcessError)
            {
                var pe = ex as PensException;
                if (pe != null)
                    Command.Error = pe.Error;
                else
                    Command.Error = new PensError(PensError.Error.GENERAL, ex.Message);

                try
                {
                    SendMessage(PensMessageType.ALERT_ERROR, info);
                }
                catch (Exception e)
                {
                    Logger.Info(logPrefix + "Failed to send error notification.", e);
                }
            }


            //process retry info

            if (retry.Action == PensShouldRetryAction.fail)
                Command.ShouldProcess = false;
            else if (retry.Action == PensShouldRetryAction.retry)
                Command.ProcessAfter = retry.RetryAfter;
            else if (retry.Action == PensShouldRetryAction.ignore)
                return true;

            //INPROESS-350: We're actually running a big synchronous loop, don't swallow
            //any exceptions, bail out and then gateway exception will get returned.
            if (synchronous)
            {
                if (retry.Action == PensShouldRetryAction.fail || retry.Action == PensShouldRetryAction.retry)
                {
                    Save(true);
                    throw ex;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves DOWNLOAD to RECEIPT, RECEIPT to IMPORT and IMPORT to DONE; any other step throws.
        /// The display name is then refreshed to match.
        /// </summary>
        private void AdvanceStep()
        {
            if (Command.InternalStep == PensInternalStep.DOWNLOAD)
                Command.InternalStep = PensInternalStep.RECEIPT;
            else if (Command.InternalStep == PensInternalStep.RECEIPT)
                Command.InternalStep = PensInternalStep.IMPORT;
            else if (Command.InternalStep == PensInternalStep.IMPORT)
                Command.InternalStep = PensInternalStep.DONE;
            else
                throw new Exception("Can't advance from step " + Command.InternalStep);
            Command.Step = Integration.Implementation.PensGetStepName(Command, config);
        }

        /// <summary>
        /// Uses the manifest metadata title, or the default organization's title when that is
        /// empty. It runs only at DOWNLOAD, after the zip exists.
        /// </summary>
        private void StorePackageInformation()
        {
            var manifest = LoadManifest();
            var title = manifest.MetaData.Title.Text;
            if (string.IsNullOrEmpty(title))
                title = manifest.DefaultOrganization.Title;
            Command.Title = title;
        }

        /// <summary>
        /// In-memory commands have no stored row, so only the lock flag changes. unlock clears
        /// lockFlag so Dispose will not try to release the lock again.
        /// </summary>
        private void Save(bool unlock)
        {
            if (!IsProcessingInMemory)
                SystemDataAccess.PensCommands.Save(Command, unlock);

            if (unlock)
                lockFlag = "";
        }

        /// <summary>
        /// Prefix for log lines with lock id, request id, package id and display step. For example,
        /// lock "w1", id "42", package "p" and step "Import" give "Pens Worker 'w1', request ID:
        /// 42', package ID: p step: Import , ".
        /// </summary>
        private string logPrefix
        {
            get
            {
                return "Pens Worker '" + lockFlag + "', request ID: " + Command.Id + "', package ID: " +
                       Command.PackageId + " step: " + Command.Step + " , ";
            }
        }


        /// <summary>
        /// Checks authorization first (otherwise NOT_AUTHENTICATED), then the fields, then the
        /// integration's accept hook. On acceptance it returns the command's existing error, which
        /// may be non-fatal. A rejection becomes CUSTOM_SHOULD_ACCEPT_COLLECT carrying the hook's
        /// reason.
        /// </summary>
        private PensError shouldAccept()
        {
            if (Integration.Implementation.IsAllowed(httpRequest, SecureMethod.Pens_COLLECT))
            {
                PensError validationError = validate(Command.Error);
                if (validationError.IsFatal)
                    return validationError;

                var proceed = Integration.Implementation.PensShouldAcceptCommand(Command, httpRequest, config);
                if (proceed.Value)
                    return Command.Error;
                    
                    return new PensError(PensError.Error.CUSTOM_SHOULD_ACCEPT_COLLECT, proceed.Reason);
            }
            return PensError.GetInstance(PensError.Error.NOT_AUTHENTICATED);
        }

        /// <summary>
        /// Returns the first failing check in this order, so only one parameter error is reported
        /// at a time. The command must equal "collect" exactly, with case-sensitive comparison.
        /// When every check passes, existingError is returned unchanged.
        /// </summary>
        private PensError validate(PensError existingError)
        {
            if (!isValidMessageTarget(Command.Receipt))
                return PensError.GetInstance(PensError.Error.PARAMETER_RECEIPT);
            if (string.IsNullOrEmpty(Command.Client))
                return PensError.GetInstance(PensError.Error.PARAMETER_CLIENT);
            if (string.IsNullOrEmpty(Command.PackageUrl))
                return PensError.GetInstance(PensError.Error.PARAMETER_PACKAGE_URL);
            if (string.IsNullOrEmpty(Command.PackageId))
                return PensError.GetInstance(PensError.Error.PARAMETER_PACKAGE_ID);
            if (string.IsNullOrEmpty(Command.PackageFormat))
                return PensError.GetInstance(PensError.Error.PARAMETER_PACKAGE_FORMAT);
            if (string.IsNullOrEmpty(Command.PackageTypeVersion))
                return PensError.GetInstance(PensError.Error.PARAMETER_PACKAGE_TYPE_VERSION);
            if (string.IsNullOrEmpty(Command.PackageType))
                return PensError.GetInstance(PensError.Error.PARAMETER_PACKAGE_TYPE);
            if (!Command.Command.Equals("collect"))
                return PensError.GetInstance(PensError.Error.PARAMETER_COMMAND);
            if (string.IsNullOrEmpty(Command.PackageUrl))
                return PensError.GetInstance(PensError.Error.PARAMETER_PACKAGE_URL);
            if (string.IsNullOrEmpty(Command.PensVersion))
                return PensError.GetInstance(PensError.Error.PARAMETER_PENS_VERSION);
            return existingError;
        }

        private bool isValidMessageTarget(string target)
        {
            if (string.IsNullOrEmpty(target))
                return false;

            if (target.ToLowerInvariant().StartsWith("http://") || target.ToLowerInvariant().StartsWith("https://"))
                return true;
            return isValidMailTo(target);
        }

        /// <summary>
        /// A mailto that cannot be parsed counts as invalid instead of failing validation with an
        /// exception.
        /// </summary>
        private bool isValidMailTo(string mailto)
        {
            try
            {
                var msg = Communications.ParseMailto(mailto);
                return (msg.To.Count > 0 || msg.CC.Count > 0);
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Starts from the command's state dictionary and adds error number, error detail, warnings
        /// and titleOrId. titleOrId falls back to PackageId when no title was stored, for example
        /// before DOWNLOAD ran.
        /// </summary>
        private IDictionary GetMessageTokens(PensMessageType msgType, PensStepInfo info)
        {
            //In overview:
            //  Sometimes we need to use input from the API to create a PENS message, like a title to use in an email to a user
            //  Also, Making the email messages defineable in config is a downside for many because there are lots of properties
            // between the license servers and db/web servers to copy/paste when adding a new license server.
            //So we hybridize a little: We let the developer customize the text and defintion of when emails are sent, but we leave
            // the actual substitution to the API.

            var tokens = Command.GetState(true);
            tokens.Add("errorNumber", Command.Error.Number);
            tokens.Add("errorString", Command.Error.Detail);
            tokens.Add("titleOrId", string.IsNullOrEmpty(Command.Title) ? Command.PackageId : Command.Title);
            tokens.Add("warnings", info.Warnings);
            return tokens;
        }

        /// <summary>
        /// Integration overrides for the EMAIL protocol are applied before substitution. Each key
        /// is then replaced as $key$ in title and body, with a null value becoming empty text. For
        /// example, titleOrId "Safety 101" turns "$titleOrId$ imported" into "Safety 101 imported".
        /// </summary>
        private PensMessage GetMailMessage(PensMessageType msgType, PensStepInfo info)
        {
            //load msg
            var msg = (PensMessage) Integration.Implementation.GetPensMessageTemplate(Command, msgType, config).Clone();
            var tokens = GetMessageTokens(msgType, info);

            //perform possible overrides. no decisions to be made here, just overrides

            tokens = Integration.Implementation.OverridePensMessageTokens(tokens, Command, msgType, PensMessageProtocol.EMAIL, config);

            //do token substitutions
            foreach (string token in tokens.Keys)
            {
                var tokenStr = "$" + token + "$";
                var val = tokens[token] == null ? "" : tokens[token].ToString();
                msg.Title = msg.Title.Replace(tokenStr, val);
                msg.Body = msg.Body.Replace(tokenStr, val);
            }
            return msg;
        }

        /// <summary>
        /// ALERT and ALERT_ERROR go to the command's alerts mailto, and RECEIPT goes to its receipt
        /// mailto, each with its own configured sender. Any other type throws. The integration may
        /// replace the finished message, and the SMTP helper is disposed even when Send throws.
        /// </summary>
        private void SendMailMessage(PensMessageType msgType, PensStepInfo info)
        {
            System.Net.Mail.MailMessage mail;
            var msg = GetMailMessage(msgType, info);
            string from;

            switch (msgType)
            {
                case PensMessageType.ALERT_ERROR:
                case PensMessageType.ALERT:
                    mail = Communications.ParseMailto(Command.Alerts);
                    from = Integration.Implementation.GetConfigurationSetting("Pens_Mail_Alert_From");
                    break;
                case PensMessageType.RECEIPT:
                    mail = Communications.ParseMailto(Command.Receipt);
                    from = Integration.Implementation.GetConfigurationSetting("Pens_Mail_Receipt_From");
                    break;
                default:
                    throw new ArgumentException("Pens SendMessage: Unexpected value for msgType '" + msgType +
                                                "'");
            }
            mail.From = new System.Net.Mail.MailAddress(from);
            mail.Subject = msg.Title;
            mail.Body = msg.Body;

            mail = Integration.Implementation.OverridePensMessage(Command, mail, msgType, config);

            var sender = Integration.Implementation.GetSMTPHelper(config);
           	try {
	            sender.Send(mail);
	        } finally {
	            if (sender != null) sender.Dispose();
	        }
            Logger.DebugFormat("Sent message: ({0}) '{1}' to: {2} cc: {3} body: {4}", msgType, mail.Subject,
                                mail.To, mail.CC, mail.Body);
        }

        private void SendURLMessage(PensMessageType msgType, PensStepInfo info)
        {
            var url = Command.GetMessageTarget(msgType);
            var sb = new StringBuilder(url);

            var first = !url.Contains("?");

            var tokens = Integration.Implementation.OverridePensMessageTokens(GetMessageTokens(msgType, info), Command, msgType, PensMessageProtocol.URL, config);

            foreach (string key in tokens.Keys)
            {
                var val = tokens[key];
                if (val != null)
                {
                    sb.Append((first ? "?" : "&") + key + "=" + HttpUtility.UrlEncode(val.ToString()));
                    first = false;
                }
            }
	        {
		        string resp = HttpUtilities.GetFileContentsViaHttp(sb.ToString());
		        Logger.DebugFormat("{0} SendURLMessage ({1}) url: {2} response: {3}", logPrefix, msgType, sb, resp);
		    }
       }

        /// <summary>
        /// A target containing "mailto:" anywhere (any case) is emailed. Any other non-empty target
        /// is called as a URL, and an empty target sends nothing.
        /// </summary>
        private void SendMessage(PensMessageType msgType, PensStepInfo info)
        {
            var target = Command.GetMessageTarget(msgType);
            if (target.ToLowerInvariant().Contains("mailto:"))
            {
                SendMailMessage(msgType, info);
            }
            else if (!string.IsNullOrEmpty(target))
            {
                SendURLMessage(msgType, info);
            }
        }

        /// <summary>
        /// The integration hook decides whether to alert. A send failure is logged and never stops
        /// the workflow.
        /// </summary>
        private void SendAlert(PensStepInfo info)
        {
            var doAlert = Integration.Implementation.PensShouldSendAlert(Command, config).Value;
            if (doAlert)
            {
                try
                {
                    SendMessage(PensMessageType.ALERT, info);
                }
                catch (Exception e)
                {
                    Logger.Error(logPrefix + " error sending alert.", e);
                }
            }
            else
            {
                Logger.DebugFormat("{0} alert supressed", logPrefix);
            }
        }


        /// <summary>
        /// Refused at RECEIPT. The path is the zip path with a trailing slash plus the manifest
        /// entry found inside it, for example "/data/pens/Intro.zip/" + "course/imsmanifest.xml",
        /// and ManifestFactory parses from that path.
        /// </summary>
        public Manifest LoadManifest()
        {
            if (Command.InternalStep == PensInternalStep.RECEIPT)
                throw new ApplicationException("LoadManifest() is not supported at current step.");

            var unzippedPath = CommonFunctions.EnsureTrailingSlash(LocalPackagePath) + FindManifestPathInZip(LocalPackagePath);

            return ManifestFactory.ParseManifest(unzippedPath, config);
        }

        /// <summary>
        /// Classifies zip entries by case-insensitive file-name ending. Two entries of the same
        /// type throw, and no manifest throws. Otherwise the highest-priority type wins: a zip with
        /// both imsmanifest.xml and cmi5.xml returns the cmi5.xml entry.
        /// </summary>
        private static string FindManifestPathInZip(string zipFile)
        {
            var folderContents = ZipFunctions.ListFilesInZip(zipFile);
            
            var manifestFilePaths = new SortedDictionary<ManifestType, string>();  // class implementation in constructor sorts by key value
            
            foreach(var filePath in folderContents)
            {
                var matchedType = ManifestType.undefined;
                
                if (filePath.ToLowerInvariant().EndsWith("imsmanifest.xml"))
                {
                    matchedType = ManifestType.scorm;
                }
                else if (filePath.ToLowerInvariant().EndsWith(".crs"))
                {
                    matchedType = ManifestType.aicc;
                }
                else if (filePath.ToLowerInvariant().EndsWith("cmi5.xml"))
                {
                    matchedType = ManifestType.cmi5;
                }
                else if (filePath.ToLowerInvariant().EndsWith("tincan.xml"))
                {
                    matchedType = ManifestType.tinCan;
                }

                if (matchedType != ManifestType.undefined)
                {
                    if (manifestFilePaths.ContainsKey(matchedType))
                        throw new ArgumentException(
                            string.Format("{0} contains multiple {1} manifest files.", zipFile, matchedType),
                            "zipFile");
                    
                    manifestFilePaths.Add(matchedType, filePath);
                }
            }
            
            // SortedDictionary enumerates by key, so the first value is the lowest enum value
            // found.
            foreach (var filePath in manifestFilePaths.Values)
            {
                // return the first by priority according to Enum enumerator
                return filePath;
            }

            throw new ArgumentException("No Manifest found in zip file: '" + zipFile + "'");
        }

        /// <summary>
        /// True when system data access is disabled. It selects the object store and DbLock paths
        /// over the database tables throughout this class.
        /// </summary>
        private bool IsProcessingInMemory
        {
            get { return !SystemDataAccess.Enabled; }
        }

        /// <summary>
        /// Removes an imported package from the in-memory associations. The reverse key gives the
        /// command's PackageId, and the lock waits only 1 second; if it fails, nothing changes.
        /// Every occurrence of the package id is removed. The list key is deleted when the list
        /// empties, otherwise it is rewritten. The reverse key is always deleted.
        /// </summary>
        public static void DisassociatePackage(ExternalConfiguration config, string scormPackageId)
        {
            var store = ExpirableObjectStoreFactory.GetScormObjectStore(config);
            var scormPackageIdKey = GetScormPackageIdObjectStoreKey(scormPackageId);

            var commandPackageId = (string)store.get(scormPackageIdKey);

            var dbgDisassociationId = config.EngineTenant.Name + "|" + scormPackageId;

            DbLock dbLock = null;
            try
            {
                dbLock = ObtainLock(config, commandPackageId, 1, 30);
            }
            catch
            {
                Logger.Info("Failed obtain lock to delete PENS association for: " + dbgDisassociationId +
                             " No action needed, an orphaned association is harmless.");
                return;
            }

            using (dbLock)
            {
                // remove associated record if found

                var associateds = SystemlessGetAssociationsForCmdPackage(store, commandPackageId);

                var changes = false;
                while(associateds.Contains(scormPackageId))
                {
                    associateds.Remove(scormPackageId);
                    changes = true;
                }

                if (changes)
                {
                    if (associateds.Count == 0)
                        store.delete(GetCommandPackageIdObjectStoreKey(commandPackageId));
                    else
                        store.set(GetCommandPackageIdObjectStoreKey(commandPackageId),
                                  JsonConverterHelper.DefaultInstance.SerializeToJSON(associateds));
                }

                //now delete the back reference um... backreference
                store.delete(scormPackageIdKey);
            }

            Logger.Debug("PENS DisassociatePackage succeeded for: " + dbgDisassociationId);
        }

        /// <summary>
        /// The lock name depends only on the command PackageId, so imports and disassociations of
        /// the same PackageId exclude each other across tenants. DoImport waits 300 s and
        /// disassociation 1 s, and both hold 30 s.
        /// </summary>
        private static DbLock ObtainLock(ExternalConfiguration config, string cmdPackageId, int lockWaitSeconds,
                                         int lockHoldSeconds)
        {
            return
                new DbLock("PENS_packageIdLock|" + cmdPackageId, lockWaitSeconds, lockHoldSeconds, config);
        }

        /// <summary>
        /// In-memory only. It checks stored package ids newest first and returns the first one that
        /// still resolves to an external id, or null.
        /// </summary>
        private ExternalPackageId GetExistingPackageId(string commandPackageId)
        {
            if (!IsProcessingInMemory)
                throw new NotImplementedException("GetExistingPackageId is for systemless PENS processing");

            var associatedScormPackageIds = SystemlessGetAssociationsForCmdPackage(Store, Command.PackageId);

            if (associatedScormPackageIds.Count > 0)
            {
                for (var i = associatedScormPackageIds.Count - 1; i >= 0; i--)
                {
                    var scormPackageId = associatedScormPackageIds[i];
                    var possibileExternalPackageId =
                        Integration.Implementation.GetExternalPackageIdFromScormPackageId(scormPackageId, config);
                    if (possibileExternalPackageId != null)
                        return possibileExternalPackageId;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the JSON string array stored under the PackageId key. A missing key gives an empty
        /// list. Callers change the list returned by CommonFunctions.ToList and write it back.
        /// </summary>
        private static IList<string> SystemlessGetAssociationsForCmdPackage(IExpirableObjectStore store,
                                                                             string commandPackageId)
        {
            var associatedsObj = (string) store.get(GetCommandPackageIdObjectStoreKey(commandPackageId));
            if (associatedsObj != null)
            {
                var associateds =
                    (string[]) JsonConverterHelper.DefaultInstance.DeserializeJSON(
                        associatedsObj, typeof (string[]));
                return CommonFunctions.ToList(associateds);
            }
            return new List<string>();
        }

        /// <summary>
        /// For example, PackageId "abc" gives "PENS_Package_association|abc", which holds the JSON
        /// list of package ids.
        /// </summary>
        private static string GetCommandPackageIdObjectStoreKey(string commandPackageId)
        {
            return "PENS_Package_association|" + commandPackageId;
        }

        /// <summary>
        /// The reverse key from a package id back to the command PackageId, used by
        /// DisassociatePackage.
        /// </summary>
        private static string GetScormPackageIdObjectStoreKey(string scormPackageId)
        {
            return "PENS_ScormPackage_association|" + scormPackageId;
        }

        /// <summary>
        /// Created on first use from this command's configuration and then reused.
        /// </summary>
        private IExpirableObjectStore Store
        {
            get
            {
                if (store == null)
                    store = ExpirableObjectStoreFactory.GetScormObjectStore(config);
                return store;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the stored command's lock only while lockFlag is set. Failures in the release
        /// and in its logging are both swallowed, so this method does not throw from here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (!string.IsNullOrEmpty(lockFlag))
                    SystemDataAccess.PensCommands.ReleaseLock(Command, lockFlag);
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.Error(logPrefix + "Failed to clean up ", ex);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Alias for Dispose.
        /// </summary>
        public void close()
        {
            Dispose();
        }

        /// <summary>
        /// The finalizer runs the same lock release if Dispose was never called.
        /// </summary>
        ~PensManagerImplementation()
        {
            Dispose(false);
        }
    }
}
