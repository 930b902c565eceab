/*
 * Builds the change log page's HTML from two markdown files. The heading file is rendered
 * directly. In the change log file, each "## d-d-d" build heading is found and tagged with its
 * matching installation time. Sections for builds that appear only in a downloaded remote copy are
 * then added in front, each with a not-applied notice. Both files go through one Markdig pipeline,
 * and list items that start with a change kind are then rewritten into badge markup.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using Markdig;
using Markdig.Extensions.AutoIdentifiers;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;

namespace BrasaRa.ChangeLog
{
    public partial class Default : Page
    {
        /// <summary>
        /// Rendered HTML for the change log body and the heading, set in Page_Load.
        /// </summary>
        protected string ChangeLog;
        protected string Heading;

        protected void Page_Load(object sender, EventArgs e)
        {
            var pipelineBuilder = new MarkdownPipelineBuilder()
                .UseAdvancedExtensions().UseEmojiAndSmiley(true).UseBootstrap();
            // Removing the auto-identifier extension stops Markdig from adding generated id
            // attributes to headings.
            pipelineBuilder.Extensions.Remove(pipelineBuilder.Extensions.Find<AutoIdentifierExtension>());

            var pipeline = pipelineBuilder.Build();

            // :heart: is swapped before rendering so the emoji extension renders it as
            // :heartpulse:. Each Replace turns a rendered item that begins with "added - ",
            // "improved - " and so on into a badged item labelled with that change kind, and the
            // prefix text is removed.
            Heading = Markdown.ToHtml(
                    File.ReadAllText(Server.MapPath("~/changelog/heading.md")).Replace(":heart:",":heartpulse:"), pipeline)
                .Replace("<li>added - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-added\">added</em></div>")
                .Replace("<li>improved - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-improved\">improved</em></div>")
                .Replace("<li>removed - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-removed\">removed</em></div>")
                .Replace("<li>fixed - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-fixed\">fixed</em></div>")
                .Replace("<li>security - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-security\">security</em></div>");


            var localMarkdown = File.ReadAllText(Server.MapPath("~/changelog/changelog.md"));


            // If a step throws, localMarkdown keeps the value from the last step that finished, so
            // the local file still renders.
            try
            {
                var localBuildDates = getBuildDatesFromMarkdown(localMarkdown);

                localMarkdown = InjectInstallationDates(localMarkdown, localBuildDates);

                localMarkdown = InjectRemoteMarkdown(localMarkdown, localBuildDates);
            }
            catch
            {
            }

            // The generic "<li>" replacement must come last. It badges only the items still plain
            // after the specific prefixes were rewritten. If it ran first, those prefixes would no
            // longer match.
            ChangeLog = Markdown.ToHtml(localMarkdown.Replace(":heart:",":heartpulse:"), pipeline)
                .Replace("<li>added - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-added\">added</em></div>")
                .Replace("<li>improved - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-improved\">improved</em></div>")
                .Replace("<li>removed - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-removed\">removed</em></div>")
                .Replace("<li>fixed - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-fixed\">fixed</em></div>")
                .Replace("<li>security - ",
                    "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-security\">security</em></div>")
                .Replace("<li>", "<li class=\"badged\"><div class=\"change-label-container\"><em class=\"change-label change-generic\"><i class=\"glyphicon glyphicon-ok\"></i></em></div>");
        }


        /// <summary>
        /// Pairs the exact matched heading text, used for search and replace, with its parsed date.
        /// </summary>
        private class MarkdownBuildDate {
            public string Text;
            public DateTime Date;
        }

        private string InjectInstallationDates(string localMarkdown, System.Collections.Generic.List<MarkdownBuildDate> localBuildDates)
        {
            var installations = InstallationHistory.Get();

            foreach (var buildDate in localBuildDates)
            {
                // Picks the installation with the earliest build date on or after the heading's
                // date. With builds dated days 1, 7 and 10 installed, a heading dated day 5 gets
                // the day 7 installation.
                var installation = installations.OrderBy(i => i.buildDate.Date).FirstOrDefault(i => i.buildDate.Date >= buildDate.Date);
                
                if (installation != null)
                {
                    // Times use the current user's zone when CurrentUserID is above -1, and zone 0
                    // otherwise.
                    var tz = BrasaRa.DataObjects.User.CurrentUserID > -1 ? SSTimeZone.Get(BrasaRa.DataObjects.User.GetCurrentUser(true).TimeZoneID) : SSTimeZone.Get(0);
                    var installedLine = $"\n<small class=\"text-success\"><i class=\"fa fa-check\"></i> Installed {installation.installationDate.ToLocalTime(tz):yyyy-MM-dd h:mm tt} {tz.StandardAbbreviation}</small>";

                    // Replace rewrites every occurrence of the heading text and appends the
                    // installed line after each one.
                    localMarkdown = localMarkdown.Replace(buildDate.Text, buildDate.Text + " " + installedLine);
                }
            }
            
            return localMarkdown;
        }

        private string InjectRemoteMarkdown(string localMarkdown, System.Collections.Generic.List<MarkdownBuildDate> localBuildDates)
        {
            string markdown;
            try
            {
                var remoteAddress = @"http://edge.vendor.example/master/changelog/changelog.md";

                var client = new System.Net.WebClient();
                markdown = client.DownloadString(remoteAddress);
            }
            catch 
            {
                return localMarkdown;
            }
            
            if (string.IsNullOrWhiteSpace(markdown))
            {
                return localMarkdown;
            }

            // Escaping "<" makes any HTML in the downloaded text render as literal text.
            markdown = markdown.Replace("<", "&lt;");

            var remoteBuildDates = getBuildDatesFromMarkdown(markdown);


            var newContent = "";
            
            foreach (var buildDate in remoteBuildDates)
            {
                // A remote heading whose exact text has no local match counts as a build not yet
                // applied here.
                if (!localBuildDates.Any(localBuild => localBuild.Text == buildDate.Text))
                {
                    var indexOfRemoteNewBuildDate = markdown.IndexOf(buildDate.Text, StringComparison.Ordinal);

                    var remoteBuildDateAndNewer = markdown.Substring(indexOfRemoteNewBuildDate);

                    // The minus one ends the section one character before the next "\n## "
                    // heading, so that character and the newline are left out.
                    var indexOfMarkdownNextLine = remoteBuildDateAndNewer.IndexOf("\n## ", StringComparison.Ordinal)-1;

                    var newer = remoteBuildDateAndNewer.Substring(0, indexOfMarkdownNextLine)
                        .Replace(buildDate.Text, buildDate.Text + "\n<b class=\"text-danger\"><i class=\"fa fa-close\"></i> These changes have not been applied, contact <a href=\"mailto:support@vendor.example&subject=I want to update VelreVio\">support@vendor.example</a> if you want them.</b>");
                    
                    
                    // New sections are collected in remote order, and the whole set is placed
                    // ahead of the local log.
                    newContent = newContent + "\n " + newer + "\n ";
                }
            }

            if (string.IsNullOrWhiteSpace(newContent))
            {
                return localMarkdown;
            }

            return newContent + "\n" + localMarkdown;
        }

        private System.Collections.Generic.List<MarkdownBuildDate> getBuildDatesFromMarkdown(string markdown)
        {
            // Matches "##", optional whitespace and three dash-separated digit runs, as in "##
            // 12-3-45".
            Regex r = new Regex(@"##(\s)*(\d)+-(\d)+-(\d)+");

            var matches = r.Matches(markdown);

            var buildDates = new System.Collections.Generic.List<MarkdownBuildDate>();

            foreach (Match match in matches)
            {
                // Date is parsed from the match after "##" is removed and the rest is trimmed,
                // with a fixed fallback date passed to ToDateTime.
                buildDates.Add(new MarkdownBuildDate() { Text = match.Value, Date = match.Value.Replace("##", "").Trim().ToDateTime(new DateTime(1900, 1, 1)) });
            }

            return buildDates;
        }
    }
}
