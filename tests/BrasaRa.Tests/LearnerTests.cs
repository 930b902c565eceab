/*
 * Covers sign-in, course visibility by audience, the course resource links, a course-audience
 * import, completion and self-attestation, and course comments, all through learner controllers
 * and the data layer against the test database. Most tests build courses with the NewCourse
 * helper, which links each course to exactly one audience, then change those links directly where
 * a test needs a course that belongs to another audience or to none. Signing in after seeding
 * makes every controller call run as the learner under test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using BrasaRa.Learner.Models;
using BrasaRa.WebComponents;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class LearnerTests
    {
        public LearnerTests()
        {
            TestDatabase.Use();
        }

        /// <summary>
        /// Inserts an active e-learning course with a random number and a random commentator ID,
        /// then links it to the given audience in a second save, since the link needs the generated
        /// course ID. The comment tests use TrainingCourseCommentatorID as the ID of the course's
        /// comment thread.
        /// </summary>
        private static DataObjects.Entities.TrainingCourse NewCourse(string title, int audienceId, bool active = true)
        {
            using (var dc = Database.DataContext())
            {
                var course = new DataObjects.Entities.TrainingCourse
                {
                    Prefix = "T",
                    Number = new Random().Next(100, 999),
                    Title = title,
                    IsActive = active,
                    ELearningContent = true,
                    DateCreated = DateTime.UtcNow,
                    DateEdited = DateTime.UtcNow,
                    TrainingCourseCommentatorID = new Random().Next(1000, 100000)
                };
                dc.TrainingCourses.InsertOnSubmit(course);
                dc.SubmitChanges();
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = course.ID, AudienceID = audienceId });
                dc.SubmitChanges();
                return course;
            }
        }

        [Fact]
        public void SignInWithThePasswordStoredAndRefuseAWrongOne()
        {
            User user = Signed.NewUser("Sara");
            Signed.Out();
            // the forms ticket itself needs the ASP.NET host; the password check under it is the data layer's
            User signedIn = User.Login(user.eMail.ToUpper(), "secret-Sara");
            Assert.True(signedIn.Retrieved);
            Assert.Equal(user.ID, signedIn.ID);
            // The same password with one letter's case changed is expected to fail, so the
            // password check is case-sensitive.
            Assert.False(User.Login(user.eMail, "secret-sara").Retrieved);

            Signed.Out();
            // A wrong password is expected to fail with exactly the message LoginFailed.
            var failed = Assert.Throws<Exception>(() => Authentication.SignIn(user.eMail, "wrong"));
            Assert.Equal("LoginFailed", failed.Message);
            // Disabling the user must refuse even the right password, with a message that contains
            // UserDisabled.
            user.Disabled = true;
            user.Save();
            var ex = Assert.Throws<Exception>(() => Authentication.SignIn(user.eMail, "secret-Sara"));
            Assert.Contains("UserDisabled", ex.Message);
        }

        [Fact]
        public void LearnerListsAndSearchesOnlyTheCoursesOfTheirAudiences()
        {
            User learner = Signed.NewUser("Lena");
            int audienceId;
            using (var dc = Database.DataContext())
            {
                var audience = new AudienceRow { Name = "Nurses" };
                dc.Audiences.InsertOnSubmit(audience);
                dc.SubmitChanges();
                audienceId = audience.ID;
                dc.UserAudiences.InsertOnSubmit(new UserAudience { UserID = learner.ID, AudienceID = audienceId });
                dc.SubmitChanges();
            }
            // Four courses cover the cases: the learner's audience, audience -9999, an audience
            // the learner is not in, and an inactive course in the learner's own audience.
            var mine = NewCourse("Wound care basics", audienceId);
            var everyone = NewCourse("Fire safety", -9999);
            var others = NewCourse("Wound care for surgeons", audienceId + 1000);
            var inactive = NewCourse("Wound care retired", audienceId, active: false);
            Signed.In(learner);

            var none = new List<int>();
            // Empty filter lists and an empty search are expected to list the learner's own course
            // and the -9999 course, but not the other audience's course or the inactive one.
            LearnerCoursesModel all = new LearnerCoursesController().Get(none, none, none, none, none, "", "a", "asc", 40, 1);
            var ids = all.Courses.Select(c => c.ID).ToList();
            Assert.Contains(mine.ID, ids);
            Assert.Contains(everyone.ID, ids);
            Assert.DoesNotContain(others.ID, ids);
            Assert.DoesNotContain(inactive.ID, ids);

            // The search text occurs in three titles, yet only the active course in the learner's
            // audience is expected back.
            LearnerCoursesModel found = new LearnerCoursesController().Get(none, none, none, none, none, "Wound care", "a", "asc", 40, 1);
            Assert.Equal(new[] { mine.ID }, found.Courses.Select(c => c.ID).ToArray());
            // The audience filter is expected to show the learner's audience by its name.
            Assert.Contains(found.AudienceFilters, f => f.Id == audienceId && f.Text == "Nurses");
        }

        [Fact]
        public void ACoursesResourceLinkIsTheWholeAddressOfTheResourceViewer()
        {
            User learner = Signed.NewUser("Rosa");
            // The GUID suffix makes the title unique, so searching by it returns a single course.
            string title = "Glove sizes " + Guid.NewGuid().ToString("N");
            var course = NewCourse(title, -9999);
            int resourceId;
            using (var dc = Database.DataContext())
            {
                var resource = new ResourceRow
                {
                    GUID = Guid.NewGuid(), DisplayName = "Glove chart", Description = "", FileName = "", IsExternalLink = true, ExternalContentUrl = "https://example.test/gloves",
                    IsActive = true, IsVisibleInLearningSite = true, DateCreated = DateTime.UtcNow, DateUploaded = DateTime.UtcNow, DateUpdated = DateTime.UtcNow, DateEdited = DateTime.UtcNow
                };
                dc.Resources.InsertOnSubmit(resource);
                dc.SubmitChanges();
                dc.TrainingCourseResources.InsertOnSubmit(new TrainingCourseResource { TrainingCourseID = course.ID, ResourceID = resource.ID });
                dc.SubmitChanges();
                resourceId = resource.ID;
            }
            Signed.In(learner);

            var none = new List<int>();
            var listed = new LearnerCoursesController().Get(none, none, none, none, none, title, "a", "asc", 40, 1).Courses.Single();
            // The resource link is expected as an absolute address of the resource viewer,
            // carrying the resource ID as rid and the course ID as cid.
            Assert.Equal("http://127.0.0.1/Learner/ResourceViewer.aspx?rid=" + resourceId + "&cid=" + course.ID, listed.Resources.Single().Url);
        }

        [Fact]
        public void ACourseGivenToEveryoneByTheImportIsTheLearnersAndACourseWithNoAudienceIsNobodys()
        {
            // The import below runs for this administrator user.
            User admin = Signed.NewUser("Ines", null, "US Administrator");
            User learner = Signed.NewUser("Tove");
            var everyone = NewCourse("Evacuation drill", 0);
            var none = NewCourse("Unassigned", 0);
            using (var dc = Database.DataContext())
            {
                // Both courses lose every audience link, so any access to them must come from the
                // import.
                dc.TrainingCourseAudiences.DeleteAllOnSubmit(dc.TrainingCourseAudiences.Where(a => a.TrainingCourseID == everyone.ID || a.TrainingCourseID == none.ID));
                dc.SubmitChanges();
            }

            // the admin's data import gives the course to the audience named Everyone
            var import = new DataObjects.DBImport.CourseAudienceImport(admin.ID);
            import.LoadData(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("CourseID,Audience\r\n" + everyone.ID + ",Everyone\r\n")));
            import.ValidateData();
            // Validation must report no errors before ImportData is run.
            Assert.False(import.HasErrors);
            import.ImportData();

            Signed.In(learner);
            Assert.Equal("Evacuation drill", new LearnerCourseController().Get(everyone.ID).Title);
            // The course left with no audience is expected to be refused with exactly this
            // message.
            var refused = Assert.Throws<Exception>(() => new LearnerCourseController().Get(none.ID));
            Assert.Equal("Access denied to course due to assigned audiences", refused.Message);
        }

        [Fact]
        public void MarkedCompletedAndSelfAttestedCoursesAnswerAsCompletedForTheLearner()
        {
            User learner = Signed.NewUser("Mira");
            int audienceId;
            using (var dc = Database.DataContext())
            {
                var audience = new AudienceRow { Name = "Midwives" };
                dc.Audiences.InsertOnSubmit(audience);
                dc.SubmitChanges();
                audienceId = audience.ID;
                dc.UserAudiences.InsertOnSubmit(new UserAudience { UserID = learner.ID, AudienceID = audienceId });
                dc.SubmitChanges();
            }
            var marked = NewCourse("Safe lifting", audienceId);
            var attested = NewCourse("Hand hygiene", audienceId);
            Signed.In(learner);

            // both actions await the completion notices before they answer with the learner's course
            LearnerCourseModel completed = new LearnerCourseController().SetCourseAsCompleted(marked.ID).GetAwaiter().GetResult();
            Assert.True(completed.IsCourseCompletedSuccessfully);
            LearnerCourseModel selfAttested = new LearnerCourseController().SelfAttestCompletion(attested.ID).GetAwaiter().GetResult();
            Assert.True(selfAttested.IsCourseCompletedSuccessfully);
        }

        [Fact]
        public void CommentWaitsForApprovalThenShowsInTheCourseFeed()
        {
            User learner = Signed.NewUser("Cora");
            var course = NewCourse("Commented course", -9999);
            Signed.In(learner);
            var controller = new LearnerCourseCommentatorController();
            // The comment is posted under the course's commentator ID, which the reads below use
            // as well.
            controller.PostComment(new DataObjects.SharedModels.Model.ParamModel { ID = course.TrainingCourseCommentatorID.Value, Comment = "Very useful" });

            int commentator = course.TrainingCourseCommentatorID.Value;
            // The new comment is expected to stay out of the public feed until it is approved, and
            // to be listed once among the unapproved comments.
            Assert.DoesNotContain(controller.GetPublicComments(commentator).Comments, c => c.CommentText.StartsWith("Very useful"));
            var pending = controller.GetUnapprovedComments(commentator).Comments.Single(c => c.CommentText.StartsWith("Very useful"));

            // Approval is made by the comment's own ID, not by the commentator ID.
            controller.ApproveComment(new DataObjects.SharedModels.Model.ParamModel { ID = pending.ID });
            var published = controller.GetPublicComments(commentator).Comments.Single(c => c.ID == pending.ID);
            // The comment is flagged IsMine because the learner who posted it is the one reading
            // it.
            Assert.True(published.IsMine);
            Assert.Equal("Commented course", published.CourseTitle);

            controller.PostReply(new DataObjects.SharedModels.Model.ParamModel { ID = pending.ID, CourseCommentatorId = commentator, Comment = "Agreed" });
            // The test expects GetCommentReplies to return no replies right after PostReply.
            Assert.Empty(controller.GetCommentReplies(pending.ID));
        }

        [Fact]
        public void ACourseWithNoPendingCommentsHasNoNextPendingComments()
        {
            var course = NewCourse("Quiet course", -9999);
            Signed.In(Signed.NewUser("Quinn"));
            // A course with no comments is expected to give an empty Comments list, not null and
            // not an exception.
            Assert.Empty(new LearnerCourseCommentatorController().GetNextFiveUnapprovedComments(course.TrainingCourseCommentatorID.Value).Comments);
        }
    }
}
