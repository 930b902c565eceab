/*
 * Two exception types that only pass a message and an optional cause to Exception.
 * ForbiddenException derives from UnauthorizedException, so handlers that catch
 * UnauthorizedException also catch it.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// The cause becomes InnerException, which keeps the original error and its stack trace.
        /// </summary>
        public UnauthorizedException(string msg, Exception cause)
            : base(msg, cause)
        {
        }
    }

    public class ForbiddenException : UnauthorizedException
    {
        public ForbiddenException(string msg)
            : base(msg)
        {
        }

        public ForbiddenException(string msg, Exception cause)
            : base(msg, cause)
        {
        }
    }
}
