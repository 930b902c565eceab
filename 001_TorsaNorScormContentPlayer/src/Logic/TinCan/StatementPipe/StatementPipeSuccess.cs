using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    /// <summary>
    /// Returned status meassage from the Statement Pipe utility, stating the success of the operation.
    /// </summary>
    public class StatementPipeSuccess
    {
        /// <summary>
        /// If the response was paginated, contains a link address to hit next to continue the response.
        /// </summary>
        public string MoreLink { get; set; }

        /// <summary>
        /// If Transfer succeeded, the date of the latest statement forwarded.
        /// </summary>
        public DateTime LastForwardedStatementDate { get; set; }

        /// <summary>
        /// Print out a string represenation of the success state.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A LastForwardedStatementDate that was never set prints as DateTime.MinValue.
            return String.Format("MoreLink: {0}, LastForwardedStatementDate: {1}", MoreLink, LastForwardedStatementDate);
        }
    }
}
