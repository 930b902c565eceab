/*
 * Extends the data helper with a per-exception retry check and a way to invoke a method named by a
 * string.
 */
using System;

namespace TorsaNor.ScormContentPlayer.DataHelp {
    public interface IRetryableDataHelper : IDataHelper {

        bool ShouldRetry(Exception ex);

        Object Invoke(String method, params Object[] parameters);

    }
}
