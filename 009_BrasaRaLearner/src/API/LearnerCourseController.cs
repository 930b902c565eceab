/*
 * Serves the learner's course page and the actions taken on it: wish list, ratings, e-learning
 * drops and approvals, learning plans, completion notifications, and marking a course complete or
 * incomplete. Most actions first retrieve the course and throw "Course not found" when it is
 * missing, then log activity or award an onboarding badge. Completion status is recorded as
 * completion overrides. Earlier Incomplete overrides for the user are deleted before a new
 * override is inserted. The completed path then sends notifications, drops subscriptions, dates an
 * evaluation to-do, and returns the reloaded course model.
 */
using BrasaRa.DataObjects;
using BrasaRa.Learner.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;

namespace BrasaRa.Learner.API
	{
	public class LearnerCourseController : _ApiControllerBase
		{
		/// <summary>
		/// SetCourseAsCompleted and SelfAttestCompletion also call this to return the refreshed
		/// model. desiredSco and fromLp pass through unchanged to LearnerCourseModel.Retrieve.
		/// </summary>
		[HttpGet]
		public LearnerCourseModel Get(int id, string desiredSco = "", int fromLp = 0)
			{
			TrainingCourse course = new TrainingCourse();
			if (course.Retrieve(id) == false)
				{
				ExceptionLogging.IsEnabled = false;
				throw new Exception("Course not found");
				}
			// A course that exists but is flagged Deleted is refused, just as a missing one is.
			if (course.Deleted == true)
				{
				ExceptionLogging.IsEnabled = false;
				throw new Exception("This course has been deleted");
				}

            User currentUser = User.GetCurrentUser(true);
			return BrasaRa.Learner.Models.LearnerCourseModel.Retrieve(course, currentUser, desiredSco, fromLp);
			}


		/// <summary>
		/// Adds and tracks a subscription for the user on the retrieved course, logs
		/// AddSubscription, then awards the Wishlist5Points badge at the current UTC time.
		/// </summary>
		[HttpGet]
		public void AddToWishList(int id)
			{
			TrainingCourse course = new TrainingCourse();
			course.Retrieve(id);
			if (course.Retrieve(id) == false)
				throw new Exception("Course not found");

            course.AddSubscription(id, course.CurrentUserID);
            course.TrackSubscription(id, course.CurrentUserID);

			ActivityLog log = new ActivityLog();
			// Entry text example: prefix ABC, number 101, title Safety gives "ABC - 101 Safety".
			log.AddLogEntry(course.CurrentUserID, course.ID, course.CurrentUserID, ActivityLog.ActivityTypeID.AddSubscription, course.CurrentUserID,
				string.Format("{0} - {1} {2}", course.Prefix, course.Number, course.Title)
			);


            LearningSiteOnboarding los = new LearningSiteOnboarding();
            los.AddUserBadge(course.CurrentUserID, LearningSiteOnboarding.BadgeID.Wishlist5Points, DateTime.UtcNow);
			}

		/// <summary>
		/// Mirrors AddToWishList with DeleteSubscription and a RemoveSubscription entry in the same
		/// text format, but awards no badge.
		/// </summary>
		[HttpGet]
		public void RemoveFromWishList(int id)
			{			
			TrainingCourse course = new TrainingCourse();
			course.Retrieve(id);
			if (course.Retrieve(id) == false)
				throw new Exception("Course not found");

            course.DeleteSubscription(id, course.CurrentUserID);
			
			ActivityLog log = new ActivityLog();
			log.AddLogEntry(course.CurrentUserID, course.ID, course.CurrentUserID, ActivityLog.ActivityTypeID.RemoveSubscription, course.CurrentUserID,
				string.Format("{0} - {1} {2}", course.Prefix, course.Number, course.Title)
			);
			}

		/// <summary>
		/// Returns up to numDesiredItems ratings; the extra out value from GetCourseRatings is
		/// discarded.
		/// </summary>
		[HttpGet]
		public List<LearnerCourseModel.CourseRating> CourseRatings(int id, int numDesiredItems)
			{
			TrainingCourse course = new TrainingCourse();
			if (course.Retrieve(id) == false)
				throw new Exception("Course not found");

			User currentUser = User.GetCurrentUser(true);

			int discard;
			return BrasaRa.Learner.Models.LearnerCourseModel.GetCourseRatings(course, currentUser, new SystemConfiguration(), out discard, numDesiredItems);
			}

		[HttpGet]
		public List<LearnerCourseModel.InstructorRating> InstructorRatings(int id, int numDesiredItems)
			{
			TrainingCourse course = new TrainingCourse();
			if (course.Retrieve(id) == false)
				throw new Exception("Course not found");

            User currentUser = User.GetCurrentUser(true);
            int discard;
			return BrasaRa.Learner.Models.LearnerCourseModel.GetInstructorRatings(course, currentUser, new SystemConfiguration(), out discard, numDesiredItems);
			}
		
		// Shared drop, with the course version.
		[HttpGet]
		public void DropElearningAttempt(int id)
			{
			// The attempt is loaded only to check who owns it. An attempt that belongs to another
			// user throws before Drop runs on a fresh instance.
			TrainingCourseScormCompletion c = new TrainingCourseScormCompletion();
			c.Retrieve(id);
			if (c.user_id != User.CurrentUserID)
				throw new Exception("Permission denied");

			new TrainingCourseScormCompletion().Drop(id);
			}

		/// <summary>
		/// Body for RequestElearningApproval; ID and Reason are passed unchanged to
		/// LearnerCourseModel.RequestElearningApproval.
		/// </summary>
		public class ApprovalRequest
			{
			public int ID;
			public string Reason;
			}

		[HttpGet]
		[HttpPost]
		public void RequestElearningApproval(ApprovalRequest request)
			{
			LearnerCourseModel.RequestElearningApproval(request.ID, request.Reason);
			}

		/// <summary>
		/// The current user is loaded only for the badge; the plan save receives just the two IDs.
		/// </summary>
		[HttpGet]
		public void SaveCourseToExistingLearningPlan(int learningPlanID, int trainingCourseID)
			{
			User currentUser = User.GetCurrentUser(true);
			LearnerCourseModel.SaveToExistingLearningPlan(learningPlanID, trainingCourseID);
			
			LearningSiteOnboarding los = new LearningSiteOnboarding();
			los.AddUserBadge(currentUser.ID, LearningSiteOnboarding.BadgeID.SaveToPersonalLearningPlan4Points, DateTime.UtcNow);

			}
		
		[HttpGet]
		public List<LearnerCourseModel.PersonalLearningPlan> SaveCourseToNewLearningPlan(
			int trainingCourseID,
			string learningPlanName,
			string startDateStringLocalizedToPlan,
			string deadlineDateStringLocalizedToPlan)
			{
			TrainingCourse course = new TrainingCourse();
			if (course.Retrieve(trainingCourseID) == false)
				throw new Exception("Course not found");

			User currentUser = User.GetCurrentUser(true);
			// Both dates must match "MMM d, yyyy" in the invariant culture, or ParseExact throws
			// FormatException. A blank or whitespace string becomes null instead.
			DateTime? startDate = (string.IsNullOrWhiteSpace(startDateStringLocalizedToPlan) ? null : (DateTime?)DateTime.ParseExact(startDateStringLocalizedToPlan, "MMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture));
			DateTime? deadlineDate = (string.IsNullOrWhiteSpace(deadlineDateStringLocalizedToPlan) ? null : (DateTime?)DateTime.ParseExact(deadlineDateStringLocalizedToPlan, "MMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture));

			// The returned subscription ID is used as the activity log entry's target, with the
			// plan name as the entry text.
			int insertedLearningPlanSubscriptionID = new TrainingLearningPlans().SaveNewPersonalLearningPlan(learningPlanName, startDate, deadlineDate, trainingCourseID, currentUser.ID, currentUser.TimeZoneID, true);
			
			ActivityLog log = new ActivityLog();
			log.AddLogEntry(currentUser.ID, insertedLearningPlanSubscriptionID, currentUser.ID, ActivityLog.ActivityTypeID.LearningPlanAdd, currentUser.ID, learningPlanName);
			
			LearningSiteOnboarding los = new LearningSiteOnboarding();
			los.AddUserBadge(currentUser.ID, LearningSiteOnboarding.BadgeID.SaveToPersonalLearningPlan4Points, DateTime.UtcNow);

			// Returns the user's personal learning plans for this course, read after the insert.
			return LearnerCourseModel.GetPersonalLearningPlans(course, currentUser);
			}

		/// <summary>
		/// A missing course throws before anything else, including the badge. A message goes out
		/// only when the course is not exempt, notify is true and the user's policy is Always. A
		/// policy of Never, or any policy other than Always, sends nothing. The pre-launch badge is
		/// awarded in every case that gets past the course lookup.
		/// </summary>
		[HttpGet]
		public void ElearningPreLaunch(int id, bool notify)
			{
            User currentUser = User.GetCurrentUser(true);
			TrainingApproval approval;

			{
				TrainingCourse course = new TrainingCourse();
				if (course.Retrieve(id) == false)
				throw new Exception("Course not found");

				if (!course.IsExemptFromManagerApproval)
				{
					if (!(currentUser.ManagerTrainingCourseApprovalPolicy.Equals(SystemConfiguration.ManagerApprovalPolicyValue.Never)))
						if ((notify == true) && (currentUser.ManagerTrainingCourseApprovalPolicy == SystemConfiguration.ManagerApprovalPolicyValue.Always))
						{
							approval = new TrainingApproval();
							approval.TrainingTypeID = TrainingApproval.TrainingTypes.Course;
							approval.CalendarEventID = null;
							approval.TrainingCourseID = id;
							approval.RegistrantUserID = currentUser.ID;

						approval.SendMessage();
						}
				}
				}
			
			LearningSiteOnboarding los = new LearningSiteOnboarding();
			los.AddUserBadge(currentUser.ID, LearningSiteOnboarding.BadgeID.OnlineCoursePreLaunch2Points, DateTime.UtcNow);
			}

		
		/// <summary>
		/// Answers with an HTML text body in both outcomes; a userID other than the signed-in
		/// user's throws.
		/// </summary>
		[HttpGet]
		public HttpResponseMessage RemoveFromCompletionNotifications(int courseID, int userID)
			{	
			if (userID != User.CurrentUserID)
				throw new Exception("Permission denied");
			
			DataObjects.Entities.DataContext dc = DataObjects.Database.DataContext();
			StringContent retContent =  new StringContent("No subscription found.", System.Text.Encoding.UTF8, "text/html");  
			// Only the first matching notification row is deleted. When there is none, the "No
			// subscription found." body is returned.
			var notification = dc.TrainingCourseCompletionNotifications.Where(n => n.TrainingCourseID == courseID && n.UserID == userID).FirstOrDefault();
			if(notification != null)
			{
				dc.TrainingCourseCompletionNotifications.DeleteOnSubmit(notification);
				dc.SubmitChanges();
				// Title example: prefix ABC, number 101, title Safety gives "ABC-101: Safety". If
				// no course row exists, courseTitle is null and the message ends after the colon.
				var courseTitle = dc.TrainingCourses
									.Where(c => c.ID == courseID)
									.Select(c => string.Format("{0}-{1}: {2}", c.Prefix, c.Number, c.Title))
									.FirstOrDefault();
				retContent = new StringContent("You will no longer receive completion notifications for the course: " + courseTitle, System.Text.Encoding.UTF8, "text/html");  
			}
			return new HttpResponseMessage(HttpStatusCode.OK) {Content = retContent };
			}


        /// <summary>
        /// Deletes the user's earlier Incomplete overrides, then inserts a fresh Incomplete one at
        /// 0 with the UTC time. Where SetCourseAsCompleted passes the course's format ID, this
        /// passes 1.
        /// </summary>
        [HttpGet]
        public void SetCourseAsIncomplete(int id)
            {
            User currentUser = User.GetCurrentUser(true);
            DeleteIncompleteAttempts(id, currentUser.ID);
            DateTime completionTime = DateTime.UtcNow;
            DataObjects.ObjectDataSource.TrainingCourseCompletionOverridesODS.Insert(id, TrainingCourseCompletionStatuses.Incomplete, 0, completionTime, currentUser.ID, currentUser.TimeZoneID, 1, false, false);
            }

    
        [HttpGet]
        public async System.Threading.Tasks.Task<LearnerCourseModel> SetCourseAsCompleted(int id)
            {
            User currentUser = User.GetCurrentUser(true);
            // Single throws if no course has this ID, so nothing is deleted or inserted for an
            // unknown course. After this come the override swap (Completed at 100), awaited
            // notifications, subscription removal, evaluation dating and the reloaded model.
            int courseFormatId = DataObjects.Database.DataContext().TrainingCourses.Where(c => c.ID == id).Select(c => c.OnDemandLearningFormatID).Single();
            DeleteIncompleteAttempts(id, currentUser.ID);
			DateTime completionTime = DateTime.UtcNow;
            DataObjects.ObjectDataSource.TrainingCourseCompletionOverridesODS.Insert(id, TrainingCourseCompletionStatuses.Completed, 100, completionTime, currentUser.ID, currentUser.TimeZoneID, courseFormatId, false, false);

			// Mono has no ASP.NET synchronization context: the request's context (and its signed-in user) is made current again after the await
			var request = System.Web.HttpContext.Current;
			await TrainingCourses.SendCompletionNotifications(id, currentUser.ID, completionTime, null);
			System.Web.HttpContext.Current = request;

            // Removes the user's subscriptions for this course, the kind that AddToWishList
            // creates with AddSubscription.
            new TrainingCourse().DeleteSubscriptions(currentUser.ID, id);
			
			
			// When the course has an evaluation form, an existing to-do submission for this user
			// and course is re-dated to the completion time; if there is none, a new to-do is
			// inserted. Courses without a form are left unchanged.
			using (DataObjects.Entities.DataContext context = DataObjects.Database.DataContext())
				{
				DataObjects.Entities.TrainingCourse course = context.TrainingCourses.First(c => c.ID == id);
				if (course.EvaluationFormID != null)
					{
					DataObjects.Entities.EvaluationSubmission es = context.EvaluationSubmissions.FirstOrDefault(e => e.UserID == currentUser.ID && e.CourseID == id && e.IsTodo==true);
					if (es != null)
						es.Date = completionTime;
					else
						{
						es = new DataObjects.Entities.EvaluationSubmission()
							{
							UserID = currentUser.ID,
							CourseID = id,
							IsTodo = true,
							EvaluationFormID = course.EvaluationFormID.Value,
							Date = completionTime
							};
						context.EvaluationSubmissions.InsertOnSubmit(es);
						}
					context.SubmitChanges();
					}
				}
			

			return Get(id);
            }

		/// <summary>
		/// Returns the signed-in user's generic content completions for the course as an untyped
		/// object.
		/// </summary>
		[HttpGet]
		public object GetGenericCompletions(int courseID)
			{
			return LearnerCourseModel.GetGenericContentCompletions(courseID, User.GetCurrentUser(true));
			}
		
		/// <summary>
		/// After the awaited self-attestation, the request context is restored before Get runs,
		/// because Get loads the current user.
		/// </summary>
		[HttpGet]
		public async Task<LearnerCourseModel> SelfAttestCompletion(int courseID)
			{
			var request = System.Web.HttpContext.Current; // made current again after the await, as in SetCourseAsCompleted
			await LearnerCourseModel.SelfAttestCompletion(courseID);
			System.Web.HttpContext.Current = request;
			return Get(courseID);
			}

		/// <summary>
		/// Takes the grant ID, not the course ID, and returns nothing.
		/// </summary>
		[HttpGet]
		public void RevokeSelfAttestCompletion(int grantId)
			{
			LearnerCourseModel.RevokeSelfAttestCompletion(grantId);
			}

		
		// Interacts with non-SCORM activity tracking system
		void DeleteIncompleteAttempts(int courseID, int userID)
			{
			// Deletes each Incomplete override for this user and course through the ODS, one ID at
			// a time, and leaves other statuses alone. Because of this, repeated
			// SetCourseAsIncomplete calls leave a single Incomplete override rather than piling
			// them up.
			DataObjects.Entities.DataContext dc = DataObjects.Database.DataContext();
			foreach (int overrideID in dc.TrainingCourseCompletionOverrides
				.Where(a => a.TrainingCourseID == courseID && a.TrainingCourseCompletionStatusID == (int) TrainingCourseCompletionStatuses.Incomplete && a.UserID == userID)
				.Select(a => a.ID))
				DataObjects.ObjectDataSource.TrainingCourseCompletionOverridesODS.Delete(overrideID);
			}
		
		
		}
	}
