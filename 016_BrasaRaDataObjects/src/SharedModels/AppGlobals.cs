using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Web;

namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>A link the learning site shows in its header.</summary>
    public class CustomLink
    {
        public string Label;
        public string URL;
        public bool OpenInNewTab;
    }

    /// <summary>
    /// What a single-page app host page (SPABasePage) hands its script: the site's paths, the custom header links and
    /// the text resources of the current culture. Each app (learner, manager, login, CLE) derives its own globals.
    /// </summary>
    public class AppGlobals
    {
        public const int CustomLinkCount = 5;

        public class AppPaths
        {
            /// <summary>The site's root as an absolute path with a closing slash, e.g. "/" or "/lms/".</summary>
            public string VelreVioRoot;
            public string ApplicationUrl;
        }

        public AppPaths Paths;
        public List<CustomLink> CustomLinks;

        /// <summary>The global text resources (App_GlobalResources/GlobalResources) of the current culture, by key.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Dictionary<string, string> Resources;

        public AppGlobals()
        {
            Paths = new AppPaths
            {
                VelreVioRoot = HttpContext.Current != null ? VirtualPathUtility.ToAbsolute("~/") : "/",
                ApplicationUrl = DataObjects.Paths.ApplicationUrl()
            };
            CustomLinks = GetCustomLinks();
            Resources = GetResources();
        }

        /// <summary>The header links set in the system configuration (LearningSiteLabelForHeaderLink1..5 and their URLs).</summary>
        protected virtual List<CustomLink> GetCustomLinks()
        {
            var system = new SystemConfiguration();
            var links = new List<CustomLink>();
            for (int i = 1; i <= CustomLinkCount; i++)
            {
                string label = system.GetSystemConfigurationValue($"LearningSiteLabelForHeaderLink{i}");
                string url = system.GetSystemConfigurationValue($"LearningSiteHrefForHeaderLink{i}");
                if (string.IsNullOrWhiteSpace(label) && string.IsNullOrWhiteSpace(url))
                {
                    continue;
                }
                bool newTab;
                bool.TryParse(system.GetSystemConfigurationValue($"OpenLearningSiteHeaderLink{i}InNewTab"), out newTab);
                links.Add(new CustomLink { Label = label, URL = url, OpenInNewTab = newTab });
            }
            return links;
        }

        private static Dictionary<string, string> GetResources()
        {
            var resources = new Dictionary<string, string>();
            ResourceSet set = null;
            try
            {
                var manager = new ResourceManager("Resources.GlobalResources", System.Reflection.Assembly.Load("App_GlobalResources"));
                set = manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            }
            catch (Exception)
            {
                // No compiled global resources (e.g. outside the site): the apps fall back to their keys.
            }
            if (set != null)
            {
                foreach (DictionaryEntry entry in set)
                {
                    resources[(string)entry.Key] = Convert.ToString(entry.Value);
                }
            }
            return resources;
        }
    }
}
