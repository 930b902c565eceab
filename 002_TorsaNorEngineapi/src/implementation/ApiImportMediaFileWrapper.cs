/*
 * Prepares media files for import as cmi5 ad hoc references. It fills the request schema with a
 * title, publisher id, learning standard and paths, and it copies the media file into the
 * package's content directory, whether that file is a fetched temp file or a stored upload. The
 * constructor resolves the content directory and store once, passing the caller's clean flag to
 * ImportHelper, and every method uses them.
 */
namespace TorsaNor.Engine.api.implementation
{
    using System;
    using System.IO;
    using TorsaNor.Engine.api.v2.Models;
    using TorsaNor.ScormContentPlayer.Logic;
    using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
    using TorsaNor.ScormContentPlayer.Logic.Helpers;
    using static TorsaNor.ScormContentPlayer.Logic.Integration;
    using TorsaNor.ScormContentPlayer.Logic.Logging;
    using TorsaNor.ScormContentPlayer.Util.Exceptions;
    using TorsaNor.ScormContentPlayer.Util.Streaming;

    public class ApiImportMediaFileWrapper
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ApiImportMediaFileWrapper));

        private ExternalConfiguration externalConfig;

        private IStreamingFileStore contentStore;

        private string contentDirectory;

        /// <summary>
        /// Matches exactly and case-sensitively against five accepted values; anything else,
        /// including null or a differently cased MIME type, returns false.
        /// </summary>
        public static bool isValidContentType(string contentType)
        {
            return contentType == "url" ||
                   contentType == "application/pdf" ||
                   contentType == "audio/mpeg" ||
                   contentType == "video/mp4" ||
                   contentType == "youtube";
        }

        public ApiImportMediaFileWrapper(ExternalPackageId externalPkg, ExternalConfiguration extCfg, bool shouldCleanContentDirectory)
        {
            this.externalConfig = extCfg;
            this.contentDirectory = ImportHelper.EnsureUniqueContentDirectory(externalPkg, extCfg, shouldCleanContentDirectory);
            this.contentStore = ImportHelper.BuildContentStore(extCfg);
        }

        public void PopulateAdHocSchema(ImportAdHocReferenceRequestSchema schema, string filePath, string courseName, MediaFileMetadataSchema metadata)
        {
            schema.Title = courseName;
            // With no course name, the title comes from the text after the last '/' in filePath.
            // The extension is dropped only when there is a dot, the name is longer than five
            // characters and the part from the last dot is at most five. "videos/intro.mp4" gives
            // "intro", while "a.mp4" and "notes.backup1" are kept whole.
            if (string.IsNullOrEmpty(schema.Title))
            {
                string presumedName = filePath.Substring(filePath.LastIndexOf('/') + 1);
                if (presumedName.IndexOf('.') == -1 || presumedName.Length <= 5 || presumedName.Length - presumedName.LastIndexOf('.') > 5)
                {
                    schema.Title = presumedName;
                }
                else
                {
                    schema.Title = presumedName.Substring(0, presumedName.LastIndexOf('.'));
                }
            }

            schema.Cmi5PublisherId = metadata.Cmi5PublisherId;
            // When no id is supplied, one is built from the system homepage, with a trailing slash
            // ensured, plus a new GUID, so each such call yields a distinct publisher id.
            if (string.IsNullOrEmpty(schema.Cmi5PublisherId))
            {
                string homePageUrl = Implementation.GetSystemHomepageUrl(this.externalConfig);
                if (!homePageUrl.EndsWith("/"))
                {
                    homePageUrl = homePageUrl + "/";
                }

                schema.Cmi5PublisherId = homePageUrl + "cmi5/mediaFile/" + Guid.NewGuid().ToString();
            }

            schema.LearningStandard = LearningStandardValue.CMI5.ToString();
            schema.WebPathToCourse = ImportHelper.GetWebPathToContent(contentDirectory, externalConfig);
            schema.LaunchUrl = ImportHelper.GetMediaContentAUPlaceholder(externalConfig);

            if (!string.IsNullOrEmpty(metadata.XAPIActivityId))
            {
                schema.XapiActivityId = metadata.XAPIActivityId;
            }
        }

        public string CopyFetchedFileToContentDirectory(string tmpPath, string contentType)
        {
            string fileName = Path.GetFileName(tmpPath);
            // Replaces every ".tmp" in the temp file's name with the extension ImportHelper picks
            // for the content type; the returned name is relative to the content directory, and
            // the temp file itself is left in place.
            fileName = fileName.Replace(".tmp", ImportHelper.GetFileContentFileExtension(fileName, contentType));

            string fileDest = this.contentDirectory + this.contentStore.DirectorySeparator + fileName;

            this.contentStore.CopyFile(fileDest, tmpPath);

            return fileName;
        }

        public string CopyUploadedFileToContentDirectory(string fileKey)
        {
            // Takes the text after the last store separator as the file name; a key without a
            // separator is used whole, since LastIndexOf returns -1.
            string fileName = fileKey.Substring(fileKey.LastIndexOf(this.contentStore.DirectorySeparator) + 1);
            string fullUploadPath = null;

            try
            {
                fullUploadPath = ImportHelper.GetFullPathToUploadedFile(fileKey, externalConfig);

                string fileDest = this.contentDirectory + this.contentStore.DirectorySeparator + fileName;
                this.contentStore.CopyFile(fileDest, fullUploadPath);

                return fileName;
            }
            finally
            {
                try
                {
                    // Deletes the upload source even when the copy fails; if path resolution
                    // threw, the path is null, and the resulting ArgumentNullException is logged
                    // and swallowed like any other delete failure.
                    File.Delete(fullUploadPath);
                }
                catch (Exception e)
                {
                    Logger.Info("Failed to clean up import file: " + fullUploadPath, e);
                }
            }
        }

        public string GetContentPath(string filePath)
        {
            // Any path starting with "http", in any case, is treated as an absolute URL and
            // returned unchanged; other paths are joined to the content directory's web path.
            if (filePath.ToLowerInvariant().StartsWith("http"))
            {
                return filePath;
            }

            return ImportHelper.GetWebPathToContent(contentDirectory, externalConfig) + "/" + filePath;
        }
    }
}
