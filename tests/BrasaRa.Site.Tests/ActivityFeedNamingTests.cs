/*
 * Checks that the network activity feed and the learner-home widget name the person an activity
 * log entry is about. It seeds a manager and two direct reports, writes one wish-list entry and
 * one plan-assignment entry, and renders the feed for two readers. Each feed is rendered by faking
 * HttpContext.Current with an encrypted reader id. It then reuses the last faked context, signs in
 * user 2 on it, and reads the widget's entries by reflection. The database setup must run before
 * anything is inserted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.Learner.API;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// Who the activity streams name: the network activity feed (Feeds/NetworkActivity.ashx) and the learner home's
    /// learning-activity widget (LearnerHome/LearningActivity) name the person each entry tells of, whoever reads them.
    /// </summary>
    public class ActivityFeedNamingTests
    {
        /// <summary>
        /// Builds HttpContext.Current from a request whose rss query value is the reader id,
        /// encrypted and then URL-encoded, and a response that writes into a StringWriter. It runs
        /// the feed handler and returns what the handler wrote. The context stays current
        /// afterwards, and the widget check below relies on that.
        /// </summary>
        private static string Feed(int readerId)
        {
            var output = new StringWriter();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Feeds/NetworkActivity.ashx", "rss=" + HttpUtility.UrlEncode(Encryption.Encrypt(readerId.ToString()))), new HttpResponse(output));
            new Feeds.NetworkActivity().ProcessRequest(HttpContext.Current);
            return output.ToString();
        }

        [Fact]
        public void FeedAndWidgetNameTheLearnerWhoAddedAndTheEmployeeWhoWasAssigned()
        {
            SiteDataTests.UseDatabase();
            using (var dc = Database.DataContext())
            {
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Maja", LastName = "Boss", EMail = "maja@example.test" });
                // Emil (2) and Ada (3) both have DirectManagerID 1, so Maja is the manager of
                // both.
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 2, FirstName = "Emil", LastName = "Staff", EMail = "emil@example.test", DirectManagerID = 1 });
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 3, FirstName = "Ada", LastName = "Staff", EMail = "ada@example.test", DirectManagerID = 1 });
                dc.SubmitChanges();
            }
            // as the learner's wish-list add and the manager's plan assignment log them
            new ActivityLog().AddLogEntry(2, 10, 2, ActivityLog.ActivityTypeID.AddSubscription, 2, "Ethics");
            // This entry is logged by user 1 about user 3, so the assertions below prove that the
            // text names Ada, the subject, rather than Maja, who made the change.
            new ActivityLog().AddLogEntry(1, 11, null, ActivityLog.ActivityTypeID.UserAssignedFreePlan, 3, "Onboarding");

            // Reader 1, the manager, must see both entries. Reader 2 must see Ada's assignment
            // named the same way, so the wording does not depend on who reads.
            string managers = Feed(1);
            Assert.Contains("Emil Staff added to the wish list Ethics", managers);
            Assert.Contains("Ada Staff was assigned the learning plan Onboarding", managers);
            Assert.Contains("Ada Staff was assigned the learning plan Onboarding", Feed(2));

            // Signs in identity "2" on the context that the last Feed(2) call left current, so the
            // widget is read as Emil.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("2", "Forms"), new string[0]);
            object widget = new LearnerHomeController().LearningActivity();
            // The action's result is read through a property named data, which must hold a List of
            // SharedActivityModel.Activity; otherwise the cast throws.
            var entries = (List<SharedActivityModel.Activity>)widget.GetType().GetProperty("data").GetValue(widget);
            // Single fails the test if the widget returns no plan-assignment entry or more than
            // one.
            SharedActivityModel.Activity assigned = entries.Single(a => a.ActivityType == (int)ActivityLog.ActivityTypeID.UserAssignedFreePlan);
            Assert.Equal("Ada Staff", assigned.UserName);
            Assert.Equal("Ada Staff was assigned the learning plan Onboarding", assigned.PlainText);
        }
    }
}
