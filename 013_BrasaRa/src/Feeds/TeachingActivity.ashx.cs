/*
 * Serves an RSS 2.0 feed of teaching activity for the user named by an encrypted rss token.
 * ProcessRequest decodes the token, and for an ID above zero CreateNetworkActivityFeed builds the
 * feed around the items from GetSyndicatedNetworkActivity. The result is written after a fixed XML
 * declaration. The activities come from TeachingActivities, filtered by the user's Teaching_Hide
 * preferences and preferred office location. An invalid token yields a response that holds only
 * the declaration.
 */
using System;
using System.Data;
using System.IO;
using System.ServiceModel.Syndication;
using System.Web;
using System.Web.Services;
using System.Xml;
using BrasaRa.DataObjects;

namespace BrasaRa.Feeds
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class TeachingActivity : IHttpHandler
    {
        protected const string xmlIntro = "<?xml version=\"1.0\"?>";
        /// <summary>
        /// Computed once per instance at construction. Since IsReusable is false, that means once
        /// per request.
        /// </summary>
        protected string UrlToVelreVio = Paths.ApplicationUrl();

        /// <summary>
        /// {0} receives the picture URL chosen by GetPictureHtml, and the image is shown 48 pixels
        /// wide.
        /// </summary>
        protected const string imgFormatString = "<img src='{0}' style='width: 48px; border-style: none;' alt='Profile picture' />";
        /// <summary>
        /// Relative path that is appended to the application URL when no profile picture applies.
        /// </summary>
        protected const string imgAnonymousUser = "/Legacy/images/graduate48.gif";

        public void ProcessRequest(HttpContext context)
        {
            //Get UserID from the RSS token.
            int userID;
            // Any exception from decrypting or converting the token leaves userID at -1, so feed
            // creation is skipped.
            try
            {
                userID = ExtensionMethods.ToInt(Encryption.Decrypt(context.Request.QueryString["rss"]), -1);
            }
            catch (Exception)
            {
                userID = -1;
            }

            var stringWriter = new StringWriter();

            // A zero or negative ID leaves stringWriter empty, so only the XML declaration is
            // sent.
            if (userID > 0)
            {
                SyndicationFeed feed = CreateNetworkActivityFeed(userID);
                feed.Categories.Add(new SyndicationCategory("VelreVio"));
                // The self link carries the raw rss query value, so the feed points back to the
                // same tokenized URL.
                feed.Links.Add(SyndicationLink.CreateSelfLink(new Uri($"{Paths.ApplicationUrl()}/Feeds/TeachingActivity.ashx?rss={context.Request.QueryString["rss"]}")));

                var writer = new Rss20FeedFormatter(feed);
                writer.WriteTo(new XmlTextWriter(stringWriter));
            }

            context.Response.ContentType = "application/rss+xml";
            context.Response.Write(xmlIntro + stringWriter);
        }

        protected SyndicationFeed CreateNetworkActivityFeed(int userID)
        {
            var items = GetSyndicatedNetworkActivity(userID);
            var feed = new SyndicationFeed("VelreVio Learning Opportunities RSS Feed", "List of recent teaching activity in VelreVio.", new Uri($"{Paths.ApplicationUrl()}/SelfServiceCenter.aspx?start=TA"), items)
            {
                ImageUrl = new Uri($"{Paths.ApplicationUrl()}/Legacy/images/US48.png")
            };

            return feed;
        }

        protected System.Collections.Generic.List<SyndicationItem> GetSyndicatedNetworkActivity(int userID)
        {
            var items = new System.Collections.Generic.List<SyndicationItem>();
            var currentUser = User.Get(userID, true);

            // A user that is not retrieved yields the empty list, which gives a feed with no
            // items.
            if (currentUser.Retrieved)
            {
                var networkActivities = new TeachingActivities(DataObjects.Activities.LINK_TYPES.Learner);
                // Each Teaching_Hide preference is negated into an include flag; for example,
                // Teaching_HideTagUpdates set to false sends true. The user's preferred office
                // location ID is passed as well, and 10000 follows the starting value 1.
                var activities = networkActivities.RetrieveActivities(userID, true, 1, 10000, null, false,
                    !currentUser.Teaching_HideCourseCreations
                    , !currentUser.Teaching_HideCourseUpdates
                    , !currentUser.Teaching_HideEventCreations, !currentUser.Teaching_HideEventUpdates
                    , !currentUser.Teaching_HideLearningPlanCreations, !currentUser.Teaching_HideLearningPlanUpdates
                    , !currentUser.Teaching_HideTagCreations, !currentUser.Teaching_HideTagUpdates
                    , !currentUser.Teaching_HideResourceUploads
                    , currentUser.PreferredOfficeLocationID, 0);
                // Only the rows of the first table become feed items.
                if (activities.Tables.Count > 0)
                {
                    foreach (DataRow activity in activities.Tables[0].Rows)
                    {
                        int activityType = activity["ActivityType"].ToInt();
                        int id = activity["ObjectID"].ToInt();
                        bool isAnonymous = activity["Social_IsAnonymous"].ToBool();
                        string fValues = activity["FormatValues"].ToString();
                        // The formatted HTML becomes the summary and plainText becomes the title;
                        // the location and privilege outputs are discarded.
                        string html = networkActivities.GetFormattedMessage(out int? visibleToLocationID, out string privilegeTokenSchedule, out string plainText, activityType, userID, id, formatValues: fValues, isAnonymous: isAnonymous, returnUserInfo: "*", timeZone: currentUser.ssTimeZone);
                        int postingUserID = activity["UserID"].ToInt();

                        DateTime postedDate;
                        try
                        {
                            // A DBNull value, or any value that is not a DateTime, makes the cast
                            // throw, and the item then takes the current UTC time.
                            postedDate = (DateTime)activity["ActivityTime"];
                        }
                        catch (Exception)
                        {
                            postedDate = DateTime.UtcNow;
                        }
                        // The ID joins the type, the timestamp to the millisecond, the poster and
                        // the object without separators. For example, type 3, poster 8 and object
                        // 21 give 3, then 17 timestamp digits, then 821. The zero offset treats
                        // the stored time as UTC.
                        items.Add(new SyndicationItem()
                        {
                            Id = $"{activityType}{postedDate:yyyyMMddHHmmssfff}{postingUserID}{id}",
                            Title = SyndicationContent.CreateHtmlContent(HttpUtility.HtmlDecode(plainText)),
                            Summary = SyndicationContent.CreateHtmlContent(html),
                            PublishDate = new DateTimeOffset(postedDate, new TimeSpan(0, 0, 0))

                        });
                    }
                }
            }
            return items;
        }

        public bool IsReusable
        {
            get
            {
                // False gives each request its own handler instance.
                return false;
            }
        }

        protected string GetPictureHtml(string networkAlias, bool userIsAnonymous)
        {
            // Anonymous users always get the default image. Other users get their profile picture
            // URL when the alias lookup succeeds and the URL is non-empty.
            string imgPath = $"{Paths.ApplicationUrl()}{imgAnonymousUser}";
            if (!userIsAnonymous)
            {
                string imgProfilePath = null;
                var user = new User(new User.UserArguments { NetworkAlias = networkAlias });
                if (user.Retrieved)
                {
                    imgProfilePath = user.GetCurrentPictureURL();
                }
                if (!String.IsNullOrEmpty(imgProfilePath))
                {
                    imgPath = imgProfilePath;
                }
            }
            return String.Format(imgFormatString, imgPath);
        }

        /// <summary>
        /// Two slots on one row: {0} on the left and {1} in bold beside it.
        /// </summary>
        protected string messageTableFormat = @"
<table cellpadding=""3"" cellspacing=""0"" border=""0"">
    <tr valign=""top"">
        <td>{0}</td>
        <td><b>{1}</b></td>
    </tr>

</table>
";
    }
}
