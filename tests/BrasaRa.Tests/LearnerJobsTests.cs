/*
 * Exercises the learner's course, achievement, ad hoc completion, evaluation, onboarding game and
 * page administration controllers. Each test seeds rows through a DataContext, signs a user in
 * with Signed, and calls the controllers the way the site would. Many tests then sign in a second
 * user to check that the same call is refused. NewCourse is internal so that LearnerEventsTests
 * can reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using BrasaRa.Learner.Models;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class LearnerJobsTests
    {
        public LearnerJobsTests()
        {
            TestDatabase.Use();
        }

        /// <summary>
        /// Creates an active e-learning course linked to audience -9999, with an optional
        /// evaluation form id. The description holds a URL so link formatting can be checked. It is
        /// saved twice because the audience link needs course.ID.
        /// </summary>
        internal static DataObjects.Entities.TrainingCourse NewCourse(string title, int? evaluationFormId = null)
        {
            using (var dc = Database.DataContext())
            {
                var course = new DataObjects.Entities.TrainingCourse
                {
                    Prefix = "C",
                    Number = new Random().Next(100, 999),
                    Title = title,
                    Description = "Learn at https://example.test/more",
                    IsActive = true,
                    ELearningContent = true,
                    EvaluationFormID = evaluationFormId,
                    DateCreated = DateTime.UtcNow,
                    DateEdited = DateTime.UtcNow
                };
                dc.TrainingCourses.InsertOnSubmit(course);
                dc.SubmitChanges();
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = course.ID, AudienceID = -9999 });
                dc.SubmitChanges();
                return course;
            }
        }

        [Fact]
        public void LearnerOpensACourseWishListsItAndAttestsItsCompletion()
        {
            User learner = Signed.NewUser("Olga");
            var course = NewCourse("Data privacy", evaluationFormId: 7);
            Signed.In(learner);
            var controller = new LearnerCourseController();

            LearnerCourseModel opened = controller.Get(course.ID);
            Assert.Equal("Data privacy", opened.Title);
            // The plain URL in the description is rendered as an anchor.
            Assert.Contains("<a href=\"https://example.test/more\"", opened.DescriptionFormattedAsHtml);
            Assert.False(opened.IsWishListed);
            Assert.False(opened.IsCourseCompletedSuccessfully);

            controller.AddToWishList(course.ID);
            Assert.True(controller.Get(course.ID).IsWishListed);

            // SelfAttestCompletion is asynchronous. Wait blocks until it finishes, before the
            // course is read again.
            LearnerCourseModel.SelfAttestCompletion(course.ID).Wait();
            LearnerCourseModel done = controller.Get(course.ID);
            Assert.True(done.IsCourseCompletedSuccessfully);
            // Completing the course takes it off the wish list.
            Assert.False(done.IsWishListed);
            // a course with an evaluation form asks for the learner's evaluation once completed
            Assert.NotNull(done.EvaluationSubmissionTodo);

            // The signed-in learner's transcript must list the course with status 101 after the
            // self-attestation.
            var transcript = new LearnerAchievementsController().Courses(0, 1, new List<int>(), "", "c", "desc", 2);
            Assert.Contains(transcript, c => c.Course.Id == course.ID && c.StatusId == 101);
        }

        [Fact]
        public void CourseOfAnotherAudienceIsRefused()
        {
            User learner = Signed.NewUser("Ivan");
            var course = NewCourse("Surgeons only");
            using (var dc = Database.DataContext())
            {
                // Every audience link of the course is replaced by one to audience 424242, which
                // the new learner was never given.
                dc.TrainingCourseAudiences.DeleteAllOnSubmit(dc.TrainingCourseAudiences.Where(a => a.TrainingCourseID == course.ID));
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = course.ID, AudienceID = 424242 });
                dc.SubmitChanges();
            }
            Signed.In(learner);
            // The refusal message mentions audiences, and an unknown course id throws as well.
            var ex = Assert.Throws<Exception>(() => new LearnerCourseController().Get(course.ID));
            Assert.Contains("audiences", ex.Message);
            Assert.Throws<Exception>(() => new LearnerCourseController().Get(999999));
        }

        [Fact]
        public void AdhocCompletionIsRecordedWithItsCreditsAndShowsInCredits()
        {
            User learner = Signed.NewUser("Ada");
            int agencyId, creditId;
            using (var dc = Database.DataContext())
            {
                var agency = new RegulatoryAgencyRow { Name = "State Bar" };
                dc.RegulatoryAgencies.InsertOnSubmit(agency);
                // The agency is saved first so the credit can carry its AgencyID.
                dc.SubmitChanges();
                var credit = new RegulatoryAgencyCreditRow { AgencyID = agency.ID, Name = "Ethics", IsEligibleToAward = true };
                dc.RegulatoryAgencyCredits.InsertOnSubmit(credit);
                dc.SubmitChanges();
                agencyId = agency.ID;
                creditId = credit.ID;
            }
            Signed.In(learner);
            var controller = new LearnerAdhocCompletionController();
            // Get is called with id 0 and the agency's id. The learner may edit that agency's
            // credits.
            var model = controller.Get(0, new List<int> { agencyId });
            Assert.True(model.RegulatoryAgenciesForEditing.Single().EditPermission);
            model.Title = "Ethics seminar";
            model.DateAwarded = DateTime.UtcNow.Date.AddDays(-1);
            // 2.5 credits go on the agency's one credit. The same amount must come back from the
            // re-read and as SumParticipatory in the learner's credits.
            model.RegulatoryAgenciesForEditing.Single().Credits.Single().Amount = 2.5m;
            controller.Save(model);

            var list = new LearnerAdhocCompletionsController().Get().Completions;
            var saved = list.Single(c => c.Title == "Ethics seminar");
            // The saved completion records the learner who created it.
            Assert.Equal(learner.ID, saved.UserIdCreatedBy);
            var reread = controller.Get(saved.Id);
            Assert.Equal(2.5m, reread.RegulatoryAgenciesForEditing.Single().Credits.Single(c => c.CreditId == creditId).Amount);

            var credits = LearnerAchievementsModel.GetCredits(learner, "");
            Assert.Equal(2.5m, credits.Single(c => c.CreditID == creditId).SumParticipatory);

            // someone else may not delete it
            Signed.In(Signed.NewUser("Eve"));
            Assert.Throws<Exception>(() => controller.Delete(saved.Id));
            // The owner signs back in and deletes it, and the completion leaves the list.
            Signed.In(learner);
            controller.Delete(saved.Id);
            Assert.DoesNotContain(new LearnerAdhocCompletionsController().Get().Completions, c => c.Id == saved.Id);
        }

        [Fact]
        public void EvaluationIsShownOnlyToItsLearner()
        {
            User learner = Signed.NewUser("Evan");
            var course = NewCourse("Evaluated", evaluationFormId: 3);
            int id;
            using (var dc = Database.DataContext())
            {
                // The submission is inserted directly with rating 4, the course's only evaluation.
                var submission = new DataObjects.Entities.EvaluationSubmission { UserID = learner.ID, CourseID = course.ID, EvaluationFormID = 3, Date = DateTime.UtcNow, Rating = 4, Comments = "Good" };
                dc.EvaluationSubmissions.InsertOnSubmit(submission);
                dc.SubmitChanges();
                id = submission.ID;
            }
            Signed.In(learner);
            var seen = new LearnerEvaluationController().Get(id);
            Assert.Equal("Evaluated", seen.CourseTitle);
            Assert.Equal(4, seen.Rating);
            // One rating of 4 gives an average of 4.0.
            Assert.Equal(4.0, TrainingCourseRatings.RatingInfo.ForCourse(course.ID).AverageRating);

            Signed.In(Signed.NewUser("Mallory"));
            // Another learner asking for the same submission id gets an exception.
            Assert.Throws<Exception>(() => new LearnerEvaluationController().Get(id));
        }

        [Fact]
        public void OnboardingBadgesRaiseTheLevelAndTheAdminResetsTheGame()
        {
            User admin = Signed.NewUser("Adam", null, "US Administrator");
            Signed.In(admin);
            var config = new SystemConfiguration();
            // The game settings are configuration shared by the process. A start date one day back
            // is already past.
            config.LearnerOnboardingGameIsEnabled = true;
            config.LearnerOnboardingGameStartDate = DateTime.UtcNow.AddDays(-1);
            // {Level} in the alert text is replaced by the name of the level reached, giving
            // "Welcome to Explorer".
            config.LearnerOnboardingGameAlertMessage = "Welcome to {Level}";

            var game = new LearningSiteOnboarding();
            // The same badge awarded twice lifts the admin to Explorer.
            game.AddUserBadge(admin.ID, LearningSiteOnboarding.BadgeID.Wishlist5Points, DateTime.UtcNow);
            game.AddUserBadge(admin.ID, LearningSiteOnboarding.BadgeID.Wishlist5Points, DateTime.UtcNow);
            Assert.Equal("Explorer", game.GetCurrentGameLevelForUser(admin.ID).Name);
            Assert.Equal("Welcome to Explorer", User.Get(admin.ID, true).LearningSiteOnboardingGameAlert);

            var model = new LearnerAdminOnboardingGameController().Get();
            Assert.Equal("Explorer", model.CurrentLevel);
            // The admin's game view lists four badges.
            Assert.Equal(4, model.Badges.Count);

            // ResetMyGame acts on the signed-in admin, whose level drops back to Newcomer.
            new LearnerAdminOnboardingGameController().ResetMyGame();
            Assert.Equal("Newcomer", game.GetCurrentGameLevelForUser(admin.ID).Name);

            Signed.In(Signed.NewUser("Nora"));
            Assert.Throws<Exception>(() => new LearnerAdminOnboardingGameController().Get());
        }

        [Fact]
        public void AdminCreatesAPageFromTheDefaultActivatesItAndDeletesIt()
        {
            User admin = Signed.NewUser("Pia", null, "US Administrator");
            int defaultPageId;
            using (var dc = Database.DataContext())
            {
                // Reuses "Default Homepage" if it already exists in the shared database. Otherwise
                // it seeds one with a hero content row and one style.
                var page = dc.LearningSitePages.FirstOrDefault(p => p.Title == "Default Homepage");
                if (page == null)
                {
                    page = new LearningSitePage { Title = "Default Homepage", Active = true, DateModified = DateTime.UtcNow };
                    dc.LearningSitePages.InsertOnSubmit(page);
                    dc.SubmitChanges();
                    dc.LearningSitePageContents.InsertOnSubmit(new LearningSitePageContent { PageID = page.ID, Title = "Hero", Type = "hero", Position = 0, Content = "Hi" });
                    dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle { PageID = page.ID, Property = "AccentTextColor", Value = "#fff" });
                    dc.SubmitChanges();
                }
                defaultPageId = page.ID;
            }
            Signed.In(admin);
            var controller = new LearnerAdminPagesController();
            // CreatePage returns the new page's id. Its hero content and its style count must
            // match the default page's.
            int newPage = controller.CreatePage(defaultPageId, "Spring", "Spring campaign");
            using (var dc = Database.DataContext())
            {
                Assert.Equal(1, dc.LearningSitePageContents.Count(c => c.PageID == newPage && c.Type == "hero"));
                // the default's styles (the site's own default page, once a home page has been shown, holds more than one)
                Assert.Equal(dc.LearningSitePageStyles.Count(s => s.PageID == defaultPageId), dc.LearningSitePageStyles.Count(s => s.PageID == newPage));
            }
            // After activation the new page is the only active page.
            controller.SetActivePage(newPage);
            using (var dc = Database.DataContext())
            {
                Assert.True(dc.LearningSitePages.Single(p => p.ID == newPage).Active);
                Assert.Equal(1, dc.LearningSitePages.Count(p => p.Active));
            }
            Assert.Contains(new LearnerAdminPagesController().Get().Pages, p => p.Id == newPage);
            // The default is made active again before the new page is deleted, so the deleted page
            // is no longer the active one and the default stays active for later tests.
            controller.SetActivePage(defaultPageId);
            controller.DeletePage(newPage);
            using (var dc = Database.DataContext())
            {
                Assert.False(dc.LearningSitePages.Any(p => p.ID == newPage));
                // Deleting the page also removes its styles.
                Assert.False(dc.LearningSitePageStyles.Any(s => s.PageID == newPage));
            }
        }
    }
}
