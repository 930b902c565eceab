// Stand-in for the package WebApiThrottle (no registry here serves it): per-client request limits for Web API actions.
using System;

namespace WebApiThrottle
{
    /// <summary>
    /// Marks a controller or an action with its request limits. An action's attribute replaces its controller's;
    /// ThrottlingFilter enforces them. A limit of 0 means no limit for that period.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class EnableThrottlingAttribute : Attribute
    {
        public long PerSecond { get; set; }
        public long PerMinute { get; set; }
        public long PerHour { get; set; }
        public long PerDay { get; set; }
    }
}
