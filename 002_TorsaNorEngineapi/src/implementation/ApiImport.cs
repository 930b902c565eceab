/*
 * Runs one course import for the API and keeps its progress as a JSON job record in the expirable
 * object store. The constructors check the request, settle the package id and version, and start a
 * metrics timer. Start writes a "running" record, then either calls DoRun directly or hands this
 * object to ThreadUtil.ThreadPoolRun. DoRun calls DoImport, which picks the ad hoc, by-manifest or
 * zip path and turns any exception into a failed result. ReportImportResult then overwrites the
 * record with the outcome, notifies any connector and queues a postback, and CheckResult reads the
 * record back by job id.
 */
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using System.Threading;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// This class is used by the ApiService class perform a import course operation
    /// This class takes care of three different methods of import and their responses (sync, async with for no pens, async with postback, async dry run)
    /// </summary>
    public class ApiImport : AbstractRunnable
    {
        /// <summary>
        /// Job records are stored under this prefix plus Id. Start, ReportImportResult and
        /// CheckResult must all build the key the same way, or a job written by one cannot be found
        /// by another.
        /// </summary>
        private const string importObjStorePrefix = "ApiImportJob/";

        /// <summary>
        /// A new GUID set by the shared constructor. ReportNonApiImportResult sets it to the
        /// caller's import id instead, so that result overwrites the caller's record.
        /// </summary>
        public string Id { get; private set; }

        private static ILogger logger = LoggingFacade.GetLogger(typeof(ApiImport));

        /// <summary>
        /// Shared by every write and read of job records, so the ZonedDateTime converter applies
        /// the same way when a record is saved and when it is loaded.
        /// </summary>
        private static JsonConverter jsonConverter = new JsonConverter(new JsonConverterConfiguration() { TypeConverters = { new OffsetDateTimeConverter(typeof(NodaTime.ZonedDateTime)) } });

        // Name of the file on disk to import that's been sent in a multipart form post
        private string importedFileKey;

        // External configuration
        private ExternalConfiguration cfg;

        // id of the package this course becomes (if it gets imported successfully)
        private ExternalPackageId packageId;

        /// <summary>
        /// SHA-1 of the request serialized with a default JsonConverter. Only the request
        /// constructor sets it, so uploads leave it null; the ad hoc path copies it into the
        /// manifest when it is present.
        /// </summary>
        private byte[] importRequestHash;

        // containing all the request parameters
        private ImportRequestSchema importRequest;

        // Boolean for if this is a dry-run import or not (indicates it should NOT be imported)
        private bool isDryRun;

        // Boolean for if this is a connector import or not (indicating that a connector was
        // required to dig out the zip from the reference
        private bool isConnectorImport;

        // Timer around the whole import
        private Metrics.TimerContext importTimer;

        // The connector ID in case of a connector import with an SCO
        private string connectorId;
        // The connector external ID in case of an import with an SCO
        private string connectorContentId;
        // The connector being used in case of an import with an SCO
        private IContentConnector connector;

        // Boolean for if this is a fetch import or not (indicating it's an import that needs to be fetched (downloaded) first
        private bool isFetch;

        // Link back to course upon successful import
        private string importUrl
        {
            // Checks the request types in a fixed order: ad hoc launch URL, fetch URL, media file
            // URL, LTI link URL, then the reference URL. The request constructor lets exactly one
            // type through, so the final branch is reached only for reference requests. The getter
            // returns null for uploads, which have no request, and DownloadFile uses that null to
            // pick the uploaded file.
            get
            {
                if (importRequest == null)
                {
                    return null;
                }
                if (importRequest.AdHocReferenceRequest != null)
                {
                    return importRequest.AdHocReferenceRequest.LaunchUrl;
                }
                else if (importRequest.FetchRequest != null)
                {
                    return importRequest.FetchRequest.Url;
                }
                else if (importRequest.MediaFileReferenceRequest != null)
                {
                    return importRequest.MediaFileReferenceRequest.Url;
                }
                else if (importRequest.Lti11LinkReferenceRequest != null)
                {
                    return importRequest.Lti11LinkReferenceRequest.Url;
                }
                else
                {
                    return importRequest.ReferenceRequest.Url;
                }
            }
        }

        /// <summary>
        /// Metadata parsed from an upload wins over everything else. Otherwise the metadata comes
        /// from the fetch, media file or reference request. Ad hoc and LTI requests give null,
        /// which DoImport replaces with an empty MediaFileMetadataSchema.
        /// </summary>
        private MediaFileMetadataSchema courseMetadata
        {
            get
            {
                if (importRequest == null && parsedUploadMetadata == null) { return null; }

                if (parsedUploadMetadata != null) { return parsedUploadMetadata; }

                if (importRequest != null)
                {
                    if (importRequest.FetchRequest != null)
                    {
                        if (importRequest.FetchRequest.MediaFileMetadata != null)
                        {
                            return importRequest.FetchRequest.MediaFileMetadata;
                        }
                    }
                    else if (importRequest.MediaFileReferenceRequest != null)
                    {
                        if (importRequest.MediaFileReferenceRequest.MediaFileMetadata != null)
                        {
                            return importRequest.MediaFileReferenceRequest.MediaFileMetadata;
                        }
                    }
                    else if (importRequest.ReferenceRequest != null)
                    {
                        return importRequest.ReferenceRequest.MediaFileMetadata;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Both LTI branches of DoImport read the link request through this getter, because LTI 1.3
        /// links arrive in the same Lti11LinkReferenceRequest shape.
        /// </summary>
        private ImportLti11LinkReferenceRequestSchema lti11ImportData
        {
            get
            {
                if (importRequest == null) { return null; }
                ImportLti11LinkReferenceRequestSchema metadata = null;
                if (importRequest.Lti11LinkReferenceRequest != null)
                {
                    metadata = importRequest.Lti11LinkReferenceRequest;
                }
                return metadata;
            }
        }

        // the path to the course from the web root (unless this is playing through the engine)
        // unified interface for ad-hoc and assisted-reference imports
        private string webPathToCourse
        {
            // Only ad hoc and reference requests carry a web path. For every other kind this is
            // null, and the error handler in DoImport then leaves WebPathToContent unset.
            get
            {
                if (importRequest == null)
                {
                    return null;
                }
                if (importRequest.AdHocReferenceRequest != null)
                {
                    return importRequest.AdHocReferenceRequest.WebPathToCourse;
                }
                if (importRequest.ReferenceRequest != null)
                {
                    return importRequest.ReferenceRequest.WebPathToCourse;
                }
                return null;
            }
        }

        // The contentType of the source file
        private string contentMIMEType;

        /// <summary>
        /// Set when the request holds a non-connector LTI link, or a connector link whose connector
        /// reports version "1.1".
        /// </summary>
        private bool isLti11Link;

        /// <summary>
        /// Set only for connector LTI links whose connector reports version "1.3".
        /// </summary>
        private bool isLti13Link;

        /// <summary>
        /// Set by the upload constructor when metadataJson is not empty, and used by courseMetadata
        /// in preference to request metadata.
        /// </summary>
        private MediaFileMetadataSchema parsedUploadMetadata;

        /// <summary>
        /// Starts as the name returned when the upload is saved. DoImport may replace it with the
        /// YouTube name, the metadata title or the URL.
        /// </summary>
        private string courseName;

        /// <summary>
        /// True only on instances built by ReportNonApiImportResult. SendImportResult checks it
        /// against X_PreventNonPENSImportPostbacks.
        /// </summary>
        private bool isPENS;

        // Best constructor for ApiImport - allows setting all the members without saving an uploaded file
        private ApiImport()
        {

        }

        /// <summary>
        /// Settles the package version before any import work runs. SetVersion first resets the
        /// version to 0. If a package with the same versionless id already exists, the id is given
        /// the highest existing version plus one (for example, max 3 gives 4) when new versions are
        /// allowed; otherwise a ConflictException stops construction.
        /// </summary>
        private ApiImport(ExternalConfiguration config, ExternalPackageId courseId, bool mayCreateNewVersion, bool isDryRun)
        {
            cfg = config;
            Id = Guid.NewGuid().ToString();
            this.isDryRun = isDryRun;
            //Ensure version of same id increments if course already exists
            ExternalIdHelper.SetVersion(courseId, config, 0);

            if (TorsaNor.ScormContentPlayer.Logic.Integration.Implementation.DoesPackageExist(courseId.CreateVersionlessCopy(), config))
            {
                if (mayCreateNewVersion)
                {
                    courseId.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(courseId, config) + 1;
                }
                else
                {
                    throw new ConflictException("A course already exists with the specified id: " + courseId);
                }
            }
            this.packageId = courseId;
        }

        /// <summary>
        /// Builds an import from a file uploaded in a multipart form post, with optional metadata
        /// JSON.
        /// </summary>
        public ApiImport(MultiPartFileInfo fileInfo,
            ExternalConfiguration config,
            ExternalPackageId packageId, bool mayCreateNewVersion, bool isDryRun, string metadataJson)
            : this(config, packageId, mayCreateNewVersion, isDryRun)
        {

            // The timer runs from here until DoRun disposes it, so it measures the whole upload
            // import.
            importTimer = StartImportTimer("uploaded_zip");
            if (!string.IsNullOrEmpty(metadataJson))
                this.parsedUploadMetadata = (MediaFileMetadataSchema)jsonConverter.DeserializeJSON(metadataJson, typeof(MediaFileMetadataSchema));
            // Lower-cased so the exact string comparisons here and in DoImport see one spelling of
            // the type.
            contentMIMEType = fileInfo.InternalContentType.ToLowerInvariant();
            if(contentMIMEType == "audio/mp3")
                throw new ArgumentException("A contentType of 'audio/mpeg' should be used when importing audio content");
            try { 
            // The returned key later makes DownloadFile return the uploaded file's path. It also
            // marks the content as an upload for the media file wrapper.
            var res = ImportHelper.SaveUploadedFile(fileInfo, packageId, config);
            importedFileKey = res.UploadedFileKey;
            this.courseName = res.CourseName;
            }catch (Exception ex)
            {
                // DoRun will never run for an instance that fails to construct, so the timer is
                // disposed here before the exception is rethrown.
                importTimer.Dispose();
                throw;
            }
        }

        // Constructor to do an HTTP import - a zip has to be downloaded in the background before importing 
        public ApiImport(ExternalConfiguration config,
            ExternalPackageId packageId, ImportRequestSchema request, bool mayCreateNewVersion, bool isDryRun)
            : this(config, packageId, mayCreateNewVersion, isDryRun)
        {
            // A connector request is replaced by the request the connector builds. Metadata must
            // be supplied exactly when the connector implements IImportMetadataContentConnector; a
            // mismatch either way is an ArgumentException. The connector and its ids stay on the
            // instance for CreatePackage and for OnImported.
            if (request.ConnectorReferenceRequest != null)
            {
                isConnectorImport = true;
                connectorId = request.ConnectorReferenceRequest.ConnectorId;
                connectorContentId = request.ConnectorReferenceRequest.ConnectorIdForContent;
                connector = EnginePluginManager.GetPluginInstance<IContentConnector>(typeof(IContentConnector), new PluginConfigurationRepository(config), connectorId, config);
                if (request.ConnectorReferenceRequest.MetadataForConnector == null)
                {
                    if (connector is IImportMetadataContentConnector)
                    {
                        throw new ArgumentException("This connector expects metadata but none was found");
                    }
                    request = connector.BuildImportRequest(connectorContentId);
                }
                else
                {
                    if (connector is IImportMetadataContentConnector)
                    {
                        var immc = (IImportMetadataContentConnector)connector;
                        request = immc.BuildImportRequest(connectorContentId, jsonConverter.SerializeToJSON(((object)request.ConnectorReferenceRequest.MetadataForConnector)));
                    }
                    else
                    {
                        throw new ArgumentException("This connector does not expect metadata");
                    }
                }
            }

            // Exactly one request type is allowed. The ad hoc request is checked first, and each
            // later type throws if an earlier one was already found.
            bool foundRequestType = false;

            if (request.AdHocReferenceRequest != null)
            {
                foundRequestType = true;
                if (string.IsNullOrEmpty(request.AdHocReferenceRequest.WebPathToCourse))
                {
                    throw new ArgumentException("Ad Hoc manifest requests must include WebpathToCourse", "AdHocReferenceRequest");
                }
            }
            if (request.FetchRequest != null)
            {
                if (foundRequestType)
                {
                    throw new ArgumentException("Multiple import request types found, exactly one of the import request types must be used.");
                }
                foundRequestType = true;

                isFetch = true;
                // A fetch defaults to a zip. "youtube" and "url" name content that is not
                // downloaded, so they are rejected for fetches.
                contentMIMEType = "application/zip";                
                if (!string.IsNullOrEmpty(request.FetchRequest.ContentType))
                {
                    contentMIMEType = request.FetchRequest.ContentType.ToLowerInvariant();
                }
                if (contentMIMEType == "youtube" || contentMIMEType == "url")
                    throw new ArgumentException("A contentType of `" + contentMIMEType + "` is not valid for an import fetch request.");
            }
            if (request.ReferenceRequest != null)
            {
                if (foundRequestType)
                {
                    throw new ArgumentException("Multiple import request types found, exactly one of the import request types must be used.");
                }
                foundRequestType = true;

                if (string.IsNullOrEmpty(request.ReferenceRequest.WebPathToCourse))
                {
                    throw new ArgumentException("Reference import requests must include WebpathToCourse", "AdHocReferenceRequest");
                }
            }
            if (request.MediaFileReferenceRequest != null)
            {
                if (foundRequestType)
                {
                    throw new ArgumentException("Multiple import request types found, exactly one of the import request types must be used.");
                }
                foundRequestType = true;

                if (string.IsNullOrEmpty(request.MediaFileReferenceRequest.Url) || !AbsoluteUri.IsValid(request.MediaFileReferenceRequest.Url))
                {
                    throw new ArgumentException("Required schema property `url` is null, missing, or not a valid absolute URI.", "MediaFileReferenceRequest");
                }
                if (string.IsNullOrEmpty(request.MediaFileReferenceRequest.ContentType))
                {
                    throw new ArgumentException("Required schema property `contentType` is null or missing.", "MediaFileReferenceRequest");
                }
                // ContentType for this request will determine the way the engine serves the content
                // while importUrl remains the source of the media file
                // since webPathToCoruse is not available and only used for building the ad-hoc schema,
                // it won't get used, and is okay to remain empty
                contentMIMEType = request.MediaFileReferenceRequest.ContentType.ToLowerInvariant();
            }
            if (request.Lti11LinkReferenceRequest != null)
            {
                if (foundRequestType)
                {
                    throw new ArgumentException("Multiple import request types found, exactly one of the import request types must be used.");
                }
                foundRequestType = true;

                // For a connector, the connector's reported version picks the flag: "1.1" sets
                // isLti11Link and "1.3" sets isLti13Link. Any other version, or a connector
                // without LTI credentials, is a ValidationException. Without a connector, Key and
                // SharedSecret are required and the link is always treated as LTI 1.1.
                if (isConnectorImport)
                {
                    if (connector is ILtiCredentialsContentConnector)
                    {
                        ILtiCredentialsContentConnector ltiConnector = (ILtiCredentialsContentConnector)connector;
                        if (string.Equals(ltiConnector.GetLtiVersion(), "1.1") || string.Equals(ltiConnector.GetLtiVersion(), "1.3"))
                        {
                            if (string.Equals(ltiConnector.GetLtiVersion(), "1.1"))
                            {
                                isLti11Link = true;
                            }
                            else
                            {
                                isLti13Link = true;
                            }
                        }
                        else
                        {
                            throw new ValidationException("Given connector has not been configured to import LTI links");
                        }
                    }
                    else
                    {
                        throw new ValidationException("Given connector has not been configured to import LTI links");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(request.Lti11LinkReferenceRequest.Key))
                    {
                        throw new ArgumentException("Required schema property `Key` is null or missing.");
                    }
                    if (string.IsNullOrEmpty(request.Lti11LinkReferenceRequest.SharedSecret))
                    {
                        throw new ArgumentException("Required schema property `SharedSecret` is null or missing.");
                    }
                    isLti11Link = true;
                }

                // Url and Title are required whether or not a connector supplied the link.
                if (string.IsNullOrEmpty(request.Lti11LinkReferenceRequest.Url))
                {
                    throw new ArgumentException("Required schema property `Url` is null or missing.");
                }
                if (!AbsoluteUri.IsValid(request.Lti11LinkReferenceRequest.Url))
                {
                    throw new ArgumentException("Required schema property `Url` is not a valid url.");
                }
                if (string.IsNullOrEmpty(request.Lti11LinkReferenceRequest.Title))
                {
                    throw new ArgumentException("Required schema property `Title` is null or missing.");
                }
            }

            if (!foundRequestType)
            {
                throw new ArgumentException("No import request types found, exactly one of the import request types must be used.");
            }

            importRequest = request;
            // This uses a fresh default JsonConverter rather than the shared one, so the hash does
            // not depend on the ZonedDateTime converter.
            importRequestHash = EncryptUtils.GetSha1Hash(new JsonConverter().SerializeToJSON(request));

            // This must come after validation, because IsAdHocImport reads contentMIMEType and the
            // LTI flags set above. Ad hoc is tested first, so IsImportByManifest is true here only
            // for reference requests. File URLs and existing local paths are labelled "file_path";
            // everything else is "zip_url".
            if (IsAdHocImport())
            {
                importTimer = StartImportTimer("ad_hoc_import");
            }
            else if (IsImportByManifest())
            {
                importTimer = StartImportTimer("import_by_manifest");
            }
            else if (ZipFileIsLocal() || ImportUrlUsesFileProtocol())
            {
                importTimer = StartImportTimer("file_path");
            }
            else
            {
                importTimer = StartImportTimer("zip_url");
            }
        }

        /// <summary>
        /// Returns the job record as it stands when the run call returns. After a sync run that is
        /// the final record. After an async run it may still be the "running" record, or the worker
        /// may already have replaced it.
        /// </summary>
        public ImportJobResultSchema Start(bool sync)
        {

            // The initial record has an empty warnings list and no course, so anyone polling
            // before the run finishes gets a well-formed "running" job.
            var job = new ImportJobResultSchema();
            EnumUtilities.SetEnum(job, "Status", "running");
            job.JobId = Id;
            job.ImportResult = new ImportResultSchema() { ParserWarnings = new List<string>() };

            ExpirableObjectStoreFactory.GetScormObjectStore(cfg)
              .set(importObjStorePrefix + Id, jsonConverter.SerializeToJSON(job));

            // Dry runs and non-media ad hoc imports always run inline, even when the caller asked
            // for async.
            if (sync || ShouldForceSyncImport())
            {
                DoRun();
            }
            else
            {
                ThreadUtil.ThreadPoolRun(this);
            }

            return CheckResult(cfg, Id);
        }

        /// <summary>
        /// DoImport already turns import failures into error results, so this catch only sees
        /// failures in reporting, such as the store write or the connector step. The catch around
        /// logging keeps a logger failure from escaping the worker. The timer is disposed in every
        /// case.
        /// </summary>
        public override void DoRun()
        {
            try
            {
                logger.DebugFormat("Import {0} of {1} with package ID: {2} started.", Id, importUrl, packageId);
                var importResult = DoImport();
                ReportImportResult(importResult);
                logger.InfoFormat("Import {0} of {1} with package ID: {2} finished.", Id, importUrl, packageId);
            }
            catch (Exception e)
            {
                try
                {
                    logger.Error("Unhandled exception in ApiImport processor: " + e.Message, e);
                }
                catch { }
            }
            finally
            {
                MetricsHelper.DisposeTimerContextIfNecessary(importTimer);
            }
        }

        /// <summary>
        /// Records and posts back the result of an import that did not go through this class. The
        /// bare instance has no connector and is not a dry run, and isPENS keeps
        /// X_PreventNonPENSImportPostbacks from suppressing its postback.
        /// </summary>
        public static void ReportNonApiImportResult(ImportHelper.ImportHelperResult importResult, string importId, ExternalConfiguration config, ExternalPackageId pkg)
        {
            new ApiImport()
            {
                cfg = config,
                packageId = pkg,
                Id = importId,
                isPENS = true
            }.ReportImportResult(importResult);
        }

        /// <summary>
        /// With no importUrl, this returns the uploaded file's own path rather than a copy.
        /// Otherwise it streams the URL into a new temp file; the caller deletes that file with
        /// CleanFile.
        /// </summary>
        private string DownloadFile()
        {
            if (importUrl == null)
            {
                return ImportHelper.GetFullPathToUploadedFile(this.importedFileKey, cfg);
            }

            using (var stream = HttpUtilities.MakeWebRequest(importUrl, 5000))
            {
                var tempFile = System.IO.Path.GetTempFileName();
                var targetStream = new System.IO.FileStream(tempFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                using (var output = new OutputStream(targetStream))
                {
                    Copier.Copy(stream, output);
                    stream.Close();
                    return tempFile;
                }
            }
        }

        /// <summary>
        /// Builds the final record from scratch and replaces the running record under the same key.
        /// </summary>
        private void ReportImportResult(ImportHelper.ImportHelperResult importResult)
        {
            ImportJobResultSchema job = new ImportJobResultSchema(){ImportResult = new ImportResultSchema(){ParserWarnings = new List<string>()}};
            job.JobId = Id;
            // Status is "complete" only when WasSuccessful is true. Every other outcome, including
            // a failed dry run, becomes "error".
            EnumUtilities.SetEnum(job, "Status", importResult.WasSuccessful ? "complete" : "error");
            job.Message = importResult.Message;
            job.ImportResult.WebPathToCourse = importResult.WebPathToContent;
            // Languages are filled in only when a manifest came back with metadata listing at
            // least one language. Otherwise they are set to null.
            if (importResult.Manifest != null)
            {
                if (importResult.Manifest.MetaData != null && importResult.Manifest.MetaData.Languages.Length > 0)
                {
                    job.ImportResult.CourseLanguages = new List<string>(importResult.Manifest.MetaData.Languages);
                }
                else
                {
                    job.ImportResult.CourseLanguages = null;
                }
            }
            // A dry run creates no package, so its course schema is built from the parsed
            // manifest. A real import that succeeded is loaded by package id instead, and a failed
            // real import reports no course.
            if (isDryRun && importResult.Manifest != null)
            {
                job.ImportResult.Course = CourseSchemaFactory.GetCourseSchemaManifestImportResult(packageId, importResult.Manifest, DateTime.UtcNow);
            }
            else if (!isDryRun && importResult.WasSuccessful)
            {
                job.ImportResult.Course = CourseSchemaFactory.GetCourseSchemaImportResult(packageId, cfg, DateTime.UtcNow);
            }
            if (importResult.ParserWarnings.Count() > 0)
            {
                Array.ForEach(importResult.ParserWarnings, x =>
                {
                    job.ImportResult.ParserWarnings.Add(x);
                });
            }
            // A connector failure is logged only. It does not change the status, and the record is
            // still saved.
            if (connector != null)
            {
                try
                {
                    connector.OnImported(job, connectorContentId);
                }
                catch (Exception ex)
                {
                    logger.Warning("Exception in connector OnImported (" + connectorId + ")", ex);
                }
            }
            // This necessary processing complete, so save out the result before we try any postback stuff which may fail
            ExpirableObjectStoreFactory.GetScormObjectStore(cfg)
                      .set(importObjStorePrefix + Id, jsonConverter.SerializeToJSON(job));

            // Send the postback 
            SendImportResult(job.JobId);
        }

        /// <summary>
        /// Picks one of three paths: ad hoc (plain ad hoc, media files and LTI links), by manifest
        /// (reference requests) or zip import. Any exception becomes an unsuccessful result
        /// carrying the message and, when known, the web path. The method does not throw, apart
        /// from failures inside the error handler itself.
        /// </summary>
        private ImportHelper.ImportHelperResult DoImport()
        {
            // The empty default lets the media branch set defaults and serialize metadata without
            // null checks.
            MediaFileMetadataSchema metadata = courseMetadata == null ? new MediaFileMetadataSchema() : courseMetadata;
            try
            {
                if (IsAdHocImport())
                {
                    ImportAdHocReferenceRequestSchema adHocSchema = new ImportAdHocReferenceRequestSchema();
                    Dictionary<string, string> otherParameters = new Dictionary<string, string>();
                    string serializedImportParameters = "";
                    string importWebPath = webPathToCourse;
                    // The "audio/mp3" check is repeated here because fetch and media reference
                    // requests are not checked for it in the constructor.
                    if (isMediaFileContent())
                    {
                        if (contentMIMEType == "audio/mp3")
                            throw new ArgumentException("A contentType of 'audio/mpeg' should be used when importing audio content");
                        if (!ApiImportMediaFileWrapper.isValidContentType(contentMIMEType))
                            throw new ArgumentException("A contentType was provided; however, it is not a recognized media type. Provided type: " + contentMIMEType);

                        // YouTube URL parsing and formatting
                        if (contentMIMEType == "youtube")
                        {
                            var URL = new Uri(importUrl);
                            IDictionary<string, string> queryParams = null;
                            String youtubeVideoId = "";

                            if (URL.Host != "www.youtube.com" && URL.Host != "youtu.be")
                                throw new ArgumentException("Invalid url host. The expected host for a YouTube import url is either www.youtube.com or youtu.be");

                            if (URL.Host == "youtu.be")
                            {
                                if (URL.AbsolutePath != null && URL.AbsolutePath != "" && URL.AbsolutePath != "/")
                                {
                                    youtubeVideoId = URL.AbsolutePath.Substring(1);
                                }
                            }
                            else if (URL.Host == "www.youtube.com" && URL.AbsolutePath.Length >= 7 && URL.AbsolutePath.Substring(0, 7) == "/embed/")
                            {
                                try
                                {
                                    youtubeVideoId = URL.AbsolutePath.Substring(7);
                                }
                                catch
                                {
                                    throw new ArgumentException("Unable to determine the video id from the YouTube import url. The expected format for /embed/ urls is: https://www.youtube.com/embed/XXXXXXXXXXX");
                                }
                            }

                            if (URL.Query != "" && URL.Query != null)
                            {
                                queryParams = UrlUtilities.ParseQueryString(URL.Query);

                                if (queryParams.ContainsKey("v") && !String.IsNullOrEmpty(queryParams["v"]))
                                {
                                    youtubeVideoId = queryParams["v"];
                                }
                            }

                            if (youtubeVideoId == "")
                                throw new ArgumentException("Unable to determine the video id from the YouTube import url. The expected format is: https://www.youtube.com/watch?v=XXXXXXXXXXX or https://youtu.be/XXXXXXXXXXX");

                            // This rewrites the request itself, so importUrl returns the canonical
                            // URL from here on, including when relPathToContent and courseName are
                            // worked out below.
                            importRequest.MediaFileReferenceRequest.Url = "https://www.youtube.com/watch?v=" + youtubeVideoId;

                            if (queryParams != null)
                            {
                                if (queryParams.ContainsKey("t") && !String.IsNullOrEmpty(queryParams["t"]))
                                {
                                    try
                                    {
                                        // The parse only validates. The original text of t is what
                                        // gets appended, so "30" passes and "30s" fails the
                                        // import.
                                        int.Parse(queryParams["t"]);
                                        importRequest.MediaFileReferenceRequest.Url += "&t=" + queryParams["t"];
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ArgumentException("Unable to parse timestamp from the YouTube import url the required format is an integer. " + ex.Message);
                                    }
                                }

                                if (queryParams.ContainsKey("hl") && !String.IsNullOrEmpty(queryParams["hl"]))
                                {
                                    importRequest.MediaFileReferenceRequest.Url += "&hl=" + queryParams["hl"];
                                }
                                if (queryParams.ContainsKey("cc_load_policy") && !String.IsNullOrEmpty(queryParams["cc_load_policy"]))
                                {
                                    if(queryParams["cc_load_policy"] != "1"){throw new ArgumentException("Invalid cc_load_policy in YouTube import url the required value to turn it on is '1'.");}
                                    importRequest.MediaFileReferenceRequest.Url += "&cc_load_policy=" + queryParams["cc_load_policy"];
                                }
                                if (queryParams.ContainsKey("cc_lang_pref") && !String.IsNullOrEmpty(queryParams["cc_lang_pref"]))
                                {
                                    importRequest.MediaFileReferenceRequest.Url += "&cc_lang_pref=" + queryParams["cc_lang_pref"];
                                }
                            }

                            courseName = "YouTube Content: " + youtubeVideoId;                            
                        }

                        // the importedFileKey would be set to the File key in ImportHelper if it was file upload import
                        bool importingExternalHTML = isFetch || !string.IsNullOrEmpty(this.importedFileKey);
                        ApiImportMediaFileWrapper apiImportMediaFile = new ApiImportMediaFileWrapper(packageId, cfg, importingExternalHTML);

                        var otherMetadata = new Dictionary<string, string>();
                        var fetchedFileName = "";
                        var storedFilePath = "";

                        // A metadata title wins. A "url" import falls back to the URL itself.
                        // Otherwise the name from the upload or the YouTube id is kept.
                        if (string.IsNullOrEmpty(metadata.Title) == false)
                        {
                            courseName = metadata.Title;
                        }
                        else if (contentMIMEType == "url")
                        {
                            courseName = importUrl;
                        }

                        // The downloaded temp file is deleted whether or not the copy works. If
                        // DownloadFile threw, fetchedFileName is still empty and CleanFile finds
                        // nothing to delete.
                        if (isFetch)
                        {
                            try
                            {
                                fetchedFileName = DownloadFile();
                                storedFilePath = apiImportMediaFile.CopyFetchedFileToContentDirectory(fetchedFileName, contentMIMEType);
                            }
                            finally
                            {
                                CleanFile(fetchedFileName, true);
                            }
                        }
                        
                        // The content path is chosen in this order: the fetched copy, then a copy
                        // of the uploaded file, then the reference URL itself.
                        var relPathToContent = !string.IsNullOrEmpty(storedFilePath) ? storedFilePath : !string.IsNullOrEmpty(importedFileKey) ? apiImportMediaFile.CopyUploadedFileToContentDirectory(importedFileKey) : importUrl;

                        if (string.IsNullOrEmpty(relPathToContent)) throw new ArgumentException("Media file content not found (missing 'url'?)");
                        
                        apiImportMediaFile.PopulateAdHocSchema(adHocSchema, relPathToContent, courseName, metadata);

                        otherMetadata.Add("contentPath", apiImportMediaFile.GetContentPath(relPathToContent));
                        otherMetadata.Add("MIMEType", contentMIMEType);

                        // Media file content defaults
                        metadata.ContentLanguage = metadata.ContentLanguage ?? "en";
                        metadata.MoveOn = metadata.MoveOn ?? "Completed";
                        metadata.Description = metadata.Description ?? "";
                        
                        // In the case of external urls the launchURL and CMI5 publisherId needs to be set to url given to us. 
                        if (contentMIMEType == "url")
                        {
                            otherMetadata.Add("launchUrl", importUrl);
                            adHocSchema.Cmi5PublisherId = importUrl;
                        }

                        // Do not send this parameter if it is empty. We will default it to the course title
                        // if we do send it, but leave it empty, we will use that empty string as the data for our randomly
                        // generated manifest
                        metadata.Title = adHocSchema.Title;

                        // estimatedDuration - create the string representation and store the metadata in the "otherMetadata" to be
                        // stored in the manifest xml.
                        if (metadata.EstimatedDuration.HasValue)
                        {
                            otherMetadata.Add("estimatedDuration", metadata.EstimatedDuration.Value.ToString());
                        }

                        // activityType - store the metadata in the "otherMetadata" to be stored in the manifest xml
                        if (!string.IsNullOrEmpty(metadata.ActivityType))
                        {
                            otherMetadata.Add("activityType", metadata.ActivityType);
                        }

                        // Two separate payloads are built: the content metadata (path, MIME type,
                        // launch URL, duration, activity type) as the import parameters, and the
                        // whole metadata object under the "metadata" key.
                        serializedImportParameters = jsonConverter.SerializeToJSON(otherMetadata);
                        otherParameters.Add("metadata", jsonConverter.SerializeToJSON(metadata));
                        // The media wrapper decides the web path, so the path check below and
                        // CreatePackage use the wrapper's path rather than the request's.
                        importWebPath = adHocSchema.WebPathToCourse;
                    }
                    else if (isLti11Link)
                    {
                        ImportLti11LinkReferenceRequestSchema lti11MetaData = lti11ImportData;
                        // ad hoc times
                        adHocSchema.LearningStandard = LearningStandardValue.LTI_11.ToString();
                        adHocSchema.WebPathToCourse = importWebPath = "";
                        adHocSchema.LaunchUrl = importUrl;
                        otherParameters = LtiImportHelper.GetLtiParametersFromImportSchemaForLti11(lti11MetaData);
                        // this is the connector case
                        if (isConnectorImport)
                        {
                            otherParameters.Add("connector_id", connectorId);
                        }
                        // this is a custom parameters for import case
                        else
                        {
                            otherParameters.Add("key", lti11MetaData.Key);
                            otherParameters.Add("shared_secret", lti11MetaData.SharedSecret);
                        }
                        adHocSchema.Title = lti11MetaData.Title;
                    }
                    else if (isLti13Link)
                    {
                        // get parameters from import schema
                        ImportLti11LinkReferenceRequestSchema lti13MetaData = lti11ImportData;
                        // ad hoc times
                        otherParameters = LtiImportHelper.GetLtiParametersFromImportSchemaForLti13(lti13MetaData);
                        otherParameters.Add("connector_id", connectorId);
                        adHocSchema.LearningStandard = LearningStandardValue.LTI_13.ToString();
                        adHocSchema.WebPathToCourse = importWebPath = "";
                        adHocSchema.LaunchUrl = importUrl;
                        adHocSchema.Title = lti13MetaData.Title;
                    }
                    else
                    {
                        // A plain ad hoc request already carries a complete schema, which is used
                        // as is. importWebPath keeps the request's web path.
                        adHocSchema = importRequest.AdHocReferenceRequest;
                    }

                    // Media imports get their path from the wrapper, and plain ad hoc requests
                    // were checked in the constructor. This check therefore guards mostly against
                    // the wrapper returning an empty path.
                    if (string.IsNullOrEmpty(adHocSchema.WebPathToCourse) && !isLti11Link && !isLti13Link)
                    {
                        throw new ArgumentException("Must provide a webPathToCourse with ad hoc imports");
                    }

                    var manifest = TorsaNor.ScormContentPlayer.Logic.Import.Implementation.CreateManifest(adHocSchema, otherParameters, serializedImportParameters, cfg);

                    // Uploads have no request hash, so their manifests keep whatever ManifestSha1
                    // CreateManifest gave them.
                    if (importRequestHash != null && importRequestHash.Length > 0)
                    {
                        manifest.ManifestSha1 = importRequestHash;
                    }

                    var result = new ImportHelper.ImportHelperResult(ScormEngineManager.Implementation.CreatePackage(connectorId, connectorContentId, packageId, manifest, manifest.DefaultOrganization, importWebPath, isDryRun, cfg, "API", metadata.XAPIActivityId))
                    {
                        WebPathToContent = importWebPath
                    };
                    return result;
                }
                else if (IsImportByManifest())
                {
                    // The manifest is parsed from importUrl, and the request's webPathToCourse
                    // becomes the package's content path.
                    var result = new ImportHelper.ImportHelperResult();
                    
                    var manifestPath = new ManifestPath(false, importUrl);
                    var manifest = TorsaNor.ScormContentPlayer.Logic.Import.Implementation.ParseManifest(manifestPath, metadata, cfg);
                    result = new ImportHelper.ImportHelperResult(
                        ScormEngineManager.Implementation.CreatePackage(
                            connectorId, connectorContentId, packageId,
                            manifest, manifest.DefaultOrganization,
                            webPathToCourse,
                            isDryRun, cfg, "API", metadata.XAPIActivityId)
                        );
                    result.WebPathToContent = webPathToCourse;
                    return result;
                }
                else
                {
                    bool mustCleanUp = false;
                    string localFile;
                    if (ImportUrlUsesFileProtocol())
                    {
                        var u = new Uri(importUrl);
                        var localPath = u.AbsolutePath;
                        localFile = HttpUtility.UrlDecode(localPath);
                    }
                    else if (ZipFileIsLocal())
                    {
                        localFile = importUrl;
                    }
                    else
                    {
                        localFile = DownloadFile();
                        mustCleanUp = true;
                    }

                    try
                    {
                        var result =
                            ImportHelper.ImportContent(
                                localFile, 
                                packageId, cfg, 
                                mustCleanUp, 
                                isDryRun ? ImportHelper.Mode.DryRun : ImportHelper.Mode.NormalImport, 
                                connectorId, connectorContentId, 
                                this.courseMetadata, contentMIMEType
                                );

                        return result;
                    }
                    finally
                    {
                        // Files named by a local path or a file: URL are never deleted; only
                        // downloaded or uploaded files are.
                        CleanFile(localFile, mustCleanUp);
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is returned rather than rethrown, so ReportImportResult still writes
                // an "error" record that carries the exception message.
                var result = new ImportHelper.ImportHelperResult();
                if (string.IsNullOrEmpty(webPathToCourse) == false)
                {
                    result.WebPathToContent = webPathToCourse;
                }
                result.WasSuccessful = false;
                result.Message = e.Message;
                logger.Error("Import Error: " + e.Message, e);

                return result;
            }
        }

        /// <summary>
        /// Deletes the file only when shouldDelete is true and the file exists. A failed delete is
        /// logged at Info and swallowed, so cleanup never changes the import's outcome.
        /// </summary>
        private void CleanFile(string file, bool shouldDelete)
        {
            try
            {
                if (System.IO.File.Exists(file))
                {
                    if (shouldDelete)
                    {
                        System.IO.File.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Info("Failed to clean up import file: " + file, e);
            }
        }

        /// <summary>
        /// Any non-zip, non-cmi5manifest content type counts as ad hoc, including uploads of media
        /// files, along with explicit ad hoc requests and both LTI kinds.
        /// </summary>
        private bool IsAdHocImport()
        {
            return (importRequest != null && importRequest.AdHocReferenceRequest != null) || isMediaFileContent() || isLti11Link || isLti13Link;
        }

        private bool ShouldForceSyncImport()
        {
            return isDryRun || (IsAdHocImport() && !isMediaFileContent()); // All mediaFile types will not sync because we need to spawn the media player process
        }

        /// <summary>
        /// This is also true for every ad hoc import. Callers must test IsAdHocImport first to
        /// single out reference requests, as DoImport and the timer selection do.
        /// </summary>
        private bool IsImportByManifest()
        {
            return IsAdHocImport() || (importRequest != null && importRequest.ReferenceRequest != null);
        }

        /// <summary>
        /// Treats importUrl as a path on the server's disk whenever a file exists there.
        /// </summary>
        private bool ZipFileIsLocal()
        {
            return importUrl != null && System.IO.File.Exists(importUrl);
        }

        private bool ImportUrlUsesFileProtocol()
        {
            return importUrl != null && importUrl.ToLowerInvariant().StartsWith("file:");
        }

        private Metrics.TimerContext StartImportTimer(string labelValue)
        {
            return MetricsHelper.StartTimer("api_import_course_jobs", "type", labelValue);
        }

        private bool isMediaFileContent()
        {
            // Null or empty means not media. Ad hoc, reference and LTI requests leave the type
            // unset, so they are not media. For example, "video/mp4" is media, while
            // "Application/Zip" is not.
            return !string.IsNullOrEmpty(contentMIMEType) && !(contentMIMEType.Equals("application/zip", StringComparison.OrdinalIgnoreCase) || contentMIMEType.Equals("cmi5manifest", StringComparison.OrdinalIgnoreCase));
        }

        private void SendImportResult(string jobId)
        {
            // If there's no URL set for PENS, or it says 'noop' *OR* we're in a state where we shouldn't send results due to this being a non-PENS call
            // then skip the post back
            if (string.IsNullOrEmpty(cfg.Settings.ApiImportResultsPostBackUrl) || cfg.Settings.ApiImportResultsPostBackUrl.Equals("noop", StringComparison.OrdinalIgnoreCase) || (cfg.Settings.X_PreventNonPENSImportPostbacks && !isPENS))
            {
                return;
            }

            // The queued entry carries only the configuration, the job id and the package id, not
            // the record itself. This runs after ReportImportResult has saved the record.
            ImportPostbackQueueProcessor.SubmitTask(new ImportResultEntry() { ExternalConfig = this.cfg, ImportJobId = jobId, ExternalPackageId = this.packageId }, true);
        }

        /// <summary>
        /// Reads a record written by Start or ReportImportResult. An id with no stored record, such
        /// as an unknown id, raises NotFoundException rather than returning null.
        /// </summary>
        public static ImportJobResultSchema CheckResult(ExternalConfiguration cfg, string importId)
        {
            string job = (string)ExpirableObjectStoreFactory.GetScormObjectStore(cfg).get(importObjStorePrefix + importId);
            if (job == null)
            {
                throw new NotFoundException("Import Job: " + importId);
            }

            return (ImportJobResultSchema)jsonConverter.DeserializeJSON(job, typeof(ImportJobResultSchema));
        }

    }
}
