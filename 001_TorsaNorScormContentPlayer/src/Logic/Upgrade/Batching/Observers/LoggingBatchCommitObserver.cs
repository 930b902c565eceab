/*
 * Logs upgrade progress as batch commits are reported. Each notification adds its row count to a
 * running total. A log line is written when the progress identifier changes, or when more than ten
 * seconds have passed since the last log and rows have been processed. The line gives the table,
 * the running total, a one-decimal percentage of UpgradeFacilities' total row count, and that
 * total.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers
{
    public class LoggingBatchCommitObserver : IBatchCommitObserver
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LoggingBatchCommitObserver));

        private System.DateTime utcLastTimeProgressLogged;

        public LoggingBatchCommitObserver()
        {
            this.utcLastTimeProgressLogged = System.DateTime.UtcNow;
        }

        public long TotalRowsProcessed { get; private set; }

        private string lastProgressId;

        public void Notify(ProgressInfo progressInfo)
        {
            // The running total is added to before the throttling checks, so rows from
            // notifications that are not logged still count.
            TotalRowsProcessed += progressInfo.TotalRows;

            // for some degree of safeness, a switch to new progress table will reset the counter.
            bool newProgressTable = lastProgressId == null || !string.Equals(lastProgressId,
                                        progressInfo.ProgressIdentifier, System.StringComparison.OrdinalIgnoreCase);
            lastProgressId = progressInfo.ProgressIdentifier;

            // The time since the last log uses UTC. The time since the upgrade started compares
            // local DateTime.Now with LocalUpgradeStartTime.
            long secondsSinceLastLogging = DateUtil.GetDifferenceInSeconds(System.DateTime.UtcNow, this.utcLastTimeProgressLogged);
            long secondsSinceLocalProcessStarted = DateUtil.GetDifferenceInSeconds(System.DateTime.Now,
                UpgradeFacilities.Instance.LocalUpgradeStartTime);

            // We don't want to log too much, so we bail out early most of the time
            // but we do want to log often enough.
            if (!newProgressTable)
            {
                // Throttle: return quietly if ten seconds or less have passed, if the local start
                // time is not yet in the past, or if the total is not positive.
                if (secondsSinceLastLogging <= 10 || secondsSinceLocalProcessStarted <= 0 || TotalRowsProcessed <= 0)
                {
                    return;
                }
            }

            this.utcLastTimeProgressLogged = System.DateTime.UtcNow;

            long totalRowsToProcess = UpgradeFacilities.Instance.TotalRowsToProcess;
            // A total of zero to process is reported as 100% rather than dividing by zero.
            double overallProgress = totalRowsToProcess == 0 ? 1 : (double)TotalRowsProcessed / totalRowsToProcess;

            string progressMessage = "";
            // Worked example: 1234 of 10000 rows gives 0.1234, then 123 tenths, then "12.3%".
            // Values under ten tenths lose the leading zero, so 5 tenths prints ".5%".
            int tenthsOfPercent = (int)(1000d * overallProgress);
            progressMessage = tenthsOfPercent.ToString();
            progressMessage = progressMessage.Substring(0, progressMessage.Length - 1) + "." +
                              progressMessage.Substring(progressMessage.Length - 1, 1) + "%";
            Logger.InfoFormat("Processing table {0}, processed {1} ({2}) of {3} rows", progressInfo.TableName, TotalRowsProcessed, progressMessage, totalRowsToProcess);
        }
    }
}
