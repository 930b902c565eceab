/*
 * Serves an RSS 2.0 feed of a user's future calendar events. ProcessRequest decrypts the "rss"
 * query value into a user ID and builds the feed through CreateTrainingEventsFeed. That method
 * fills its items from GetSyndicatedTrainingEvents, which turns each row of the first result table
 * into an item with times converted to a time zone. When the ID is invalid, the response contains
 * only the XML declaration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.ServiceModel.Syndication;
using System.Xml;
using BrasaRa.DataObjects;

namespace BrasaRa.Feeds
{
    /// <summary>
    /// RSS feed of a user's upcoming training events.
    /// </summary>
    [System.Web.Services.WebService(Namespace = "http://tempuri.org/")]
    [System.Web.Services.WebServiceBinding(ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1)]
    public class TrainingEvents : System.Web.IHttpHandler
    {
        /// <summary>
        /// Supplies MinDate, the fallback used when an event's start or end time cannot be
        /// converted.
        /// </summary>
        protected SystemConfiguration config = new SystemConfiguration();

        /// <summary>
        /// Written ahead of the feed text in every response, including one with no feed.
        /// </summary>
        protected const string xmlIntro = "<?xml version=\"1.0\"?>";

        public void ProcessRequest(HttpContext context)
        {
          int userID;

          try
          {
            // An exception from decryption also gives -1, so a missing or unreadable token leads
            // to the empty response.
            userID = Encryption.Decrypt(context.Request.QueryString["rss"]).ToInt(-1);
          }
          catch (Exception)
          {
            userID = -1;
          }

          System.IO.StringWriter xmlString = new System.IO.StringWriter();
          // Zero or negative IDs skip feed building, so xmlString stays empty.
          if (userID > 0)
          {
            SyndicationFeed rssFeed = CreateTrainingEventsFeed(userID);
            rssFeed.Categories.Add(new SyndicationCategory("VelreVio"));
            // The self link reuses the raw encrypted token, so following it returns this same
            // user's feed.
            rssFeed.Links.Add(SyndicationLink.CreateSelfLink(new Uri(string.Format("{0}/Feeds/TrainingEvents.ashx?rss={1}", Paths.ApplicationUrl(), context.Request.QueryString["rss"]))));

            Rss20FeedFormatter formatter = new Rss20FeedFormatter(rssFeed);
            formatter.WriteTo(new XmlTextWriter(xmlString));
          }
          // The content type is set even when the body is only the XML declaration.
          context.Response.ContentType = "application/rss+xml";
          context.Response.Write(xmlIntro + xmlString);
        }

        protected SyndicationFeed CreateTrainingEventsFeed(int userID)
        {
          var syndicationItemList = GetSyndicatedTrainingEvents(userID);

          SyndicationFeed rssFeed = new SyndicationFeed("VelreVio Training Events RSS Feed",
                                                        "List of future training events on the VelreVio calendar.",
                                                        new Uri(string.Format("{0}/SelfServiceCenter.aspx?start=TE", Paths.ApplicationUrl())),
                                                        syndicationItemList)
                                                        {
                                                          ImageUrl = new Uri(string.Format("{0}/Legacy/images/US48.png", Paths.ApplicationUrl())),
                                                        };
          return rssFeed;
        }

        protected List<SyndicationItem> GetSyndicatedTrainingEvents(int userID)
        {
          var syndicationItemList = new List<SyndicationItem>();

          var rosterEvents = new CalendarEvents();
          var eventsDataSet = rosterEvents.RetrieveFutureDetailsForUser(userID, -1);

          // With no tables the list stays empty, and the feed is built with no items.
          if (eventsDataSet.Tables.Count > 0)
          {
            var timeZone = SSTimeZone.Get(0);
            var currentUserTimeZoneID = -1;
            var user = User.Get(userID, true);
            if( user.Retrieved )
            {
              currentUserTimeZoneID = user.TimeZoneID;
              timeZone = SSTimeZone.Get(currentUserTimeZoneID);
            }

            foreach (DataRow row in eventsDataSet.Tables[0].Rows)
            {
              if (currentUserTimeZoneID == -1)
              {
                timeZone = SSTimeZone.Get(row["TimeZoneID"].ToInt(0));
              }

              var startTime = row["StartTime"].ToDateTime(config.MinDate);
              var endTime = row["EndTime"].ToDateTime(config.MinDate);

              var link = new Uri(string.Format("{0}/Learner/Event?id={1}", Paths.ApplicationUrl(), row["CalendarEventID"]));
              var item = new SyndicationItem();

              item.Title = SyndicationContent.CreatePlaintextContent(row["Title"].ToString());
              item.Links.Add(SyndicationLink.CreateAlternateLink(link));

              // {3:f} prints the start as a full date with short time, and {4:t} prints only the
              // end's short time, followed by the zone's display name.
              var description = string.Format("{0}<br /><ul><li>Office Location: {1}</li><li>Event Coordinator: {2}</li><li>Time: {3:f} ~ {4:t} {5}", row["Description"], row["OfficeLocation"], row["LabelForEventCoordinator"], TimeZoneUtils.ToLocalTime(timeZone, startTime), TimeZoneUtils.ToLocalTime(timeZone, endTime), timeZone.DisplayName);

              if (string.IsNullOrEmpty(description))
              {
                description = "no description available.";
              }

              item.Summary = SyndicationContent.CreatePlaintextContent(description);

              item.Categories.Add(new SyndicationCategory("Training Event"));

              // DateEdited is taken as UTC with zero offset, and a missing value falls back to the
              // current UTC time.
              item.PublishDate = new DateTimeOffset(row["DateEdited"].ToDateTime(DateTime.UtcNow), new TimeSpan(0));
              // The item ID is the event link, so it follows the row's CalendarEventID.
              item.Id = link.ToString();
              syndicationItemList.Add(item);
            }
          }

          return syndicationItemList;
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request, so fields such as
        /// config are never shared between requests.
        /// </summary>
        public bool IsReusable { get { return false; } }
    }
}
