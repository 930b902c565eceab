/*
 * Serves an RSS 2.0 feed of recent activity from a user's network. ProcessRequest turns the
 * encrypted rss query value into a user ID, and only an ID above zero leads to
 * CreateNetworkActivityFeed. That method wraps the items built by GetSyndicatedNetworkActivity in
 * a feed that has a self link back to this handler. GetSyndicatedNetworkActivity loads the user,
 * asks SocialActivities for activities filtered by that user's sharing preferences, and maps each
 * returned row to a syndication item. The serialized feed is written after a fixed XML
 * declaration; for an invalid token the body is that declaration alone.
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
    public class NetworkActivity : IHttpHandler
    {
        /// <summary>
        /// Prefixed to the response body in ProcessRequest, even when no feed is written.
        /// </summary>
        protected const string xmlIntro = "<?xml version=\"1.0\"?>";
        /// <summary>
        /// Handed to RetrieveActivities, alongside the starting value 1, when the feed's activities
        /// are fetched.
        /// </summary>
        protected const int MaxFeedItems = 5000;
        /// <summary>
        /// Filled from the global resource on every request. An instance field works here because
        /// IsReusable returns false, so no handler instance serves two requests.
        /// </summary>
        protected string RatingComments;

        /// <summary>
        /// Has two slots: {0} becomes a bold label cell and {1} the cell beside it.
        /// </summary>
        protected const string ratingCommentTableFormat = "<table cellpadding=\"3\" cellspacing=\"0\" border=\"0\"><tr valign=\"top\"><td><b>{0}:</b></td><td>{1}</td></tr></table>";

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
            // Any exception from decrypting or converting the token leaves userID at -1, so no
            // feed is built.
            try
            {
                userID = ExtensionMethods.ToInt(Encryption.Decrypt(context.Request.QueryString["rss"]), -1);
            }
            catch (Exception)
            {
                userID = -1;
            }

            RatingComments = DataUtils.GetGlobalResource("RatingComments");

            var stringWriter = new StringWriter();

            // A zero or negative ID skips feed creation and leaves stringWriter empty, so the
            // response is just the XML declaration.
            if (userID > 0)
            {
                SyndicationFeed feed = CreateNetworkActivityFeed(userID);
                feed.Categories.Add(new SyndicationCategory("VelreVio"));
                // The self link repeats the raw rss query value, so the feed points back to the
                // same tokenized URL.
                feed.Links.Add(SyndicationLink.CreateSelfLink(new Uri(Paths.ApplicationUrl() + "/Feeds/NetworkActivity.ashx?rss=" + context.Request.QueryString["rss"])));

                var writer = new Rss20FeedFormatter(feed);
                // Serializes the feed as RSS 2.0 into stringWriter, which is read when the
                // response is written.
                writer.WriteTo(new XmlTextWriter(stringWriter));
            }

            context.Response.ContentType = "application/rss+xml";
            context.Response.Write(xmlIntro + stringWriter);
        }

        protected SyndicationFeed CreateNetworkActivityFeed(int userID)
        {
            var items = GetSyndicatedNetworkActivity(userID);
            var feed = new SyndicationFeed("VelreVio Learning Activity RSS Feed", "List of recent learning activity in VelreVio.", new Uri(Paths.ApplicationUrl() + "/SelfServiceCenter.aspx?start=NA"), items)
            {
                ImageUrl = new Uri(Paths.ApplicationUrl() + "/Legacy/images/US48.png")
            };

            return feed;
        }

        protected System.Collections.Generic.List<SyndicationItem> GetSyndicatedNetworkActivity(int userID)
        {
            var items = new System.Collections.Generic.List<SyndicationItem>();
            // If the user is not retrieved, the empty list is returned and the feed has no items.
            var currentUser = User.Get(userID, true);

            if (currentUser.Retrieved)
            {
                var networkActivities = new SocialActivities(DataObjects.Activities.LINK_TYPES.Learner);
                // Each Social_Hide preference is negated into an include flag. For example,
                // Social_HideNetworkWishLists set to true sends false, so wish-list activity is
                // turned off. Social_IncludeEveryone is passed as it is.
                var activities = networkActivities.RetrieveActivities(userID, true, 1, MaxFeedItems, null, false, -1,
                    currentUser.Social_IncludeEveryone, !currentUser.Social_HideNetworkWishLists,
                    !currentUser.Social_HideNetworkEventRegistrations, !currentUser.Social_HideNetworkEventAttendance,
                    !currentUser.Social_HideNetworkInstructorFeedback, !currentUser.Social_HideNetworkTrainingCourseFeedback,
                    !currentUser.Social_HideNetworkELearningViews, !currentUser.Social_HideNetworkELearningCompletions,
                    !currentUser.Social_HideNetworkAttachmentViews, !currentUser.Social_HideNetworkLearningPlanEnrollments,
                    !currentUser.Social_HideNetworkLearningPlanCompletions, false, 0);
                // The null-conditional check makes a null result behave like a DataSet with no
                // tables. Only the first table's rows are read.
                if (activities?.Tables.Count > 0)
                {
                    foreach (DataRow activity in activities.Tables[0].Rows)
                    {
                        int activityType = activity["ActivityType"].ToInt();
                        int id = activity["ObjectID"].ToInt();
                        bool isAnonymous = activity["Social_IsAnonymous"].ToBool();
                        string fValues = activity["FormatValues"].ToString();
                        // Only the HTML result and plainText are used; the location and privilege
                        // outputs are discarded.
                        string html = networkActivities.GetFormattedMessage(out int? visibleToLocationID, out string privilegeTokenSchedule, out string plainText, activityType, userID, id, formatValues: fValues, isAnonymous: isAnonymous, returnUserInfo: "*", timeZone: currentUser.ssTimeZone);
                        int postingUserID = activity["UserID"].ToInt();

                        DateTime postedDate;
                        try
                        {
                            // The cast throws for DBNull or for any value that is not a DateTime,
                            // and the item is then stamped with the current UTC time.
                            postedDate = (DateTime)activity["ActivityTime"];
                        }
                        catch (Exception)
                        {
                            postedDate = DateTime.UtcNow;
                        }
                        // The ID joins the activity type, the timestamp to the millisecond, the
                        // poster and the object, with no separators. For example, type 7, poster
                        // 42 and object 15 give 7, then the 17 timestamp digits, then 4215. The
                        // publish date gets a zero offset, so the stored time is treated as UTC.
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
                // False makes ASP.NET create a new handler for each request, so the per-request
                // RatingComments field is never shared.
                return false;
            }
        }

        protected string GetPictureHtml(string networkAlias, bool userIsAnonymous)
        {
            // Starts from the default image. It is replaced only for a non-anonymous user whose
            // lookup by network alias succeeds and returns a non-empty picture URL.
            string imgPath = Paths.ApplicationUrl() + imgAnonymousUser;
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
        /// Has four slots: {0} fills a left cell that spans all three rows, {1} is a bold first
        /// line, and {2} and {3} are the lines beneath it.
        /// </summary>
        protected string messageTableFormat = @"
<table cellpadding=""3"" cellspacing=""0"" border=""0"">
    <tr valign=""top"">
        <td rowspan=""3"">{0}</td>
        <td><b>{1}</b></td>
    </tr>
    <tr>
        <td>{2}</td>
    </tr>
    <tr>
        <td>{3}</td>
    </tr>
</table>
";
    }
}
