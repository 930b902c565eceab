namespace BrasaRa.DataObjects
{
    /// <summary>The number the learning site's cached pages and scripts carry; raising it makes browsers fetch them anew.</summary>
    public static class OutputCache
    {
        public static int LearningSiteCacheID
        {
            get { return new SystemConfiguration().GetSystemConfigurationValue("LearningSiteCacheID").ToInt(1); }
        }

        public static void UpdateLearningSiteCacheID()
        {
            var config = new SystemConfiguration();
            config.SetSystemConfigurationValue("LearningSiteCacheID", config.GetSystemConfigurationValue("LearningSiteCacheID").ToInt(1) + 1);
        }
    }
}
