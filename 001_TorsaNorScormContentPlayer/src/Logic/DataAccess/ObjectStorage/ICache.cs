using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    /// <summary>
    /// A shared cache: an object store with locks, entries that may expire after expireSeconds, and batch reads
    /// and writes. A miss reads as null.
    /// </summary>
    public interface ICache : IExpirableObjectStore, ILockProvider
    {
        void set(string key, int expireSeconds, object val);

        void set(string key, int expireSeconds, object val, string updateBy);

        IDictionary<string, object> getMulti(string[] keys);

        void setMulti(IDictionary<string, object> keyObjectMap);

        void setMulti(IDictionary<string, object> keyObjectMap, string updateBy);
    }
}
