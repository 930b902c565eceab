/*
 * Packages one uploaded video as a playable course. The constructor copies the video into a new
 * course directory, then writes a config.json and an imsmanifest.xml built from templates in the
 * FlowPlayer resource store. Template placeholders are filled from the instance's properties and
 * fields. Every value the replacements read must therefore be set before DeployConfigAndManifest
 * runs, which is why the constructor calls it last. Static helpers report whether a file extension
 * is playable and whether both FlowPlayer settings are configured.
 */
using System;
using System.IO;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Util.FlowVideo {
    class FlowVideo {

        public static string[] acceptedFormats = new string[] { "flv", "mov", "mp4", "m4v", "f4v" };
        public static string CONFIG_JSON = "config.json";
        public static string SCORM_XML = "imsmanifest.xml";

        private string videoFileName;

        private IStreamingFileStore courseContentFileStore;
        private ExternalConfiguration externalConfig;

        /// <summary>
        /// Verifies if FlowPlayer is supported by engine
        /// </summary>
        /// <param name="file">name of video file</param>
        /// <returns>true if file extension is supported by FlowPlayer</returns>
        public static bool FileIsAcceptedFormat(string file) {

            // Takes the text after the last dot, lowercased, so "clip.MP4" gives "mp4" and
            // matches. For a name with no dot, LastIndexOf returns -1 and the whole name is
            // compared instead.
            string fileExt = file.ToLowerInvariant().Substring(file.ToLowerInvariant().LastIndexOf('.') + 1);
            foreach (string format in acceptedFormats) {
                if (fileExt.ToLowerInvariant().Equals(format)) {
                    return true;
                }
            }
            return false;
        }

        public static bool isFlowVideoEnabled() {
            string filePathToFlowVideoResources = Integration.Implementation.GetConfigurationSetting("FilePathToFlowVideoResources", "");
            string webPathToFlowVideoFiles = Integration.Implementation.GetConfigurationSetting("WebPathToFlowVideoFiles", "");
            // Both settings default to an empty string when absent, and either one being empty
            // turns the feature off.
            return  !string.IsNullOrEmpty(filePathToFlowVideoResources) && !string.IsNullOrEmpty(webPathToFlowVideoFiles);
        }

        public FlowVideo(string videoFileName, Stream videoStream, string activityId, string name, string desc, string author, ExternalConfiguration externalConfig) {

            // Keeps only the last path segment of the supplied name and rejects empty results as
            // well as the "." and ".." segments. This updates the parameter; the field of the same
            // name is assigned further down.
            videoFileName = Path.GetFileName(videoFileName);
            if (string.IsNullOrEmpty(videoFileName) || videoFileName == "." || videoFileName == "..") {
                throw new ArgumentException("Invalid video file name", "videoFileName");
            }

            // The course name is the file name without its last extension, so "intro.mp4" gives
            // "intro". It feeds the course directory, the default activity id and the default
            // title.
            CourseName = videoFileName.Substring(0, videoFileName.LastIndexOf('.'));

            IStreamingFileStore flowVideoResourceStore = ConfigurableImplementations.CreateFileStore(
                Integration.Implementation.GetConfigurationSetting("FilePathToFlowVideoResources"), "FilePathToFlowVideoResources");

            IStreamingFileStore courseStore = ConfigurableImplementations.CreateFileStore(
                externalConfig.Settings.FilePathToContentRoot, "FilePathToContentRoot");

            // The directory name comes from StreamingFileStoreHelper, checked against the content
            // root store. WebPath is the configured web root joined to that directory with a
            // slash.
            string courseDirectory = StreamingFileStoreHelper.GetDirectoryUseDateToAvoidConflict(courseStore, CourseName);
            WebPath = externalConfig.Settings.WebPathToContentRoot + "/" + courseDirectory ;

            courseContentFileStore = courseStore.CreateSubPathFileStore(courseDirectory);
            courseContentFileStore.CopyStream(videoFileName, new InputStream(videoStream));
            this.videoFileName = videoFileName;
            this.externalConfig = externalConfig;

            // The default activity id is the system homepage URL with trailing slashes trimmed,
            // plus "/videos/" and the course name, so only one slash sits at that join. An empty
            // activityId or name falls back to these defaults.
            string urlroot = Integration.Implementation.GetSystemHomepageUrl(externalConfig).TrimEnd(new Char[] { '/' }) + "/videos/" + CourseName;
            ActivityId = string.IsNullOrEmpty(activityId) ? urlroot : activityId;
            VideoName = string.IsNullOrEmpty(name) ? CourseName : name;
            VideoDesc = desc;
            VideoAuth = author;
           
            DeployConfigAndManifest(flowVideoResourceStore);
        }

        public String CourseName { get; set;}
        public String ActivityId { get; set; }
        public String VideoName { get; set; }
        public String VideoDesc { get; set; }
        public String VideoAuth { get; set; }
        public String WebPath { get; set; }

        public void DeployConfigAndManifest(IStreamingFileStore flowVideoResourceStore) {

            string ConfigStr;
            using (InputStream stream = flowVideoResourceStore.GetInputStream(CONFIG_JSON)) {
                ConfigStr = StreamUtil.ReadAsString(stream);
            }
            ConfigStr = injectStringReplacements(ConfigStr, false);
            using (InputStream stream = StreamUtil.GetStringAsStream(ConfigStr)) {
                courseContentFileStore.CopyStream(CONFIG_JSON, stream);
            }

            string ManifestStr;
            using (InputStream stream = flowVideoResourceStore.GetInputStream(SCORM_XML)) {
                ManifestStr = StreamUtil.ReadAsString(stream);
            }
            ManifestStr = injectStringReplacements(ManifestStr, true);
            using (InputStream stream = StreamUtil.GetStringAsStream(ManifestStr)) {
                courseContentFileStore.CopyStream(SCORM_XML, stream);
            }

        }

        /// <summary>
        /// Fills the five content placeholders with values escaped for the target format, then
        /// fills the launch URL, which is inserted unescaped. The launch URL is the absolute form
        /// of WebPathToFlowVideoFiles, resolved against the current HTTP request, followed by
        /// video.html and the URL-encoded WebPath. This step therefore needs HttpContext.Current to
        /// be set.
        /// </summary>
        private string injectStringReplacements(string updateString, bool escapeForXml) {
            updateString = updateString.Replace("[VIDEO_URL]", EscapeValue(WebPath +"/"+ videoFileName, escapeForXml));
            updateString = updateString.Replace("[ACTIVITY_ID]", EscapeValue(ActivityId, escapeForXml));
            updateString = updateString.Replace("[ACTIVITY_NAME]", EscapeValue(VideoName, escapeForXml));
            updateString = updateString.Replace("[ACTIVITY_DESCRIPTION]", EscapeValue(VideoDesc, escapeForXml));
            updateString = updateString.Replace("[VIDEO_AUTHOR]", EscapeValue(VideoAuth, escapeForXml));

            string launchURL = HttpUtilities.MakeUrlAbsolute(System.Web.HttpContext.Current.Request, Integration.Implementation.GetConfigurationSetting("WebPathToFlowVideoFiles")).AbsoluteUri;            
            launchURL += "video.html?path=" + System.Web.HttpUtility.UrlEncode(WebPath);
            updateString = updateString.Replace("[ACTIVITY_LAUNCH_URL]", launchURL);
            return updateString;
        }

        /// <summary>
        /// The XML manifest gets SecurityElement escaping of markup characters; the JSON config
        /// gets JavaScript string encoding.
        /// </summary>
        private static string EscapeValue(string value, bool escapeForXml) {
            return escapeForXml ? System.Security.SecurityElement.Escape(value) : System.Web.HttpUtility.JavaScriptStringEncode(value);
        }
    }
}
