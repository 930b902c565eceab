namespace BrasaRa.DataObjects
{
    /// <summary>Access to the data layer from the pages: the settings.</summary>
    public partial class DataFramework
    {
        private SystemConfiguration _configuration;

        public SystemConfiguration configuration
        {
            get { return _configuration ?? (_configuration = new SystemConfiguration()); }
        }
    }
}
