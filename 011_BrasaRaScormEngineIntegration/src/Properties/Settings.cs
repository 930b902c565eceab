namespace BrasaRa.Properties {
    /// <summary>
    /// Application settings of the LMS integration: the Training web service's address (web.config appSetting
    /// VelreVio_TrainingWS_Training, else the site's own WebServices/Training.asmx on this machine).
    /// </summary>
    internal sealed class Settings {
        private static readonly Settings defaultInstance = new Settings();

        public static Settings Default {
            get { return defaultInstance; }
        }

        public string VelreVio_TrainingWS_Training {
            get {
                return System.Configuration.ConfigurationManager.AppSettings["VelreVio_TrainingWS_Training"]
                    ?? "http://127.0.0.1/WebServices/Training.asmx";
            }
        }
    }
}
