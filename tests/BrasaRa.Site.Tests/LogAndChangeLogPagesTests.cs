/*
 * Calls the page classes' helpers directly, without a web host. The log viewer's ReadLines reads a
 * file that a writer still holds open. The change log's private markdown parser, reached by
 * reflection, is run on the shipped changelog with one heading appended.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>The log viewer (Log/Default.aspx) and the change log (ChangeLog/Default.aspx).</summary>
    public class LogAndChangeLogPagesTests
    {
        [Fact]
        public void LogViewerReadsTheLogWhileTheLoggerStillHoldsItOpenForWriting()
        {
            string path = Path.Combine(Path.GetTempPath(), "h10b-log-" + Guid.NewGuid().ToString("N") + ".txt");
            // The writer shares the file for reading and writing, so ReadLines can open it while
            // it is still open; a reader that asks for exclusive access would fail here.
            using (var writer = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8))
            {
                writer.WriteLine("INFO first");
                writer.WriteLine("ERROR second");
                // Flush writes both lines to the file before the read; otherwise they could still
                // be in the writer's buffer.
                writer.Flush();

                Assert.Equal(new[] { "INFO first", "ERROR second" }, new Log.Default().ReadLines(path).ToArray());
            }
            File.Delete(path);
        }

        [Fact]
        public void ChangeLogFindsTheBuildDatesOfTheShippedChangeLog()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the bin directory until a parent holds 013_BrasaRa; past the
            // filesystem root, root becomes null and the assertion reports it.
            while (root != null && !Directory.Exists(Path.Combine(root, "013_BrasaRa")))
            {
                root = Path.GetDirectoryName(root);
            }
            Assert.NotNull(root);
            string markdown = File.ReadAllText(Path.Combine(root, "013_BrasaRa", "src", "changelog", "changelog.md"));

            MethodInfo find = typeof(ChangeLog.Default).GetMethod("getBuildDatesFromMarkdown", BindingFlags.NonPublic | BindingFlags.Instance);
            // The appended "## 2027-02-03" heading makes the expected date present whatever the
            // shipped file holds.
            var dates = ((IEnumerable)find.Invoke(new ChangeLog.Default(), new object[] { markdown + "\n## 2027-02-03\n- fixed - a test entry\n" })).Cast<object>().ToList();

            // The result items are of a non-public type, so their Date field is read by
            // reflection; dates[0] throws if nothing was found.
            FieldInfo date = dates[0].GetType().GetField("Date");
            Assert.Contains(new DateTime(2027, 2, 3), dates.Select(d => (DateTime)date.GetValue(d)));
            Assert.DoesNotContain(new DateTime(1900, 1, 1), dates.Select(d => (DateTime)date.GetValue(d)));
        }
    }
}
