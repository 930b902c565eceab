namespace TorsaNor.ScormContentPlayer.Logic.Caching
{
    /// <summary>
    /// To cache entries with value null
    /// </summary>    
    public class CacheEntry<TValue> where TValue : class
    {
        private TValue entry;

        /// <summary>
        /// A null entry records a cached "no value". This is different from having no CacheEntry at
        /// all.
        /// </summary>
        public CacheEntry(TValue entry)
        {
            this.entry = entry;
        }

        public TValue Entry
        {
            get { return entry; }
        }
    }
}
