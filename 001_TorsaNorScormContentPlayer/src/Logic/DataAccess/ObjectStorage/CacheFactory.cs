/*
 * Factory for ICache whose only accessor always throws NotImplementedException, so no cache
 * instance can be obtained here.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    public static class CacheFactory
    {
        public static ICache getInstance()
        {
            throw new NotImplementedException("Cache is only implemented for Cloud.");
        }
    }
}
