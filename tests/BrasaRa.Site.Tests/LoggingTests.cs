/*
 * Restarts the site's log4net setup with no log4net configuration and inspects what it leaves on
 * the root logger: one indenting rolling-file appender for Data/app.log.txt and one memory
 * appender. Messages go in through Velviro's Logger. The memory appender shows which messages pass
 * the level, and the file text shows how multi-line entries and entries naming a connection string
 * are written.
 */
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;
using Logger = Velviro.DataAccess.Logger;

namespace BrasaRa.Site.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void WithoutLog4NetConfigurationTheSiteLogsInfoToDataAppLogWithIndentedContinuationLines()
        {
            // Stop first clears a setup left by an earlier test; otherwise the Single() lookups
            // below could find duplicate appenders.
            App_Start.Logging.Stop();
            App_Start.Logging.Start();
            try
            {
                var root = ((Hierarchy)LogManager.GetRepository()).Root;
                var file = root.Appenders.OfType<App_Start.Log4NetIndentingRollingFileAppender>().Single();
                var memory = root.Appenders.OfType<MemoryAppender>().Single();
                Assert.EndsWith(Path.Combine("Data", "app.log.txt"), file.File.Replace('\\', Path.DirectorySeparatorChar));

                // Debug is below the default level, so it must not reach the memory appender.
                Logger.Debug("not at the default level");
                Logger.Info("first line\nsecond line");
                Logger.Info("ConnectionString=secret");

                var messages = memory.GetEvents().Select(e => e.RenderedMessage).ToList();
                Assert.DoesNotContain(messages, m => m.Contains("not at the default level"));
                Assert.Contains(messages, m => m.Contains("first line"));

                string path = file.File;
                // Closing flushes the appender and releases the file, so ReadAllText sees all of
                // it.
                file.Close();
                string text = File.ReadAllText(path);
                // Each entry's text follows "US: ", and each continuation line starts with the
                // appender's Indent.
                Assert.Contains("US: first line" + System.Environment.NewLine + App_Start.Log4NetIndentingRollingFileAppender.Indent + "second line", text);
                // Entries that mention a connection string are kept out of the file.
                Assert.DoesNotContain("secret", text);
            }
            finally
            {
                // Stop in finally keeps these appenders from outliving the test.
                App_Start.Logging.Stop();
            }
        }
    }
}
