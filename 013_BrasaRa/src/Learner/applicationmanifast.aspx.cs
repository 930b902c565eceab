/*
 * Fills the values for a web app manifest: long and short names from SystemConfiguration, a start
 * URL under "learner", and a display mode.
 */
using System;
using System.Web.UI;
using BrasaRa.DataObjects;

namespace BrasaRa.Learner
{
    public partial class ManifestJson : Page
    {
        protected string Name;
        protected string ShortName;
        protected string StartUrl;
        protected string Display;

        protected void Page_Load(object sender, EventArgs e)
        {
            var config = new SystemConfiguration();
            Name = config.LearningSiteAppNameLong;
            ShortName = config.LearningSiteAppNameShort;
            StartUrl = Paths.ApplicationRootUrl(true) + "learner";
            // A true setting keeps the app in the browser; false runs it standalone.
            Display = config.LearningSiteAppLaunchInSafari ? "browser" : "standalone";
        }
    }
}
