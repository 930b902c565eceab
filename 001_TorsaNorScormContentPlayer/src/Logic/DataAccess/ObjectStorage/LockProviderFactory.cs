/*
 * Static factory for ILockProvider whose only method throws NotImplementedException without
 * returning a provider.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    class LockProviderFactory
    {
        public static ILockProvider getLockProvider()
        {
            throw new NotImplementedException("No lock provider implementation available");
        }
    }
}
