/*
 * Serves an RSS 2.0 feed of the training courses returned for the user named by an encrypted rss
 * token. ProcessRequest decodes the token and, for an ID above zero, builds the feed through
 * CreateTrainingCoursesFeed and GetSyndicatedTrainingCourses. It then writes the feed after a
 * fixed XML declaration. Each course row becomes a plain-text item linked to its learner course
 * page, and that link also serves as the item ID.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Xml;
using System.ServiceModel.Syndication;
using System.Collections.Generic;

using BrasaRa.DataObjects;

namespace BrasaRa.Feeds
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class TrainingCourses : IHttpHandler
    {
        protected const string xmlIntro = "<?xml version=\"1.0\"?>";

        public void ProcessRequest(HttpContext context)
        {
            //Get UserID from the RSS token.
            int userID;
            try
            {
                // Any exception while decrypting or converting the token leaves userID at -1.
                userID = ExtensionMethods.ToInt(Encryption.Decrypt(context.Request.QueryString["rss"]), -1);
            }
            catch (Exception)
            {
                userID = -1;
            }

            var stringWriter = new StringWriter();

            // A zero or negative ID skips the feed, so the body is only the XML declaration.
            if (userID > 0)
            {
                SyndicationFeed feed = CreateTrainingCoursesFeed(userID);
                feed.Categories.Add(new SyndicationCategory("VelreVio"));
                // The self link repeats the raw rss query value so the feed points back to its own
                // tokenized URL.
                feed.Links.Add(SyndicationLink.CreateSelfLink(new Uri(string.Format("{0}/Feeds/TrainingCourses.ashx?rss={1}", Paths.ApplicationUrl(), context.Request.QueryString["rss"]))));

                var writer = new Rss20FeedFormatter(feed);
                writer.WriteTo(new XmlTextWriter(stringWriter));
            }

            context.Response.ContentType = "application/rss+xml";
            context.Response.Write(xmlIntro + stringWriter);

        }

        protected static SyndicationFeed CreateTrainingCoursesFeed(int userID)
        {
            List<SyndicationItem> items = GetSyndicatedTrainingCourses(userID);

            var feed = new SyndicationFeed("VelreVio Training Courses RSS Feed", "List of training courses in the VelreVio catalog.", new Uri(string.Format("{0}/SelfServiceCenter.aspx?start=CC", Paths.ApplicationUrl())), items)
            {
                ImageUrl = new Uri(string.Format("{0}/Legacy/images/US48.png", Paths.ApplicationUrl()))
            };

            return feed;
        }

        protected static List<SyndicationItem> GetSyndicatedTrainingCourses(int userID)
        {
            List<SyndicationItem> items = new List<SyndicationItem>();

            //Retrieve the training courses for the user.
            DataSet trainingCourses = new DataObjects.TrainingCourses().RetrieveForUserID(userID);

            if (trainingCourses.Tables.Count > 0)
            {
                // Rows are read through the table's DefaultView, so the order and set of items
                // follow that view.
                foreach (DataRowView anItem in trainingCourses.Tables[0].DefaultView)
                {
                    // Course ID 15 yields the application URL followed by /Learner/courses/15. The
                    // same string becomes the item ID, so each course ID maps to one stable item
                    // ID.
                    var trainingCourseLink = new Uri(string.Format("{0}/Learner/courses/{1}", Paths.ApplicationUrl(), anItem["ID"]));
                    var itemFeed = new SyndicationItem();
                    itemFeed.Title = SyndicationContent.CreatePlaintextContent(anItem["FullName"].ToString());
                    itemFeed.Links.Add(SyndicationLink.CreateAlternateLink(trainingCourseLink));
                    string description = anItem["Description"].ToString();
                    // A DBNull description converts to an empty string, so missing and blank
                    // descriptions both get the fallback text.
                    if (string.IsNullOrEmpty(description)) description = "no description available.";
                    itemFeed.Summary = SyndicationContent.CreatePlaintextContent(description);
                    itemFeed.Categories.Add(new SyndicationCategory("Training Course"));
                    // ToDateTime receives the current UTC time as its fallback value, and the
                    // result is given a zero offset.
                    itemFeed.PublishDate = new DateTimeOffset(anItem["DateEdited"].ToDateTime(DateTime.UtcNow), new TimeSpan(0, 0, 0));
                    itemFeed.Id = trainingCourseLink.ToString();
                    items.Add(itemFeed);
                }
            }

            return items;
        }

        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a fresh handler for each request.
                return false;
            }
        }
    }
}
