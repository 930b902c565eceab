/*
 * Wraps one TinCan activity with its title, its description, and its per-language launch and
 * resource links. It is built either from an activity XML node or from a title, a launch link and
 * an activity id. StoreLaunchInfo writes those links into the activity's "LMS" profile document,
 * making each one absolute against the package web path, and then passes the launch links to
 * LaunchHelper. The document is read first and saved with its content hash, so a concurrent change
 * is detected and only logged.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class ActivityMetaData : MetaDataInstance
    {
        private TinCanActivity activity;
        private ActivityProvider provider;

        private LangDictionary launchLink;
        private LangDictionary resourceLink;

        static readonly ILogger Logger =
            LoggingFacade.GetLogger (typeof (ActivityMetaData));

        /// <summary>
        /// Title and Description come from the best language match in the activity definition. If
        /// there is no definition, both stay unset.
        /// </summary>
        public ActivityMetaData (XmlNode activityNode, ActivityProvider provider)
        {
            this.provider = provider;
            activity = new TinCanActivity (activityNode, provider);
            parseLaunchInfo (activityNode);

            if (activity.Definition != null)
            {
                ActivityDefinition definition = activity.Definition;
                Title = definition.Name.GetBestLanguageMatch ();
                Description = definition.Description.GetBestLanguageMatch ();
            }
        }

        /// <summary>
        /// The launch link is stored under the language key "und". The resource link stays null,
        /// and addLaunchInfo later skips it.
        /// </summary>
        public ActivityMetaData (string title, string launchLink, string activityId)
        {
            provider = new ActivityProvider ();
            activity = new TinCanActivity (activityId);
            if (launchLink != null)
            {
                this.launchLink = new LangDictionary ("und", launchLink);
            }

            Title = new LangString (title);

        }

        /// <summary>
        /// Throws when no launch link was given. If the stored profile already has a "launch"
        /// entry, the document is left untouched and only LaunchHelper runs.
        /// </summary>
        public void StoreLaunchInfo (TCAPIContext ctx, Package pkg)
        {
            if (launchLink == null)
            {
                throw new InvalidOperationException (
                    "StoreLaunchInfo should not be called on an activity with no launch information. "
                    + "PackageId: " + pkg.Id);
            }

            bool newDocumentCreated = false;
            string docHash = "";
            Dictionary<string, string> launchInfo;
            DocumentContext context = new ActivityProfileContext (activity.Id);
            Document launchDoc = null;
            // A missing profile document is not an error. A fresh document with id "LMS" and an
            // empty map is built instead and marked as new.
            try
            {
                launchDoc = ctx.TinCanImplementation.GetDocument (ctx, context,
                    "LMS");
                docHash = launchDoc.ContentHash;
                launchInfo = (Dictionary<string, string>)
                             launchDoc.GetJSONContent (typeof (LangDictionary));
            }
            catch (NotFoundException)
            {
                launchDoc = new Document ();
                launchDoc.Context = context;
                launchDoc.Id = "LMS";
                newDocumentCreated = true;
                launchInfo = new Dictionary<string, string> ();
            }

            if (!launchInfo.ContainsKey ("launch"))
            {
                addLaunchInfo ("launch", launchLink, ctx, pkg.WebPath,
                                launchInfo);
                addLaunchInfo ("resource", resourceLink, ctx, pkg.WebPath,
                    launchInfo);
                launchDoc.SetJSONContent (launchInfo);

                // A new document has no stored hash, so the save uses the hash of the content just
                // set.
                if (newDocumentCreated)
                {
                    docHash = launchDoc.ContentHash;
                }

                // A precondition failure is taken to mean another request already saved the
                // document, so it is logged and the method goes on.
                try
                {
                    ctx.TinCanImplementation.SaveDocument (ctx, launchDoc, docHash, false);
                }
                catch (PreconditionFailedException pfe)
                {
                    Logger.Warning ("Document failed to save because of concurrency rules; "
                                    + "document likely already exists so proceeding anyways.", pfe);
                }
            }

            LaunchHelper.StoreLaunchLinks (launchLink, pkg.Id, pkg.WebPath, ctx);
        }

        /// <summary>
        /// Merges launchLinks into the JSON string stored under launchType. The old entry is
        /// parsed, entries with the same language keys are replaced, the others are kept, and the
        /// result is written back as one JSON string. Does nothing for null or empty links.
        /// </summary>
        private void addLaunchInfo (string launchType, LangDictionary launchLinks, TCAPIContext ctx, string webPathToContent, Dictionary<string, string> activityLMSProfile)
        {
            if (launchLinks == null ||
                launchLinks.Count == 0)
            {
                return;
            }

            LangDictionary currentLaunchLinks;
            if (activityLMSProfile.ContainsKey (launchType)) {
                currentLaunchLinks
                    = (LangDictionary)
                      TinCanJsonConverter.Instance.DeserializeJSON (
                          activityLMSProfile [launchType], typeof (LangDictionary));
                activityLMSProfile.Remove (launchType);
            }
            else
            {
                currentLaunchLinks = new LangDictionary ();
            }
            string newLink;
            foreach (KeyValuePair<string, string> kvp in launchLinks)
            {
                // Links that start with "http" in any case are kept as they are. Others are joined
                // to the web path with exactly one slash, so "/content/p1" and "index.html" give
                // "/content/p1/index.html".
                if (kvp.Value.ToLowerInvariant().StartsWith ("http"))
                {
                    newLink = kvp.Value;
                }
                else
                {
                    newLink = webPathToContent +
                    (webPathToContent.EndsWith ("/") ? "" : "/") + kvp.Value;
                }

                if (currentLaunchLinks.ContainsKey (kvp.Key))
                {
                    currentLaunchLinks.Remove (kvp.Key);
                }
                currentLaunchLinks.Add (kvp.Key, newLink);
            }
            activityLMSProfile.Add (launchType,
                TinCanJsonConverter.Instance.SerializeToJSON (
                    currentLaunchLinks));
        }

        /// <summary>
        /// Reads all immediate "launch" and "resource" children of the node. After the XML
        /// constructor, both links are therefore set, though either may be empty.
        /// </summary>
        private void parseLaunchInfo (XmlNode activityNode)
        {
          launchLink = new LangDictionary (
          XmlFunctions.GetImmediateChildrenByName (activityNode, "launch"));
                            resourceLink = new LangDictionary (
                      XmlFunctions.GetImmediateChildrenByName (
                          activityNode, "resource"));
        }

        public TinCanActivity Activity
        {
            get
            {
                return activity;
            }
        }

        public LangDictionary LaunchLink
        {
            get
            {
                return launchLink;
            }
        }

        public LangDictionary ResourceLink
        {
            get
            {
                return resourceLink;
            }
        }
    }
}
