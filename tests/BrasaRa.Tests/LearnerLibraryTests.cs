/*
 * Exercises the learner side of the resource library against a test database: each test seeds rows
 * through a data context, signs a user in, then builds a learner model or controller and checks
 * what it returns. Seeding saves the resource row first, because the link rows for tags, courses,
 * audiences and departments need its generated ID, and those links go into a second save. Signing
 * in always comes after seeding, so the models under test run as the learner and not as whoever
 * seeded. Tests in the shared database collection run one after another under xUnit, so they don't
 * interleave on the same data.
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
    public class LearnerLibraryTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the database selection and the resources
        /// switch below are applied again before each test.
        /// </summary>
        public LearnerLibraryTests()
        {
            TestDatabase.Use();
            // the learning site's resource library is off by default: an admin turns it on
            new SystemConfiguration().isEnabledLearningSiteResources = true;
        }

        /// <summary>
        /// Seeds one video resource with a link in its description, one tag and one course that
        /// references it, then opens the resource as the learner and checks what the page shows.
        /// </summary>
        [Fact]
        public void LearnerOpensAResourceAndItsViewIsCounted()
        {
            User learner = Signed.NewUser("Rhea");
            var course = LearnerJobsTests.NewCourse("Lab safety");
            int resourceId, tagId;
            using (var dc = Database.DataContext())
            {
                // The tag is queued before the first save so that one SubmitChanges assigns IDs to
                // both the tag and the resource; the link rows further down need both IDs.
                var tag = new TagRow { Name = "Safety" };
                dc.Tags.InsertOnSubmit(tag);
                // IsVideo is what makes the model report the type "v" below, and the plain URL in
                // the description is what the HTML assertion expects to become a link.
                var resource = new ResourceRow
                {
                    GUID = Guid.NewGuid(), DisplayName = "Goggles video", Description = "See https://example.test/goggles",
                    FileName = "", ExternalContentUrl = "", IsActive = true, IsVisibleInLearningSite = true, IsVideo = true,
                    DateCreated = DateTime.UtcNow, DateUploaded = DateTime.UtcNow, DateUpdated = DateTime.UtcNow, DateEdited = DateTime.UtcNow
                };
                dc.Resources.InsertOnSubmit(resource);
                dc.SubmitChanges();
                // The tag link and the course link can only be built once the first save has
                // filled in resource.ID and tag.ID.
                dc.ResourceTags.InsertOnSubmit(new ResourceTag { ResourceRowID = resource.ID, TagID = tag.ID });
                dc.TrainingCourseResources.InsertOnSubmit(new TrainingCourseResource { TrainingCourseID = course.ID, ResourceID = resource.ID });
                dc.SubmitChanges();
                resourceId = resource.ID;
                tagId = tag.ID;
            }
            Signed.In(learner);

            // Building the model is the act of opening the resource, so the view count is read
            // only after this line.
            var opened = new LearnerResourceModel(resourceId);
            Assert.Equal("Goggles video", opened.DisplayName);
            Assert.Equal("v", opened.ResourceType);
            // The stored description is plain text; the formatted HTML must wrap the bare URL in
            // an anchor tag.
            Assert.Contains("<a href=\"https://example.test/goggles\"", opened.DescriptionFormattedAsHtml);
            Assert.False(opened.HasAttachment);
            // Single() fails on zero or on several entries, so the model must list exactly the one
            // course and the one tag linked above.
            Assert.Equal(course.ID, opened.Courses.Single().ID);
            Assert.Equal(tagId, opened.Tags.Single().ID);
            // nothing to open (no file, no link): the view is counted when the resource is shown
            Assert.Equal(1, ReadViews(resourceId));
            // The test expects exactly Exception for an ID with no resource row, because xUnit's
            // Assert.Throws does not accept a derived exception type.
            Assert.Throws<Exception>(() => new LearnerResourceModel(999999));
        }

        /// <summary>
        /// Reads the stored count back through the data-layer Resource object, so the check is
        /// independent of the learner model that did the counting.
        /// </summary>
        private static int ReadViews(int resourceId)
        {
            var resource = new Resource();
            resource.Retrieve(resourceId);
            return resource.ViewCount;
        }

        /// <summary>
        /// Inserts an active resource that is visible in the learning site and has a file name,
        /// linked to one audience and optionally to one department and one tag, and returns its new
        /// ID. The resource is saved alone first because every link row needs its generated ID; all
        /// links then go into one second save. Null department or tag simply skips that link.
        /// </summary>
        private static int NewResource(string name, int audienceId, int? departmentId = null, int? tagId = null)
        {
            using (var dc = Database.DataContext())
            {
                var resource = new ResourceRow
                {
                    GUID = Guid.NewGuid(), DisplayName = name, Description = "", FileName = "notes.pdf", ExternalContentUrl = "",
                    IsActive = true, IsVisibleInLearningSite = true,
                    DateCreated = DateTime.UtcNow, DateUploaded = DateTime.UtcNow, DateUpdated = DateTime.UtcNow, DateEdited = DateTime.UtcNow
                };
                dc.Resources.InsertOnSubmit(resource);
                dc.SubmitChanges();
                dc.ResourceAudiences.InsertOnSubmit(new ResourceAudience { ResourceRowID = resource.ID, AudienceID = audienceId });
                if (departmentId != null)
                {
                    dc.ResourceDepartments.InsertOnSubmit(new ResourceDepartment { ResourceRowID = resource.ID, DepartmentID = departmentId.Value });
                }
                if (tagId != null)
                {
                    dc.ResourceTags.InsertOnSubmit(new ResourceTag { ResourceRowID = resource.ID, TagID = tagId.Value });
                }
                dc.SubmitChanges();
                return resource.ID;
            }
        }

        /// <summary>
        /// Checks that the resource list shows only resources meant for the learner, with their
        /// sponsor and tag filters, and that a tag filter narrows the list.
        /// </summary>
        [Fact]
        public void LearnerListsAndFiltersTheResourcesMeantForThem()
        {
            User learner = Signed.NewUser("Uma");
            int sponsorId, tagId, otherTagId;
            using (var dc = Database.DataContext())
            {
                // The department doubles as the resource sponsor; its colour code is what the
                // sponsor filter is expected to carry through.
                var sponsor = new DepartmentRow { Name = "Hygiene office", ColorCode = "#00aa00" };
                var tag = new TagRow { Name = "Hygiene" };
                var other = new TagRow { Name = "Unrelated" };
                dc.Departments.InsertOnSubmit(sponsor);
                dc.Tags.InsertOnSubmit(tag);
                dc.Tags.InsertOnSubmit(other);
                dc.SubmitChanges();
                sponsorId = sponsor.ID;
                tagId = tag.ID;
                otherTagId = other.ID;
            }
            // Both resources share sponsor and tag and differ only in audience ID (-9999 against
            // 777777), so audience is the only thing that can keep one listed and the other
            // hidden.
            int shown = NewResource("Hand washing chart", -9999, sponsorId, tagId);
            int hidden = NewResource("Surgeons' checklist", 777777, sponsorId, tagId);
            Signed.In(learner);

            var model = new LearnerResourcesModel(null, null, null, "", "a", "asc", "d", 1, 50);
            var listed = model.Resources.Single(r => r.ResourceID == shown);
            Assert.Equal("Hygiene office", listed.Departments.Single().Name);
            Assert.DoesNotContain(model.Resources, r => r.ResourceID == hidden);
            // Sponsor filters are expected to carry the department's ID and its colour code
            // exactly as saved.
            Assert.Contains(model.SponsorFilters, f => f.Id == sponsorId && f.Color == "#00aa00");
            Assert.Contains(model.TagFilters, f => f.Id == tagId);

            // Passing a tag the resource lacks must remove it from the result, so a tag filter
            // narrows the list rather than widening it.
            var none = new LearnerResourcesModel(null, new List<int> { otherTagId }, null, "", "a", "asc", "d", 1, 50);
            Assert.DoesNotContain(none.Resources, r => r.ResourceID == shown);
        }

        /// <summary>
        /// Makes the learner a member of a new audience, gives that audience a resource, and checks
        /// the audience page, including a refused unknown ID.
        /// </summary>
        [Fact]
        public void AudiencePageShowsTheAudiencesResourcesAndRefusesAnUnknownOne()
        {
            User learner = Signed.NewUser("Vera");
            int audienceId;
            using (var dc = Database.DataContext())
            {
                var audience = new AudienceRow { Name = "Night shift", Description = "Works after dark" };
                dc.Audiences.InsertOnSubmit(audience);
                dc.SubmitChanges();
                audienceId = audience.ID;
                // Membership is saved in its own step because it needs the audience ID that the
                // first save generated.
                dc.UserAudiences.InsertOnSubmit(new UserAudience { UserID = learner.ID, AudienceID = audienceId });
                dc.SubmitChanges();
            }
            int resourceId = NewResource("Staying alert at night", audienceId);
            Signed.In(learner);

            var page = new LearnerAudienceController().Get(audienceId);
            Assert.Equal("Night shift", page.Name);
            // The resource linked to the audience is expected among the page's on-demand
            // resources.
            Assert.Contains(page.OnDemandResources, r => r.ResourceID == resourceId);
            // As on the resource page, an ID with no matching row is expected to throw exactly
            // Exception.
            Assert.Throws<Exception>(() => new LearnerAudienceController().Get(999999));
        }

        /// <summary>
        /// Checks that the explorer offers only tags used by courses the learner can reach, hides
        /// retired tags, keeps a fixed tile order, and searches tag names.
        /// </summary>
        [Fact]
        public void ExplorerListsOnlyWhatTheLearnersCoursesReferenceAndSearches()
        {
            User learner = Signed.NewUser("Sven");
            var open = LearnerJobsTests.NewCourse("Forklift driving");
            var closed = LearnerJobsTests.NewCourse("Board governance");
            using (var dc = Database.DataContext())
            {
                // The second course drops the audience links the helper gave it and is relinked
                // only to audience ID 515151, so the test expects its Boards tag not to reach this
                // learner.
                dc.TrainingCourseAudiences.DeleteAllOnSubmit(dc.TrainingCourseAudiences.Where(a => a.TrainingCourseID == closed.ID));
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = closed.ID, AudienceID = 515151 });
                var warehouse = new TagRow { Name = "Warehouse work" };
                var boards = new TagRow { Name = "Boards" };
                // The retired tag is attached to the reachable course, so only IsRetired can keep
                // it out of the explorer.
                var old = new TagRow { Name = "Warehouse retired", IsRetired = true };
                dc.Tags.InsertOnSubmit(warehouse);
                dc.Tags.InsertOnSubmit(boards);
                dc.Tags.InsertOnSubmit(old);
                dc.SubmitChanges();
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = open.ID, TagID = warehouse.ID });
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = open.ID, TagID = old.ID });
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = closed.ID, TagID = boards.ID });
                dc.SubmitChanges();
            }
            Signed.In(learner);

            var explorer = new LearnerExplorerModel();
            Assert.Contains(explorer.Tags, t => t.Name == "Warehouse work");
            Assert.DoesNotContain(explorer.Tags, t => t.Name == "Boards" || t.Name == "Warehouse retired");
            // The tiles are expected in this exact order, and no others.
            Assert.Equal(new[] { "Sponsors", "Audiences", "Tags", "Credits" }, explorer.TileOrder);

            // The query differs from the tag name in case and word order, yet both words occur in
            // it, so the search is expected to match word by word and ignore case.
            var searched = new LearnerExplorerModel("WORK warehouse");
            Assert.Equal("Warehouse work", searched.Tags.Single().Name);
            // A query that matches nothing gives an empty tag list, not null and not an exception.
            Assert.Empty(new LearnerExplorerModel("nothing like it").Tags);
        }

        /// <summary>
        /// Subscribes the learner to a course and to a personal plan, unsubscribes from both, then
        /// subscribes to the plan again, rereading the model after each change.
        /// </summary>
        [Fact]
        public void LearnerUnsubscribesFromACourseAndAPlan()
        {
            User learner = Signed.NewUser("Tove");
            var course = LearnerJobsTests.NewCourse("Welding");
            Signed.In(learner);
            // The course subscription is recorded through TrackSubscription and also as a directly
            // inserted row; the model is still expected to list the course exactly once.
            new DataObjects.TrainingCourse().TrackSubscription(course.ID, learner.ID);
            using (var dc = Database.DataContext())
            {
                dc.TrainingCourseSubscriptions.InsertOnSubmit(new TrainingCourseSubscription { TrainingCourseID = course.ID, UserID = learner.ID, DateCreated = DateTime.UtcNow });
                dc.SubmitChanges();
            }
            // Creates a personal plan for the learner that holds the course; the returned ID is
            // how the plan is found in the subscription list.
            int planId = new TrainingLearningPlans().SaveNewPersonalLearningPlan("My welding plan", null, null, new[] { course.ID }, learner.ID, 1, true, false, learner.ID);

            var model = new LearnerSubscriptionsModel();
            Assert.Equal("Welding", model.CourseSubscriptions.Single().Title);
            // The plan is found by its ID rather than with a bare Single(), so other plans the
            // learner may have do not break the check.
            Assert.True(model.LearningPlanSubscriptions.Single(p => p.LearningPlanId == planId).IsSubscribed);

            // These static calls take no user, so they act on whoever is signed in.
            LearnerSubscriptionsModel.CourseUnsubscribe(course.ID);
            LearnerSubscriptionsModel.LearningPlanUnsubscribe(planId);
            model = new LearnerSubscriptionsModel();
            Assert.Empty(model.CourseSubscriptions);
            // After unsubscribing, the course leaves the course list entirely, while the plan
            // stays listed with IsSubscribed false.
            Assert.False(model.LearningPlanSubscriptions.Single(p => p.LearningPlanId == planId).IsSubscribed);

            // Subscribing again must turn the same plan entry back to subscribed.
            LearnerSubscriptionsModel.LearningPlanSubscribe(planId);
            Assert.True(new LearnerSubscriptionsModel().LearningPlanSubscriptions.Single(p => p.LearningPlanId == planId).IsSubscribed);
        }

        /// <summary>
        /// Checks that the learner search indexes include the reachable course, the learner's plan
        /// and a video resource, and leave out a course for another audience and the video from the
        /// documents index.
        /// </summary>
        [Fact]
        public void LearnerSearchIndexesOnlyWhatTheLearnerMaySee()
        {
            User learner = Signed.NewUser("Wanda");
            var open = LearnerJobsTests.NewCourse("Crane signalling");
            var closed = LearnerJobsTests.NewCourse("Executive pay");
            int planId;
            using (var dc = Database.DataContext())
            {
                // As in the explorer test, the second course is relinked only to audience ID
                // 626262 so that the test expects it to be outside the learner's reach.
                dc.TrainingCourseAudiences.DeleteAllOnSubmit(dc.TrainingCourseAudiences.Where(a => a.TrainingCourseID == closed.ID));
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = closed.ID, AudienceID = 626262 });
                dc.SubmitChanges();
            }
            planId = new TrainingLearningPlans().SaveNewPersonalLearningPlan("Crane plan", null, null, new[] { open.ID }, learner.ID, 1, true, false, learner.ID);
            int video = NewResource("Hand signals video", -9999);
            using (var dc = Database.DataContext())
            {
                // NewResource does not set IsVideo, so it is switched on here; that flag is what
                // should route the resource into the video index.
                var row = dc.Resources.First(r => r.ID == video);
                row.IsVideo = true;
                dc.SubmitChanges();
            }
            Signed.In(learner);

            // Each e-learning entry exposes its courseId and the tokens taken from its title; the
            // lower-case word from the title is expected among the tokens.
            var elearning = LearnerSearchModel.VideoCourses();
            var found = elearning.Single(c => c.courseId == open.ID);
            Assert.Contains("signalling", found.tokens);
            Assert.DoesNotContain(elearning, c => c.courseId == closed.ID);
            Assert.Contains(LearnerSearchModel.Plans(learner.ID), p => p.planId == planId);
            Assert.Contains(LearnerSearchModel.VideoResources(), v => v.resourceId == video);
            // A video resource is expected in VideoResources and, matched by its display name in
            // value, not in Documents.
            Assert.DoesNotContain(LearnerSearchModel.Documents(), d => d.value == "Hand signals video");
        }
    }
}
