/*
 * Builds the zip files used for offline delivery: one zip per course and export type, and one zip
 * per player named by a content hash. Course export copies package content and course-level
 * customization files into a temp directory. It zips that directory, copies the zip to the offline
 * output store and streams it back. A zip already stored under the same key is reused instead.
 * Player export writes the player's customization files into a temp directory and hashes them
 * together with the product version. It stores that hash in an object store under a per-player
 * key, and a later call reuses the zip named by the stored hash. Temp files are removed in finally
 * blocks. The delete methods remove the stored zips and player hash keys.
 */
using System;
using System.IO;
using System.Security.Authentication;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic {
    public class Exporter {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Exporter));

        /// <summary>
        /// Object store keys that hold the hash of the current player zip for each player type;
        /// GetPlayerObjectStoreKey picks one of them.
        /// </summary>
        public static readonly string LEGACY_PLAYER_OBJECT_STORE_KEY = "legacyPlayerHash";
        public static readonly string MODERN_PLAYER_OBJECT_STORE_KEY = "modernPlayerHash";
        public static readonly string PLAYER_LEVEL_JS_CUSTOMIZATION_FILENAME = "playerCustomization.js";
        public static readonly string PLAYER_LEVEL_CSS_CUSTOMIZATION_FILENAME = "playerCustomization.css";
        /// <summary>
        /// Logo names carry no extension; the extension of the logo URL is appended when the file
        /// is saved.
        /// </summary>
        public static readonly string PLAYER_LEVEL_LOGO_CUSTOMIZATION_FILENAME = "playerCustomization";
        public static readonly string COURSE_LEVEL_JS_CUSTOMIZATION_FILENAME = "courseCustomization.js";
        public static readonly string COURSE_LEVEL_CSS_CUSTOMIZATION_FILENAME = "courseCustomization.css";
        public static readonly string COURSE_LEVEL_LOGO_CUSTOMIZATION_FILENAME = "courseCustomization";
        /// <summary>
        /// Written as playerConfigurationUrl.json into every exported player, with an empty
        /// configuration URL and isOffline set to true.
        /// </summary>
        public static readonly string PLAYER_CONFIGURATION_URL_JSON_CONTENTS = "{ \"playerConfigurationUrl\": \"\", \"isOffline\": true }";

        /// <summary>
        /// With an external configuration the tenant's store is used; otherwise the system-wide
        /// store is used. GetTenantSettings below chooses its settings the same way.
        /// </summary>
        private IExpirableObjectStore GetObjectStore(ExternalConfiguration externalConfig) {
            if (externalConfig != null) {
                return ExpirableObjectStoreFactory.GetScormObjectStore(externalConfig);
            } else {
                return ExpirableObjectStoreFactory.GetSystemObjectStore();
            }                      
        }

        private ITenantSettings GetTenantSettings(ExternalConfiguration externalConfig) {
            if (externalConfig != null) {
                return externalConfig.Settings;
            } else {
                return (ITenantSettings)ConfigurationManager.GetSystemSettings();
            }  
        }

        /// <summary>
        /// Resolves the output location in order of precedence. OfflineZipOutputLocation wins if it
        /// is set. Otherwise FilePathToContentRoot is used. For a local store with a known package,
        /// the output goes to the directory of the package's existing zipped file. In every other
        /// case it goes to an "offline" subpath of the content root. The result is null when
        /// neither setting is provided; DeleteExportedZip treats that as nothing to delete, and
        /// Export throws.
        /// </summary>
        public IStreamingFileStore GetOfflineOutputPath(ITenantSettings settings, ExternalPackageId externalPackage, ExternalConfiguration externalConfig) 
        {
            IStreamingFileStore outputPath = null;
            if (settings.IsSettingProvided("OfflineZipOutputLocation")) 
            {
                outputPath = ConfigurableImplementations.CreateFileStore(settings.OfflineZipOutputLocation, "OfflineZipOutputLocation");
            } 
            else if (settings.IsSettingProvided("FilePathToContentRoot")) 
            {
                IStreamingFileStore contentRootFileStore = ConfigurableImplementations.CreateFileStore(settings.FilePathToContentRoot, "FilePathToContentRoot");
                // Local file storage -- get path to the package storage directory and go from there      
                if (contentRootFileStore is LocalStreamingFileStore && externalPackage != null) 
                {
                    String existingFileKeyVal = Integration.Implementation.OfflineGetZippedPackageFilePath(externalPackage, externalConfig);
                    outputPath = FileStoreFactory.GetInstance(Path.GetDirectoryName(existingFileKeyVal));
                } 
                else 
                {
                    outputPath = contentRootFileStore.CreateSubPathFileStore("offline");
                }
            }
            return outputPath;
        }

        /// <summary>
        /// The key joins the package's content directory name and the zip name with the store's own
        /// separator, giving for example "&lt;packageDir&gt;/course_offline.zip".
        /// </summary>
        private string CreateZipKeyForFileStore(IStreamingFileStore outputPath, ExternalPackageId externalPackage, ExternalConfiguration externalConfig, string type) 
        {
            string packagePath = Integration.Implementation.GetContentDirectoryName(externalPackage, outputPath, externalConfig);
            return packagePath + outputPath.DirectorySeparator + CreateCourseZipName(type);
        }

        private string CreateCourseZipName(string type) 
        {
            // Type is an enum name, so OFFLINE becomes "course_offline.zip". Export and
            // DeleteExportedZip both build names here, so the names they use match.
            return "course_" + type.ToLowerInvariant() + ".zip";
        }

        public void DeleteExportedZip(ExternalConfiguration externalConfig, ExternalPackageId externalPackage, CourseExportTypeDelete type) 
        {
            // Narrowing ALL to OFFLINE means the key below names only the offline zip.
            if (type == CourseExportTypeDelete.ALL) 
            {
                // For the request to delete all we'll only delete the packages that get exported to the deliveryDirectory
                type = CourseExportTypeDelete.OFFLINE;
            }
            
            // An uninitialized version is set to the highest version id, so the key points at the
            // latest version's zip, the same one Export would build.
            if (!externalPackage.IsVersionInitialized) 
            {
                externalPackage.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(externalPackage, externalConfig);
            }

            IRegistrationSettings settings = externalPackage.GetSettings(externalConfig);

            IStreamingFileStore outputPath = GetOfflineOutputPath((ITenantSettings)settings, externalPackage, externalConfig);
            // With no output location configured there is no zip to delete, and a missing key is
            // also a silent no-op.
            if (outputPath == null) 
            {
                return;
            }

            string key = CreateZipKeyForFileStore(outputPath, externalPackage, externalConfig, type.ToString());
            if (outputPath.Exists(key)) 
            {
                outputPath.Delete(key, false);
            }
        }

        /// <summary>
        /// Validation runs first: the course must be SCORM, its content must be locatable, and
        /// OFFLINE exports need PlayerIsAvailableOffline set to YES. The output key is resolved
        /// next. The zip is built only when that key is absent. The returned stream and length are
        /// always read from the output store, so deleting the temp files in the finally block does
        /// not affect them.
        /// </summary>
        public DownloadInfo Export(ExternalConfiguration externalConfig, ExternalPackageId externalPackage, CourseExportTypeGet type, HttpRequest request) 
        {
            Package package = ScormEngineManager.Implementation.GetPackage(externalPackage, externalConfig);
            if (!package.LearningStandard.IsScorm()) {
                throw new ArgumentException("Use of the offline exporter is only supported with SCORM courses.");
            }

            IRegistrationSettings settings = externalPackage.GetSettings(externalConfig);

            // ************* BEGIN IStreamingFileStore setup ************** 
            IStreamingFileStore packageContentFileStore = ScormEngineManager.Implementation.ObtainFileStoreToPackageContent(null, true, externalPackage, externalConfig);

            if (packageContentFileStore == null) 
            {
                throw new ArgumentException("Unable to determine location of the course.");
            }       

            YesNoValue available = settings.PlayerIsAvailableOffline;

            // The availability setting is only enforced for the OFFLINE type; other types skip
            // this check.
            if (type == CourseExportTypeGet.OFFLINE && available != YesNoValue.YES) {
                throw new ArgumentException("Course is not available for offline export. Use PlayerIsAvailableOffline configuration setting");
            }

            string cyririoEngineUrl = ConfigurationManager.GetBaseSettings().CyririoEngineUrl;

            // The comparison is case-insensitive and covers "https" too. A relative engine URL is
            // made absolute from the incoming request. For example "ScormEngineInterface" becomes
            // prefix + "/ScormEngineInterface", while "/ScormEngineInterface" is appended with no
            // extra slash.
            if (!cyririoEngineUrl.ToLowerInvariant().StartsWith("http")) 
            {
                var prefix = HttpUtilities.GetAbsoluteUrlPrefix(request);
                if (!cyririoEngineUrl.StartsWith("/")) 
                {
                    prefix += "/";
                }
                cyririoEngineUrl = prefix + cyririoEngineUrl;        
            }

            Logger.Info("About to export now...");

            IStreamingFileStore tempDirectoryStore = 
                new LocalStreamingFileStore(Path.GetTempPath());

            IStreamingFileStore outputPath = GetOfflineOutputPath((ITenantSettings)settings, externalPackage, externalConfig);
            if (outputPath == null) {
                throw new InvalidOperationException("Unable to determine the output location for the offline package.");
            }

            string key = CreateZipKeyForFileStore(outputPath, externalPackage, externalConfig, type.ToString());

            string zipName = CreateCourseZipName(type.ToString());
            // A unique temp directory name derived from the zip name; the zip itself sits beside
            // that directory as its sibling "<name>.zip".
            string zipDir = StreamingFileStoreHelper.GetDirectoryUseDateToAvoidConflict(tempDirectoryStore, zipName);
            string zip = zipDir + ".zip";

            // *************** END IStreamingFileStore setup **************

            try {
                if (!outputPath.Exists(key)) {
                    // scorm.zip does not exist so we need to create it (or overwrite a previously expired version of it)

                    
                    LocalStreamingFileStore tempOutputDir = 
                        (LocalStreamingFileStore)tempDirectoryStore.CreateSubPathFileStore(zipDir);

                    // Absolute forms of the same temp directory and zip paths, for the callees
                    // that take plain path strings.
                    string outputDirStr = Path.Combine(Path.GetTempPath(), zipDir);
                    
                    string tempZipPathStr = Path.Combine(Path.GetTempPath(), zip);

                    // create the offline package content at this location
                    ExportPackage(externalPackage, externalConfig, tempOutputDir, outputDirStr, cyririoEngineUrl, packageContentFileStore);

                    
                    // zip the content
                    Logger.DebugFormat("Zipping offline course at {0}", zip);

                    // The zip is written outside the directory it compresses, so it is never
                    // included in its own contents.
                    ZipFunctions.ZipUpDir(tempZipPathStr, outputDirStr);

                    // now copy the local tempZipPath to the desired outputPath (like an S3 target)
                    outputPath.CopyFile(key, tempZipPathStr);
                }

                long contentLength = outputPath.GetContentLength(key);
                return new DownloadInfo(outputPath.GetInputStream(key), zipName, contentLength);
            }
            finally {        
                // All tempDirectoryStore files are only used for the creation of the offline package zip file, and are never
                // directly inspected otherwise, so regardless of if an error has occurred we want to clean up the temp 
                // directory of the local Uncompressed course/files/etc.    
                if (tempDirectoryStore != null) 
                {                
                    // Get rid of list of tempdir/files/(course-loc,UI-loc)
                    tempDirectoryStore.Delete(zipDir, true);
                    // get rid of zip (tempdir/outputzipfile.zip)
                    tempDirectoryStore.Delete(zip, false);
                }
            }
        }

        /// <summary>
        /// The player string is compared case-insensitively. "modern" supports script, stylesheet
        /// and logo settings, while "legacy" supports only script and stylesheet. A legacy logo
        /// request, or any other player name, leaves both the setting and its name null. Level ANY
        /// returns the effective value whatever its source. Any other level returns the value only
        /// when the setting's ValueSource matches the level name case-insensitively; for example,
        /// COURSE matches a source of "Course". In all other cases the result is null.
        /// </summary>
        public static string GetCustomizationAtLevel(CustomizationType type, CustomizationConfigLevel level, string player, IRegistrationSettings regSettings) 
        {
            // get setting
            string setting = null;
            string settingName = null;
            if (player.ToLowerInvariant().Equals("modern")) {
                switch(type)
                {
                    case CustomizationType.SCRIPT:
                        setting = regSettings.ModernPlayerCustomizationScriptUrl;
                        settingName = "ModernPlayerCustomizationScriptUrl";
                        break;
                    case CustomizationType.STYLESHEET:
                        setting = regSettings.ModernPlayerCustomizationStylesheetUrl;
                        settingName = "ModernPlayerCustomizationStylesheetUrl";
                        break;
                    case CustomizationType.LOGO:
                        setting = regSettings.ModernPlayerCustomizationLogo;
                        settingName = "ModernPlayerCustomizationLogo";
                        break;
                }
            } 
            else if (player.ToLowerInvariant().Equals("legacy")) 
            {
                switch(type)
                {
                    case CustomizationType.SCRIPT:
                        setting = regSettings.LegacyPlayerCustomizationScriptUrl;
                        settingName = "LegacyPlayerCustomizationScriptUrl";
                        break;
                    case CustomizationType.STYLESHEET:
                        setting = regSettings.LegacyPlayerCustomizationStylesheetUrl;
                        settingName = "LegacyPlayerCustomizationStylesheetUrl";
                        break;
                }
            }

            // get additional required info
            if (level == CustomizationConfigLevel.ANY) 
            {
                // when level is 'ANY', nothing more needs to be checked
                return setting;
            } 
            else 
            {
                // The effective settings are looked up by setting name, and each entry reports in
                // ValueSource where its value was configured.
                var somethingElse = regSettings.GetEffectiveSettingsAtThisLevel(true);

                // A null settingName short-circuits before the lookup, so unsupported combinations
                // return null instead of indexing the map.
                if (settingName != null && somethingElse[settingName].ValueSource.ToLowerInvariant().Equals(level.ToString().ToLowerInvariant()))
                {
                    return setting;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the temp destination directory with the uncompressed offline course. Package files
        /// go under "course", and the course-level logo, script and stylesheet are downloaded into
        /// the directory root. Player-level customizations are left to ExportPlayer.
        /// </summary>
        private void ExportPackage(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig,
            LocalStreamingFileStore offlinePackageDestinationDirPath, String offlinePackageDestinationDirPathStr, 
            string baseWebUrl, IStreamingFileStore pathToContent) 
        {
            Logger.DebugFormat("Entered ExportPackage() with ExternalPackageId = {0}", externalPackageId);

            Package package = ScormEngineManager.Implementation.GetPackage(externalPackageId, externalConfig);

            // ensure the course is scorm
            if (!package.LearningStandard.IsScorm()) 
            {
                string exceptionMsg = "Unable to create offline package -- Only SCORM courses can be "
                    + "delivered offline with this exporter. ExternalPackageId = " 
                    + externalPackageId + " : LearningStandard = " + package.LearningStandard.Value;
                Logger.Info(exceptionMsg);
                throw new InvalidArgumentException(exceptionMsg);
            }

            Registration reg = new Registration("", package, false, false);
            Integration.Implementation.GetCosmeticInfo(reg, externalConfig);
            IRegistrationSettings regSettings = ConfigurationManager.GetLaunchSettings(externalPackageId, externalConfig);

            // Recursively deletes the destination root so the export starts from an empty
            // directory.
            offlinePackageDestinationDirPath.Delete("", true);

            // The player type decides which group of customization settings
            // GetCustomizationAtLevel reads.
            string player = regSettings.UseModernPlayer ? "modern" : "legacy";
            
            string course = "course";
            var destCourseStore = offlinePackageDestinationDirPath.CreateSubPathFileStore(course);
            CopyDirectory(pathToContent, destCourseStore, GetTenantSettings(externalConfig));

            // Only values whose source is the course level are fetched here, so player-wide values
            // are not duplicated into every course zip.
            string courseLogo = GetCustomizationAtLevel(CustomizationType.LOGO, CustomizationConfigLevel.COURSE, player, regSettings);
            if (courseLogo != null) {
                // The extension is the text from the last dot of the URL, so ".../logo.png" is
                // saved as "courseCustomization.png".
                string fileExtension = courseLogo.Substring(courseLogo.LastIndexOf('.'));
                string fileName = Path.Combine(offlinePackageDestinationDirPathStr, COURSE_LEVEL_LOGO_CUSTOMIZATION_FILENAME + fileExtension);
                HttpUtil.SaveFromURL(courseLogo, fileName);
            }

            string courseJs = GetCustomizationAtLevel(CustomizationType.SCRIPT, CustomizationConfigLevel.COURSE, player, regSettings);
            if (courseJs != null) {
                string fileName = Path.Combine(offlinePackageDestinationDirPathStr, COURSE_LEVEL_JS_CUSTOMIZATION_FILENAME);
                HttpUtil.SaveFromURL(courseJs, fileName);
            }

            string courseCss = GetCustomizationAtLevel(CustomizationType.STYLESHEET, CustomizationConfigLevel.COURSE, player, regSettings);
            if (courseCss != null) {
                string fileName = Path.Combine(offlinePackageDestinationDirPathStr, COURSE_LEVEL_CSS_CUSTOMIZATION_FILENAME);
                HttpUtil.SaveFromURL(courseCss, fileName);
            }
        }

        /// <summary>
        /// Without a stored hash there is no known player zip, so the method returns. Otherwise it
        /// deletes the hash-named zip if present and then removes the key, so the next ExportPlayer
        /// rebuilds the zip.
        /// </summary>
        public void DeletePlayerZip(ExternalConfiguration externalConfig, String player)
        {

            string key = GetPlayerObjectStoreKey(player);

            IObjectStore objectStore = GetObjectStore(externalConfig);
            string hash = (string)objectStore.get(key);

            if (string.IsNullOrEmpty(hash))
            {
                return;
            }

            string fileName = ConstructPlayerZipName(hash, player);

            IStreamingFileStore outputPath = GetPlayerOutputFileStore(externalConfig);

            if (outputPath.Exists(fileName))
            {
                outputPath.Delete(fileName, false);
            }

            objectStore.delete(key);
        }

        /// <summary>
        /// "legacy" and "modern", in any letter case, map to their keys; any other value throws
        /// ArgumentException before any store is touched.
        /// </summary>
        private string GetPlayerObjectStoreKey(string player)
        {
            string key = MODERN_PLAYER_OBJECT_STORE_KEY;
            if (player.ToLowerInvariant().Equals("legacy"))
            {
                key = LEGACY_PLAYER_OBJECT_STORE_KEY;
            }
            else if (!player.ToLowerInvariant().Equals("modern"))
            {
                throw new ArgumentException("Unknown player type: " + player);
            }
            return key;
        }

        private string ConstructPlayerZipName (string hash, string player)
        {
            // For example, hash "H" and player "Modern" give "H_modern.zip"; the name is
            // lowercased so both delete and export find the same file.
            return hash + "_" + player.ToLowerInvariant() + ".zip";
        }

        /// <summary>
        /// Player zips live under "player" in the offline output location. With an external
        /// configuration, a tenant-named subfolder is added, giving "player" + separator +
        /// EngineTenantName. The null package passed on makes a content-root location resolve to
        /// its "offline" subpath.
        /// </summary>
        private IStreamingFileStore GetPlayerOutputFileStore(ExternalConfiguration externalConfig)
        {        
            ITenantSettings settings = GetTenantSettings(externalConfig);

            IStreamingFileStore outputPath = GetOfflineOutputPath(settings, null, externalConfig);
            string playerPath = "player";
            if (externalConfig != null)
            {
                playerPath = playerPath + outputPath.DirectorySeparator + externalConfig.EngineTenantName;
            }
            return outputPath.CreateSubPathFileStore(playerPath);
        }
        
        /// <summary>
        /// A stored hash whose zip still exists is returned as is. Otherwise the method builds a
        /// new player zip. It checks that defaultui/player exists and is non-empty under
        /// FilePathToEngineRoot, and downloads the player customizations into a temp "player"
        /// directory. It hashes that directory, copies in the player files and the offline
        /// configuration JSON, and zips the result. The zip is copied to the output store and the
        /// new hash is recorded.
        /// </summary>
        public DownloadInfo ExportPlayer(ExternalConfiguration externalConfig, String player)
        {
            IRegistrationSettings settings = (IRegistrationSettings)GetTenantSettings(externalConfig);

            string key = GetPlayerObjectStoreKey(player);

            IObjectStore objectStore = GetObjectStore(externalConfig);
            string hash = (string)objectStore.get(key);

            IStreamingFileStore outputPath = GetPlayerOutputFileStore(externalConfig);
            
            if (!string.IsNullOrEmpty(hash)) {
                // This is the same name ConstructPlayerZipName produces for the stored hash.
                string existingZipFile = hash + "_" + player.ToLowerInvariant() + ".zip";
                if (outputPath.Exists(existingZipFile))
                {
                    return new DownloadInfo(outputPath.GetInputStream(existingZipFile), existingZipFile, outputPath.GetContentLength(existingZipFile));
                }
            }

            // if there is no hash, then there is no file zipped up that matches the current content
            // base
            IBaseSettings baseSettings = ConfigurationManager.GetBaseSettings();
            // TrimEnd avoids a doubled separator; for example "/srv/engine/" and "/srv/engine"
            // both give "/srv/engine/defaultui" when the separator is '/'.
            string uiFilesDirectory = baseSettings.FilePathToEngineRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + "defaultui";

            // For defensiveness, we check that the content directory we're translating into a FileStore implementation actually exists
            if (!Directory.Exists(uiFilesDirectory)) 
            {
                throw new ArgumentException("UI files directory could not be found at " + uiFilesDirectory + " while exporting package. Please confirm the value used for the setting FilePathToEngineRoot.");
            }

            LocalStreamingFileStore defaultUiPathFile = new LocalStreamingFileStore(uiFilesDirectory);
            if (!defaultUiPathFile.Exists("player")) 
            {
                throw new ArgumentException("Player directory could not be found in " + defaultUiPathFile.GetDisplayPath(String.Empty) + " while exporting player.Please confirm the value used for the setting FilePathToEngineRoot.");
            }

            IStreamingFileStore playerFileStore = defaultUiPathFile.CreateSubPathFileStore("player");
            if (playerFileStore.IsEmpty) 
            {
                throw new ArgumentException("Player directory was found, but it is empty. Empty player directory path: " + playerFileStore.GetDisplayPath(String.Empty));
            }

            IStreamingFileStore tempStore = new LocalStreamingFileStore(Path.GetTempPath());

            // Temp layout is <temp>/<unique playerExport name>/player, with the zip later placed
            // in the unique directory beside "player".
            string targetDirName = StreamingFileStoreHelper.GetDirectoryUseDateToAvoidConflict(tempStore, "playerExport");
            string targetDirPath = Path.Combine(Path.GetTempPath(), targetDirName);
            IStreamingFileStore targetDir = tempStore.CreateSubPathFileStore(targetDirName);
            IStreamingFileStore targetPlayerDir = targetDir.CreateSubPathFileStore("player");

            // Level ANY takes the effective value from whatever level supplied it. Empty strings
            // are skipped as well as nulls.
            string playerJs = GetCustomizationAtLevel(CustomizationType.SCRIPT, CustomizationConfigLevel.ANY, player, settings);
            if (!String.IsNullOrEmpty(playerJs)) {
                string fileName = Path.Combine(Path.Combine(targetDirPath, "player"), PLAYER_LEVEL_JS_CUSTOMIZATION_FILENAME);
                HttpUtil.SaveFromURL(playerJs, fileName);
            }

            string playerCss = GetCustomizationAtLevel(CustomizationType.STYLESHEET, CustomizationConfigLevel.ANY, player, settings);
            if (!String.IsNullOrEmpty(playerCss)) {
                string fileName = Path.Combine(Path.Combine(targetDirPath, "player"), PLAYER_LEVEL_CSS_CUSTOMIZATION_FILENAME);
                HttpUtil.SaveFromURL(playerCss, fileName);
            }

            string playerLogo = GetCustomizationAtLevel(CustomizationType.LOGO, CustomizationConfigLevel.ANY, player, settings);
            if (!String.IsNullOrEmpty(playerLogo)) {
                string fileExtension = playerLogo.Substring(playerLogo.LastIndexOf('.'));
                string fileName = Path.Combine(Path.Combine(targetDirPath, "player"), PLAYER_LEVEL_LOGO_CUSTOMIZATION_FILENAME + fileExtension);
                HttpUtil.SaveFromURL(playerLogo, fileName);
            }

            // The hash is taken after the customization files are downloaded and before the player
            // files are copied in at CopyDirectory below.
            byte[] dataHash = EncryptUtils.GetSha1HashOfDirectoryContents(Path.Combine(new string[] {targetDirPath, "player"}));

            string dataHashString = EncryptUtils.ConvertDataToHexString(dataHash);
            string version = VersionHelper.GetScormContentPlayerVersion();

            // Prefixing the product version yields a new zip name after a version change even when
            // the customizations are unchanged.
            string newHash = version + "_" + dataHashString;

            string zipFile = ConstructPlayerZipName(newHash, player);
            
            // The zip path is inside the unique temp directory but outside its "player"
            // subdirectory, which is the directory that gets zipped.
            string targetZipPath = Path.Combine(targetDirPath, zipFile);

            try
            {
                CopyDirectory(playerFileStore, targetPlayerDir, (ITenantSettings)settings);
                using (FileOutputStream outputStream = new FileOutputStream(Path.Combine(Path.Combine(targetDirPath, "player"), "playerConfigurationUrl.json")))
                {
                    // The JSON is plain ASCII, so its character count equals the number of bytes
                    // written.
                    outputStream.Write(UTF8Encoding.ASCII.GetBytes(PLAYER_CONFIGURATION_URL_JSON_CONTENTS), 0, PLAYER_CONFIGURATION_URL_JSON_CONTENTS.Length);
                    outputStream.Close();
                }
                ZipFunctions.ZipUpDir(targetZipPath, Path.GetTempPath() + Path.DirectorySeparatorChar + targetDirName + Path.DirectorySeparatorChar + "player");
                // The hash is stored only after the zip reaches the output store, so a failure
                // earlier leaves the previous key unchanged.
                outputPath.CopyFile(zipFile, targetZipPath);
                objectStore.set(key, newHash);
                return new DownloadInfo(outputPath.GetInputStream(zipFile), zipFile, outputPath.GetContentLength(zipFile));
            }
            catch (Exception ex)
            {
                // The error is logged with its exception and rethrown with the original stack
                // trace.
                Logger.Error("Error when saving SCP files for offline package", ex);
                throw;
            }
            finally
            {
                if (targetDir != null)
                {
                    targetDir.Delete(targetZipPath, false);
                    targetDir.Delete(targetDirName, true);
                }
            }
        }

        /// <summary>
        /// Copies every file of the source store to the same relative path in the destination,
        /// skipping excluded file types. The type is the lowercased text after the last dot, so
        /// "pages/index.ASPX" gives "aspx" and is skipped. A path with no dot uses the whole
        /// lowercased path as its type. The built-in exclusions are aspx, cs, scc and resx.
        /// Configured exclusions are added after trimming spaces and leading dots, so ".log"
        /// becomes "log".
        /// </summary>
        private static void CopyDirectory(IStreamingFileStore sourceFileStore, IStreamingFileStore destFileStore, ITenantSettings settings) 
        {
            foreach (string filePath in sourceFileStore.AsEnumerable()) {
                string fileType = filePath.Substring(filePath.LastIndexOf(".") + 1).ToLowerInvariant();
                var arrayList = new System.Collections.ArrayList();
                arrayList.Add("aspx");
                arrayList.Add("cs");
                arrayList.Add("scc");
                arrayList.Add("resx");

                foreach (string type in settings.OfflineExporterFileTypeExclusions) 
                {
                    arrayList.Add(type.Trim().TrimStart('.'));
                }
                bool skipFileType = arrayList.Contains(fileType);

                if (!skipFileType) {
                    // Each source stream is disposed as soon as its copy finishes.
                    using (var stream = sourceFileStore.GetInputStream(filePath)) {
                        destFileStore.CopyStream(filePath, stream);                
                    }                     
                }
            }
        }
    }
}
