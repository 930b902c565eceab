using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Thrown to tell the caller that an expected case happened (e.g. a setting is not configured), which the
    /// caller catches to take another path.
    /// </summary>
    public class FlowControlException : ScormContentPlayerApplicationException
    {
        public FlowControlException(string message) : base(message)
        {
        }
    }
}
