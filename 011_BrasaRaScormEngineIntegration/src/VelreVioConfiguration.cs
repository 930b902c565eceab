using TorsaNor.ScormContentPlayer.Logic;

namespace BrasaRa.ScormEngineIntegration 
{
    /// <summary>
    /// Contains BrasaRa specific configuration information
    /// </summary>
    public class VelreVioConfiguration : ExternalConfiguration
    {
        /// <summary>
        /// Delimiter string of name value parameters.
        /// </summary>
        public override char PARAM_DELIMITER
        {
            // Parameter pairs are split on this character, so a value containing '@' would break
            // parsing of the list.
            get { return '@'; }
        }

        /// <summary>
        /// Seperator between name and value of a given parameter.
        /// </summary>
        public override char NAME_VALUE_DELIMITER
        {
            // Each pair is split into name and value on this character; it must differ from
            // PARAM_DELIMITER.
            get { return '#'; }
        }

        /// <summary>
        /// Exposes the delimiter through a method for callers that want a getter instead of the
        /// property.
        /// </summary>
        public char getNAME_VALUE_DELIMITER()
        {
            return NAME_VALUE_DELIMITER;
        }

        public int OrganizationKey = 0;

        public bool DisconnectedFromLms = false;

        public bool InFrameNoNavNoToc = false;

        public string StartSco = string.Empty;

        /// <summary>
        /// Defines the database library to use for all connections and transactions 
        /// </summary>
        public string DatabaseLibrary = "default";

        public string VirtualPathToTrainingCourseFileAttachments = string.Empty;

    }
}
