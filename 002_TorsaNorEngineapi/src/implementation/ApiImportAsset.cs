/*
 * Copies an asset file into a course's content directory, either downloaded from a URL or taken
 * from a multipart upload. Both public methods follow the same order: strip one leading separator
 * from the requested destination, reject destinations that climb out through dot segments, join
 * the result to the content directory, check the update policy against the store, then copy the
 * file in and build its web path. CleanFile deletes the temporary or uploaded source file
 * afterwards and only logs when that fails. The constructor resolves the content directory and
 * store once, and every call uses them.
 */
namespace TorsaNor.Engine.api.implementation
{
    using System;
    using TorsaNor.Engine.api.v2.Models;
    using TorsaNor.ScormContentPlayer.Logic;
    using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
    using TorsaNor.ScormContentPlayer.Logic.Helpers;
    using TorsaNor.ScormContentPlayer.Logic.Logging;
    using TorsaNor.ScormContentPlayer.Logic.Streaming;
    using TorsaNor.ScormContentPlayer.Util.Exceptions;
    using TorsaNor.ScormContentPlayer.Util.Streaming;
    using System.IO;

    public class ApiImportAsset
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ApiImportAsset));

        private ExternalConfiguration externalConfig;

        private IStreamingFileStore contentStore;
        private ExternalPackageId externalPackage;
        private string contentDirectory;

        /// <summary>
        /// Resolves the content directory and file store once through ImportHelper; every later
        /// call joins its destination onto this directory.
        /// </summary>
        public ApiImportAsset(ExternalPackageId externalPkg, ExternalConfiguration extCfg)
        {
            this.externalConfig = extCfg;
            this.contentDirectory = ImportHelper.EnsureUniqueContentDirectory(externalPkg, extCfg, false);
            this.contentStore = ImportHelper.BuildContentStore(extCfg);
            externalPackage = externalPkg;
        }

        /// <summary>
        /// Import an asset file from a specified URL.
        /// </summary>
        /// <param name="schema">Import request details.  Source URL and destination filename.</param>
        /// <param name="updatePolicy">A strategy to determine how to perform the import if an asset at the destination already exists.</param>
        public AssetFileSchema ImportAndSetAssetFile(ImportAssetRequestSchema schema, string updatePolicy)
        {
            AssetFileSchema result = new AssetFileSchema();

            // Only one leading separator is removed, so with separator "/" the value "/img/a.png"
            // becomes "img/a.png", and the full path is the content directory plus "/img/a.png".
            string destination = (schema.Destination.StartsWith(this.contentStore.DirectorySeparator)) ?
                schema.Destination.Substring(1) : schema.Destination;

            this.VerifyDestinationWithinContent(destination);

            string fullDestination = this.contentDirectory + this.contentStore.DirectorySeparator + destination;

            // Runs before any download, so a conflicting policy fails without fetching the URL;
            // these checks and any failure from MakeWebRequest are outside the try and propagate
            // unwrapped.
            this.VerifyUpdatePolicy(updatePolicy, fullDestination);

            using (InputStream inputStream = HttpUtilities.MakeWebRequest(schema.FetchUrl, 5000))
            {
                // The download is staged in a local temp file because CopyFile is given a source
                // file path, not a stream.
                string tmpFile = Path.GetTempFileName();
                try
                {
                    FileStream fileOut = new FileStream(tmpFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);

                    using (OutputStream outputStream = new OutputStream(fileOut))
                    {
                        Copier.Copy(inputStream, outputStream);

                        inputStream.Close();
                    }

                    this.contentStore.CopyFile(fullDestination, tmpFile);
                }
                catch (Exception e)
                {
                    // Any failure while streaming or copying is rethrown with the original
                    // exception's text in the message, not as an inner exception.
                    throw new ArgumentException("Error encountered attempting to import asset file: " + e);
                }
                finally
                {
                    // Runs whether or not the copy succeeded, so the temp file does not outlive
                    // the request.
                    CleanFile(tmpFile);
                }
            }

            // Filename reports the source URL; Destination is the web path to the content
            // directory joined with "/" and the relative destination.
            result.Filename = schema.FetchUrl;
            result.Destination = ImportHelper.GetWebPathToContent(this.contentDirectory, this.externalConfig) + "/" + destination;

            return result;
        }

        /// <summary>
        /// Imports an asset file from a file uploaded with the request
        /// </summary>
        /// <param name="fileInfo">The multipart file info</param>
        /// <param name="destination">The destination for the file</param>
        /// <param name="updatePolicy">The update policy strategy</param>
        /// <returns>The imported asset file</returns>
        public AssetFileSchema UploadAndSetAssetFile(MultiPartFileInfo fileInfo, string destination, string updatePolicy)
        {
            AssetFileSchema result = new AssetFileSchema();

            string updatedDestination = destination;
            if (updatedDestination.StartsWith(this.contentStore.DirectorySeparator))
            {
                updatedDestination = updatedDestination.Substring(1);
            }

            this.VerifyDestinationWithinContent(updatedDestination);

            string fullDestination = this.contentDirectory + this.contentStore.DirectorySeparator + updatedDestination;

            this.VerifyUpdatePolicy(updatePolicy, fullDestination);

            string fullPathToUploadFile = null;
            try
            {
                // Stores the uploaded part through ImportHelper and gets back a key, which is then
                // resolved to the local path used as the copy source.
                ImportHelper.SaveUploadedFileResult uploadData = ImportHelper.SaveUploadedFile(fileInfo, externalPackage, externalConfig);
                string uploadedFileKey = uploadData.UploadedFileKey;

                fullPathToUploadFile = ImportHelper.GetFullPathToUploadedFile(uploadedFileKey, externalConfig);

                // An existing asset is deleted before copying; the policy check above has already
                // decided whether replacing it is allowed.
                if (this.contentStore.Exists(fullDestination))
                {
                    this.contentStore.Delete(fullDestination, false);
                }

                this.contentStore.CopyFile(fullDestination, fullPathToUploadFile);

                result.Destination = ImportHelper.GetWebPathToContent(this.contentDirectory, this.externalConfig) + "/" + updatedDestination;
                result.Filename = fileInfo.Disposition.FileName;

                return result;
            }
            catch (Exception e)
            {
                // Every failure inside the try, including store and upload errors, surfaces as
                // InvalidArgumentException with the cause kept as the inner exception.
                throw new InvalidArgumentException("Unable to upload the provided file: ", e);
            }
            finally
            {
                // fullPathToUploadFile stays null if saving or resolving the upload failed, and
                // CleanFile then does nothing.
                CleanFile(fullPathToUploadFile);
            }
        }

        /// <summary>
        /// Splits on '/', '\\' and the store's separator, and rejects any segment that contains
        /// ".." and is made up only of dots and spaces. For "a/../b" the segment ".." trims to
        /// empty and throws; "..x" or "a..b" keep characters after trimming and pass.
        /// </summary>
        private void VerifyDestinationWithinContent(string destination)
        {
            string[] segments = destination.Split(new[] { "/", "\\", this.contentStore.DirectorySeparator }, StringSplitOptions.None);
            foreach (string segment in segments)
            {
                if (segment.Contains("..") && segment.TrimEnd(' ', '.').Length == 0)
                {
                    throw new InvalidArgumentException("The destination must be a path within the course content directory. Received: '" + destination + "'");
                }
            }
        }

        /// <summary>
        /// Matches the policy case-insensitively: "lax" accepts any state, "strict" requires the
        /// path to exist already, "reject" requires it to be absent, and any other value throws
        /// InvalidArgumentException.
        /// </summary>
        private void VerifyUpdatePolicy(string updateAssetPolicy, string path)
        {
            switch (updateAssetPolicy.ToLowerInvariant())
            {
                case "lax":
                    break;
                case "strict":
                    if (!this.contentStore.Exists(path))
                    {
                        throw new ConflictException("An asset with this path and filename do not exist. The 'strict' update policy indicates that the asset file being imported is required to overwrite an existing file.");
                    }

                    break;
                case "reject":
                    if (this.contentStore.Exists(path))
                    {
                        throw new ConflictException("An asset with this path and filename already exists. The 'reject' update policy prevents overwriting an asset file.");
                    }

                    break;
                default:
                    throw new InvalidArgumentException("The value of property 'updateAssetPolicy' must be either 'reject', 'lax', or 'strict'. Unrecognized value received: '" + updateAssetPolicy + "'");
            }
        }

        /// <summary>
        /// Null means there is nothing to delete; delete failures are logged at Info and swallowed,
        /// so cleanup in a finally block never replaces the real result or exception.
        /// </summary>
        private void CleanFile(string file)
        {
            if (file == null)
            {
                return;
            }

            try
            {
                File.Delete(file);
            }
            catch (Exception e)
            {
                Logger.Info("Failed to clean up tmp file during import asset process: " + file, e);
            }
        }
    }
}
