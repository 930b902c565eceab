namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// One value cached on an external id (its scorm package id, its settings, ...). The value is
    /// forgotten once the id's fields change, so a changed id never answers with the old value.
    /// </summary>
    public class ExternalIdCache<T>
    {
        private readonly ExternalId owner;
        private T value;
        private bool hasValue;
        private int ownerFingerprint;

        public ExternalIdCache(ExternalId owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The cached value, or default(T) when there is none for the id's current fields.
        /// </summary>
        public T GetValue()
        {
            if (!hasValue || owner.GetHashCode() != ownerFingerprint)
            {
                return default(T);
            }
            return value;
        }

        public void CacheValue(T newValue)
        {
            value = newValue;
            ownerFingerprint = owner.GetHashCode();
            hasValue = true;
        }
    }
}
