/*
 * Imports course content packages. An uploaded file is saved to the import store and brought to a
 * local path. It is then extracted, or copied as a single cmi5 manifest, into a fresh temp folder,
 * parsed, registered as a package, and its files are copied into the content store. ProcessImport
 * drives the upload path through ProcessUploadedZipFile, SaveUploadedFile,
 * GetFullPathToUploadedFile and ImportZipFile into ImportContent, which callers may also call
 * directly with a Mode. Import and content stores are rebuilt from configuration on each call, so
 * calls share no state beyond the static logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Metrics;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Logic.Types;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.Helpers {
	public class ImportHelper {
		public const string CMI5_MANIFEST_CONTENT_TYPE = "cmi5manifest";
		public const string ZIP_CONTENT_TYPE = "application/zip";
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (ImportHelper));

		/// <summary>
		/// Never throws: any exception sets HasError and Error, and Results stays an empty list
		/// unless the whole import finished. The redirect URL is stored before any step that can
		/// fail, so it is available even on error.
		/// </summary>
		public static ImportRequestResult ProcessImport(HttpRequest request) {
			IList<ImportResult> results = new List<ImportResult>();
			var ir = new ImportRequestResult();
			try {
				var parameters = ParameterHelperFactory.Create(request, false, true);
				string configuration = parameters.GetParamValue(HttpParameters.CONFIGURATION);
				string targetVersion = parameters.GetParamValue(HttpParameters.TARGET_VERSION);
				String pkgStr = parameters.GetParamValue(HttpParameters.PACKAGE);
				String returnUrl = parameters.GetParamValue(HttpParameters.REDIRECT_URL);
				ir.RedirectUrl = returnUrl;

				var externalConfig = Integration.Implementation.GetExternalConfigurationObject();
				if (configuration != null) externalConfig.ParseFromString(configuration);

				var externalPkg = Integration.Implementation.GetExternalPackageIdObject();
				if (pkgStr != null) externalPkg.ParseFromString(pkgStr);
				else throw new Exception("No " + HttpParam.GetValue(HttpParameters.PACKAGE) + " was supplied");

				// Convert.ToInt32 turns a missing target version into 0 and throws FormatException
				// for non-numeric text, which lands in the general catch.
				int target = Convert.ToInt32(targetVersion);

				// The version is set on the package id before the max-version lookup below
				// receives it.
				externalPkg.VersionId = target;
				// Any target above zero marks the import as an update of an existing package.
				if (target > 0) {
					ir.IsUpdate = true;
				}

				// The target must be exactly one past the highest stored version; if the lookup
				// returns 2, only a target of 3 passes, and any other value throws before the
				// upload is read.
				var maxVersionId = ScormEngineManager.Implementation.GetMaxVersionId(externalPkg, externalConfig) + 1;
				if (target != maxVersionId) {
					throw new Exception(string.Format("The target version ({0}) for the import does not match the next version that will be created ({1})", target, maxVersionId));
				}

				// The multipart upload is disposed once the import returns or throws.
				using (MultiPartFileInfo upload = HttpUtilities.GetMultipartStream(request)) {
					results = ProcessUploadedZipFile(upload, externalPkg, externalConfig);
				}
			} catch (ArgumentException ex) {
				ir.HasError = true;
				ir.Error = ex;

				Logger.Error("Error deserializing token. Will be redirected to default redirect URL", ex);
			} catch (Exception ex) {
				ir.HasError = true;
				ir.Error = ex;
			}

			ir.Results = results;

			return ir;
		}

		/// <summary>
		/// Always treats the input as a zip by passing ZIP_CONTENT_TYPE.
		/// </summary>
		public static ImportHelperResult ImportZipFile(string importedZipFile, ExternalPackageId externalPkg, ExternalConfiguration externalConfig, bool shouldDelete, Mode importMode, string connectorId, string connectorContentId, MediaFileMetadataSchema metadata) {
			return ImportContent(importedZipFile, externalPkg, externalConfig, shouldDelete, importMode, connectorId, connectorContentId, metadata, ZIP_CONTENT_TYPE);
		}

		/// <summary>
		/// NormalImport and DryRun both clear an existing content directory and parse the manifest,
		/// and DryRun copies no files; OverwriteAssets needs no manifest, creates no package and
		/// copies every extracted file into the existing directory.
		/// </summary>
		public enum Mode {
			DryRun,
			OverwriteAssets,
			NormalImport
		}

		/// <summary>
		/// Pairs the import-store key of a saved upload with the title taken from the uploaded file
		/// name.
		/// </summary>
		public class SaveUploadedFileResult {
			public SaveUploadedFileResult(string uploadedFileKey, string courseName) {
				UploadedFileKey = uploadedFileKey;
				CourseName = courseName;
			}

			public string UploadedFileKey { get; private set; }
			public string CourseName { get; private set; }
		}

		/// <summary>
		/// Works in a new GUID-named folder under the system temp path. When shouldDelete is set,
		/// that folder and importedZipFile are removed in the finally block whether the import
		/// succeeds or throws; cleanup failures are only logged.
		/// </summary>
		public static ImportHelperResult ImportContent(string importedZipFile, ExternalPackageId externalPkg, ExternalConfiguration externalConfig, bool shouldDelete, Mode importMode, string connectorId, string connectorContentId, MediaFileMetadataSchema metadata, string contentMIMEtype) {
			bool dryRun = importMode == Mode.DryRun;
			bool overwriteAssets = importMode == Mode.OverwriteAssets;

			// Generate a temporary output path
			var tempDir = Path.GetTempPath();
			tempDir = Path.Combine(tempDir, Guid.NewGuid().ToString());
			Directory.CreateDirectory(tempDir);

			// Outside OverwriteAssets mode an existing content directory of the same name is
			// deleted here, before the input file is even opened.
			try {
				// Determine a potentially unique directory name for the content...
				var directoryName = EnsureUniqueContentDirectory(externalPkg, externalConfig, !overwriteAssets);

				var result = new ImportHelperResult();
				var contentRootDir = GetWebPathToContent(directoryName, externalConfig);

				// Anything but the cmi5manifest type, compared case-insensitively and including a
				// null type, counts as a zip; "CMI5MANIFEST" gives xml, "application/zip" gives
				// zip.
				var isZip = (contentMIMEtype == null || !string.Equals(contentMIMEtype,
					                 CMI5_MANIFEST_CONTENT_TYPE, StringComparison.OrdinalIgnoreCase));
				var importFormat = isZip ? "zip" : "xml";

				//Extract zip, or copy manifest if importFormat is cmi5 
				try {
					if (isZip) {
						ZipFunctions.ExtractZipFile(importedZipFile, tempDir);
					} else {
						// A bare cmi5 manifest is copied into the temp folder under the fixed name
						// cmi5.xml.
						var filePath = Path.Combine(tempDir, "cmi5.xml");
						File.Copy(importedZipFile, filePath);
					}

				} catch (Exception ex) {
					// Any extraction or copy failure is rethrown as InvalidArgumentException
					// naming the format.
					throw new InvalidArgumentException("Error opening " + importFormat + " file", ex);
				}

				ManifestPath manifestFile = null;
				var manifestFilePaths = Import.Implementation.GetAllManifestFilePaths(tempDir);

				// In OverwriteAssets mode an input without a manifest is allowed, since only its
				// files are copied.
				if (manifestFilePaths == null || manifestFilePaths.Count == 0) {
					if (!overwriteAssets) {
						throw new InvalidArgumentException("Specified zip does not contain a manifest.");
					}
				} else
					manifestFile = Import.Implementation.DetermineManifestPathForImport(manifestFilePaths);

				// After this check manifestFile is non-null whenever overwriteAssets is false,
				// which the later manifestFile.Path relies on.
				if (!overwriteAssets && manifestFile == null) {
					throw new InvalidArgumentException("No manifest could be found in the list of manifests for the specified zip.");
				}

				//make store for content
				var contentStore = BuildContentStore(externalConfig);
				if (!overwriteAssets) {
					var xapiActivityId = metadata?.XAPIActivityId;
					var manifest = Import.Implementation.ParseManifest(manifestFile, metadata, externalConfig);
					manifest.BaseLocation = contentStore.GetDisplayPath(directoryName);

					//Perform cmi5 validation before creating package
					var cmi5Manifest = manifest as Cmi5Manifest;
					// Referenced relative files of a cmi5 manifest are checked before
					// CreatePackage, so a failure here throws before any package is created.
					cmi5Manifest?.ValidateRelativeFilesExist();

					result = new ImportHelperResult(ScormEngineManager.Implementation.CreatePackage(connectorId, connectorContentId, externalPkg, manifest, manifest.DefaultOrganization, contentRootDir, dryRun, externalConfig, "API", xapiActivityId));
				} else {
					// OverwriteAssets creates no package; the result only reports success and the
					// serialized package id.
					result = new ImportHelperResult {WasSuccessful = true, SerializedExternalPackageId = externalPkg.PersistToString(false)};
				}

				// Normal imports copy only from the manifest's own folder, so files above a nested
				// manifest are left out; OverwriteAssets copies the whole extracted tree.
				string copyRootPath = overwriteAssets ? tempDir : Path.GetDirectoryName(manifestFile.Path);
				result.WebPathToContent = contentRootDir;

				if (!dryRun) {
					try {
						Logger.Debug("Copying files for package: " + externalPkg);
						CopyFiles(copyRootPath, directoryName, contentStore);
						Logger.Debug("Finished copying files for package: " + externalPkg);
					} catch (Exception) {
						// On a copy failure the package is deleted so it is not left with partly
						// copied content, then the copy exception is rethrown; a failed delete is
						// only logged. This also runs in OverwriteAssets mode, where no package
						// was created here.
						try {
							Logger.Info("Failed to copy package files, deleting package " + externalPkg);
							ScormEngineManager.Implementation.DeletePackage(externalPkg, externalConfig, Scope.SPECIFIED_ON_EXTERNAL_ID);
						} catch (Exception innerEx) {
							Logger.Warning("Failed to delete package after failing to copy files for the package: " + externalPkg, innerEx);
						}
						throw;
					}
				}

				return result;
			} finally {
				try {
					if (shouldDelete) {
						Directory.Delete(tempDir, true);
						File.Delete(importedZipFile);
					}
				} catch (Exception ex) {
					Logger.Info("Failed to clean up temporary import files: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Imports as a normal zip with cleanup enabled, so the local file is deleted afterwards;
		/// the list always holds exactly one result.
		/// </summary>
		public static IList<ImportResult> ProcessUploadedZipFile(MultiPartFileInfo multipartInfo, ExternalPackageId externalPkg, ExternalConfiguration externalConfig) {
			SaveUploadedFileResult saveFileResult = SaveUploadedFile(multipartInfo, externalPkg, externalConfig);

			IList<ImportResult> results = new List<ImportResult>();

			string importedZipFile = GetFullPathToUploadedFile(saveFileResult.UploadedFileKey, externalConfig);

			ImportResult result = ImportZipFile(importedZipFile,
				externalPkg,
				externalConfig,
				true,
				Mode.NormalImport,
				null,
				null,
				null);

			results.Add(result);
			return results;
		}

		/// <summary>
		/// A local store returns the stored file's own path without copying. Any other store is
		/// streamed into a new temp file, and its entry is deleted in the finally block even if the
		/// copy fails.
		/// </summary>
		public static string GetFullPathToUploadedFile(string importedFileKey, ExternalConfiguration cfg) {
			IStreamingFileStore importStore = BuildImportStore(cfg);

			// If its a local file system, map directly to a file path and hand that back
			var fileStore = importStore as LocalStreamingFileStore;
			if (fileStore != null) {
				return fileStore.GetUnderlyingFilePath(importedFileKey);
			}

			//Otherwise, stream the uploaded file to the tmp directory as a temp file for local processing
			var tmpFullPath = Path.GetTempFileName();

			var fileStream = new FileStream(tmpFullPath, FileMode.Create, FileAccess.Write);
			using (var outputStream = new OutputStream(fileStream)) {
				try {
					using (var inputStream = importStore.GetInputStream(importedFileKey)) {
						Copier.Copy(inputStream, outputStream);
					}

					return tmpFullPath;
				} finally {
					try {
						importStore.Delete(importedFileKey, false);
					} catch (Exception ex) {
						Logger.Info("Failed to delete temporary import file.", ex);
					}
				}
			}
		}

		/// <summary>
		/// Content type wins over file name: "Video/MP4" gives ".mp4" after lowercasing. An unknown
		/// or empty type falls back to the name's extension, so "course.zip" gives ".zip", and a
		/// name with no extension gives ".tmp".
		/// </summary>
		public static string GetFileContentFileExtension(string fileName, string contentType) {
			if (!string.IsNullOrEmpty(contentType)) {
				contentType = contentType.ToLowerInvariant();

				if (contentType == "video/mp4") return ".mp4";
				if (contentType == "audio/mpeg") return ".mp3";
				if (contentType == "application/pdf") return ".pdf";
				if (contentType == ZIP_CONTENT_TYPE) return ".zip";
				Logger.Debug("Provided internalContentType '" + contentType + "' not recognized.");
			}

			// Use the temporary file's extension - since the asset was not provided with a mime type, the extension is the problem of the calling code and the browser.
			if (!string.IsNullOrEmpty(Path.GetExtension(fileName))) {
				string extension = Path.GetExtension(fileName);
				Logger.Debug("Using extension '" + extension + "' from imported file.");
				return extension;
			}

			// Return something useful that can be unzipped
			return ".tmp";
		}

		/// <summary>
		/// The stored key is a new GUID plus an extension from the content type or file name;
		/// without a file name the title is a separate random GUID and the extension stays ".tmp".
		/// </summary>
		public static SaveUploadedFileResult SaveUploadedFile(MultiPartFileInfo upload, ExternalPackageId pkg, ExternalConfiguration externalConfig) {
			string courseTitle;

			string fileExtension = ".tmp";
			//Some browsers won't send us a filename.
			// In that case just make something up and go with it..
			if (upload.Disposition != null && !string.IsNullOrEmpty(upload.Disposition.FileName)) {
				courseTitle = upload.Disposition.FileName;
				fileExtension = GetFileContentFileExtension(courseTitle, upload.InternalContentType);
			} else {
				var guid = Guid.NewGuid();
				courseTitle = guid.ToString();
			}

			var importedFileKey = Guid.NewGuid().ToString() + fileExtension;

			var importFileStore = BuildImportStore(externalConfig);

			importFileStore.CopyStream(importedFileKey, upload.File);

			return new SaveUploadedFileResult(importedFileKey, courseTitle);
		}

		/// <summary>
		/// The name comes from the integration layer; an existing directory is deleted recursively
		/// only when deleteIfExists is true, otherwise it is returned as is and later copies write
		/// into it.
		/// </summary>
		public static string EnsureUniqueContentDirectory(ExternalPackageId pkg, ExternalConfiguration cfg, bool deleteIfExists) {
			IStreamingFileStore store = BuildContentStore(cfg);

			var directoryName = Integration.Implementation.GetContentDirectoryName(pkg, store, cfg);
			if (store.Exists(directoryName)) {
				if (deleteIfExists) {
					store.Delete(directoryName, true);
				}
			}
			return directoryName;
		}

		private static void CopyFiles(string sourcePath, string directoryName, IStreamingFileStore targetFileStore) {
			foreach (string file in Directory.EnumerateFiles(sourcePath, "*", SearchOption.AllDirectories)) {
				// Strips the source root plus one separator; with directory "pkg" and separator
				// "/", C:\tmp\x\a\b.html under C:\tmp\x becomes "pkg/a/b.html".
				var fileName = file.Substring(sourcePath.Length + 1);
				// normalize to / for S3 path lookup, will actually get translated to the file systems separator in the copy file operation
				fileName = fileName.Replace('\\', '/');
				fileName = directoryName + targetFileStore.DirectorySeparator + fileName.Replace("/", targetFileStore.DirectorySeparator);

				Logger.Debug("copying: " + fileName);
				targetFileStore.CopyFile(fileName, file);
			}
		}

		/// <summary>
		/// A directory-based content root is turned into a URL by the integration layer; otherwise
		/// the web root and directory are joined, adding a slash only if missing, so "/content" and
		/// "abc" give "/content/abc".
		/// </summary>
		public static string GetWebPathToContent(string contentDirectory, ExternalConfiguration externalConfig) {
			if (ConfigurableImplementations.IsFileStoreEntryADirectory(externalConfig.Settings.FilePathToContentRoot)) {
				var contentPath = externalConfig.Settings.FilePathToContentRoot;
				if (!contentPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
					contentPath += System.IO.Path.DirectorySeparatorChar;
				}

				var fullPathToContent = contentPath + contentDirectory;
				var contentUrl = Integration.Implementation.GetWebPathToContent(fullPathToContent, externalConfig);

				return contentUrl;
			} else {
				var contentPath = externalConfig.Settings.WebPathToContentRoot;
				contentPath += contentPath.EndsWith("/") ? "" : "/";
				return contentPath + contentDirectory;
			}
		}

		/// <summary>
		/// The import store location is resolved through the integration layer, not read straight
		/// from settings as the content store's is.
		/// </summary>
		private static IStreamingFileStore BuildImportStore(ExternalConfiguration cfg) {
			var confPath = Integration.Implementation.GetFilePathToUploadedZippedPackage(cfg);
			return ConfigurableImplementations.CreateFileStore(confPath, "FilePathToUploadedZippedPackage");
		}

		public static IStreamingFileStore BuildContentStore(ExternalConfiguration cfg) {
			var confPath = cfg.Settings.FilePathToContentRoot;
			return ConfigurableImplementations.CreateFileStore(confPath, "FilePathToContentRoot");
		}

		/// <summary>
		/// True when the configured validation-only course id equals this package id serialized
		/// without its version, so every version of that package matches.
		/// </summary>
		public static bool IsDryRun(ExternalConfiguration cfg, ExternalPackageId pkg) {
			return (cfg.Settings.ApiImportManifestValidationOnlyCourseId.Equals(pkg.CreateVersionlessCopy().PersistToString(false)));
		}

		/// <summary>
		/// Yields the error text, the code in brackets and a trailing space, e.g. "Bad file [12] ".
		/// </summary>
		public static string GetError(ErrorCodes code) {
			return MappedErrorCodes.MappedValues[code].Error + " [" + MappedErrorCodes.MappedValues[code].Code + "] ";
		}

		public static string GetMediaContentAUPlaceholder(ExternalConfiguration extCfg) {
			return "%{mediaAU}/" + extCfg.Settings.MediaContentAUVersion;
		}

		/// <summary>
		/// Matches two consecutive dots anywhere in the string, so "a/../b" returns true.
		/// </summary>
		public static bool PathContainsRelativePath(string path) {
			Regex pathContainsRelativePath = new Regex(@"\.\.");
			return pathContainsRelativePath.IsMatch(path);
		}

		public class ImportHelperResult : ImportResult {

			public ImportHelperResult() { }

			/// <summary>
			/// Copies six properties from a base result; WebPathToContent has no counterpart there
			/// and stays null until set.
			/// </summary>
			public ImportHelperResult(ImportResult importResult) {
				if (importResult == null) {
					throw new ArgumentNullException("importResult");
				}

				Manifest = importResult.Manifest;
				ManifestFilePath = importResult.ManifestFilePath;
				Message = importResult.Message;
				SerializedExternalPackageId = importResult.SerializedExternalPackageId;
				Title = importResult.Title;
				WasSuccessful = importResult.WasSuccessful;
			}

			public string WebPathToContent { get; set; }
		}
	}
}
