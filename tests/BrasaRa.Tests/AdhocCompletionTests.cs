/*
 * Tests a learner's ad-hoc completions through the learner API controller and through the
 * data-import wizard. xUnit builds a new instance for every test, so the constructor runs
 * TestDatabase.Use before each one. The "database" collection keeps these tests from running in
 * parallel with others in that collection. Learners are created and signed in through Signed
 * before the controller is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using BrasaRa.Learner.Models;
using Xunit;

namespace BrasaRa.Tests
{
    /// <summary>A learner's ad-hoc (external) completions: the upload's answer and the award date.</summary>
    [Collection("database")]
    public class AdhocCompletionTests
    {
        public AdhocCompletionTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void UploadWithoutItsParametersAnswersTheErrorAsJson()
        {
            // (the answer {"OK":1} of a saved upload needs the site's host: the action's JavaScriptSerializer reads the site's configuration)
            User learner = Signed.NewUser("Uma");
            var config = new HttpConfiguration();
            // The route has no id segment, so the last two URL segments choose the controller and
            // the action.
            config.Routes.MapHttpRoute("learner", "learner/api/{controller}/{action}");
            // Naming the controller type loads its assembly, so Web API's controller lookup can
            // find it.
            typeof(LearnerAdhocCompletionController).ToString();
            Signed.In(learner);
            // Copies the signed-in user from the HTTP context onto the thread, so code that reads
            // the thread's principal sees the learner.
            Thread.CurrentPrincipal = HttpContext.Current.User;
            using (var client = new HttpClient(new HttpServer(config)))
            {
                // The empty body lacks the upload's parameters. The action answers 500 with a JSON
                // object that has an Error member.
                HttpResponseMessage answer = client.PostAsync("http://127.0.0.1/learner/api/LearnerAdhocCompletion/SaveWithFileUpload", new StringContent("")).Result;
                Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
                Assert.StartsWith("{\"Error\":", answer.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void AwardedOnFebruary2ShowsFebruary2InTheCreditsOfALearnerInEasternTime()
        {
            User learner = Signed.NewUser("Erin");
            learner.TimeZoneID = 1; // America/New_York
            learner.Save();
            int agencyId, creditId;
            // The agency is saved first so that agency.ID is set when the credit refers to it.
            using (var dc = Database.DataContext())
            {
                var agency = new RegulatoryAgencyRow { Name = "Eastern Bar" };
                dc.RegulatoryAgencies.InsertOnSubmit(agency);
                dc.SubmitChanges();
                var credit = new RegulatoryAgencyCreditRow { AgencyID = agency.ID, Name = "Eastern hours", IsEligibleToAward = true };
                dc.RegulatoryAgencyCredits.InsertOnSubmit(credit);
                dc.SubmitChanges();
                agencyId = agency.ID;
                creditId = credit.ID;
            }
            Signed.In(learner);
            var controller = new LearnerAdhocCompletionController();
            // Get with ID 0 gives an unsaved model for the listed agency. Its editing list holds
            // that agency with its single credit, which the Single calls below rely on.
            var model = controller.Get(0, new List<int> { agencyId });
            model.Title = "Saved seminar";
            model.DateAwarded = new DateTime(2025, 2, 2);
            model.RegulatoryAgenciesForEditing.Single().Credits.Single().Amount = 1;
            controller.Save(model);

            // the data-import wizard's ad-hoc completion of the same day
            var import = new AdhocCompletionImport(learner.ID);
            import.LoadData(new MemoryStream(Encoding.UTF8.GetBytes("UserEMail,Title,DateAwarded\r\n" + learner.eMail + ",Imported seminar,2025-02-02\r\n")));
            import.ValidateData();
            import.ImportData();
            // The import's rows carry no credits, so a credit is attached to the imported
            // completion directly, which makes it appear in the credit list next to the saved one.
            using (var dc = Database.DataContext())
            {
                int imported = dc.AdhocCompletions.Single(a => a.UserID == learner.ID && a.Title == "Imported seminar").ID;
                dc.AdhocCompletionCredits.InsertOnSubmit(new AdhocCompletionCredit { AdhocCompletionRowID = imported, CreditID = creditId, Amount = 1 });
                dc.SubmitChanges();
            }

            var awards = LearnerAchievementsModel.GetCredits(learner, "").Single(c => c.CreditID == creditId).CreditAwards;
            // Both awards must show the day that was entered. Treating midnight of that day as UTC
            // and converting it to Eastern time would show the day before.
            Assert.Equal(new[] { "Feb 2, 2025", "Feb 2, 2025" }, awards.Select(a => a.DateAwardedLocalized));
        }
    }
}
