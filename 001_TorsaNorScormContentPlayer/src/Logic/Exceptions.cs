using System;
using System.Data.Common;
using System.Linq;

namespace TorsaNor.ScormContentPlayer.Logic {
    /// <summary>
    /// Convenience exception for handling exceptions that result from an unhandled error in the processing of a request
    /// </summary>
    public class RuntimeErrorException : Exception {
        private static readonly Logging.ILogger Logger = Logging.LoggingFacade.GetLogger(typeof(RuntimeErrorException));

        /// <summary>
        /// Logs twice on every construction, even when never thrown. e must not be null, since
        /// e.Message is read while building the base message.
        /// </summary>
        public RuntimeErrorException(Exception e) : base("Unexpected error encountered: " + e.Message, e) {
            Logger.Error("RuntimeErrorException thrown", this);
            Logger.Error("  Inner exception stack trace", e);
        }
    }

    /// <summary>
    /// Convenience exception for handling exceptions that occur on an invalid attempt to run a state transition
    /// </summary>
    public class InvalidTransitionException : Exception
    {
        /// <summary>
        /// Example message: "Invalid State Transition: Idle -&gt; Running".
        /// </summary>
        public InvalidTransitionException(string source, string destination)
            : base(String.Format("Invalid State Transition: {0} -> {1}", source, destination))
        { }
    }

    public class UnsatisfiedDependencyException : ValueInvalidException {

        /// <summary>
        /// A public const is copied into calling assemblies at compile time, so they must be
        /// rebuilt if this text changes.
        /// </summary>
        public const string paramNotNullText = "Parameter can not be null";

        public UnsatisfiedDependencyException() : this(paramNotNullText) { }

        public UnsatisfiedDependencyException(string message) : base(message) { }

    }

    public class AmbiguousResultException : ValueInvalidException
    {
        public AmbiguousResultException(string message) : base(message) { }

    }
}
