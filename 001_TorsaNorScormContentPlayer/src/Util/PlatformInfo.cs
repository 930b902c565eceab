namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Describes the platform the engine runs on (.NET, pages served as .aspx).
    /// </summary>
    public static class PlatformInfo
    {
        public static string getName()
        {
            return ".NET";
        }

        /// <summary>
        /// The one-letter platform code used in delivery URLs ("r" marks a remote delivery page).
        /// </summary>
        public static string getCode()
        {
            return "n";
        }

        public static string getCosmeticPageExtension()
        {
            return ".aspx";
        }
    }
}
