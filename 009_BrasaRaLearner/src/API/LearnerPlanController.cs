/*
 * Reads one learning plan for a learner. Get resolves the learner and checks that the caller may
 * see them. It then loads the plan and the learner's enrolment, and finds each plan course's
 * status in the learner's transcript. GetCoursesNotInPlan passes straight to LearnerPlanModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	/// <summary>One learning plan of a learner: its courses with the learner's status of each.</summary>
	public class LearnerPlanController : _ApiControllerBase
		{
		public class PlanCourse
			{
			public int ID;
			public string Title;
			public string Status;
			public bool Completed;
			}

		public class PlanDetails
			{
			public int ID;
			public string Name;
			public string Description;
			public bool IsPersonal;
			public bool IsEnrolled;
			public int PercentComplete;
			public string Deadline;
			public List<PlanCourse> Courses;
			}

		[HttpGet]
		public PlanDetails Get(int id, int userId = 0)
			{
			// A userId of 0, the default, means the signed-in user.
			User learner = userId == 0 ? User.GetCurrentUser(true) : User.Get(userId, true);
			if (!learner.Retrieved)
				throw new Exception("User not found");
			// Allowed callers are the learner themself, an administrator, the training role, or
			// one of the learner's managers; anyone else gets a SecurityException.
			if (User.CurrentUserID != learner.ID && !UserRole.userIsUSAdministrator() && !UserRole.userIsTraining() &&
				!new UserManagers().IsManagerForUser(User.CurrentUserID, learner.ID))
				throw new SecurityException("Permission denied");

			var plan = new TrainingLearningPlan();
			if (!plan.Retrieve(id))
				throw new Exception("Requested learning plan was not found.");
			var enrolment = new TrainingLearningPlanEnrolledUser(plan, learner.ID);
			// Retrieve reports whether an enrolment exists; the object still feeds PercentComplete
			// and the deadline below either way.
			bool enrolled = enrolment.Retrieve();
			var courses = plan.RetrieveTrainingCourses().Tables[0].Rows.Cast<DataRow>().Select(row =>
				{
				int courseId = row["TrainingCourseID"].ToInt();
				// Searches the learner's courses by the row's title with status 0, first page
				// only, then keeps the entry whose course id matches; with no match the course
				// shows NotStarted.
				var transcript = DataObjects.User.GetCourses(learner.ID, searchText: row["Title"].ToString(), status: 0, page: 1)
					.FirstOrDefault(c => c.Course.Id == courseId);
				// A transcript status of Completed or Passed both count as completed.
				return new PlanCourse
					{
					ID = courseId,
					Title = row["Title"].ToString(),
					Status = transcript == null ? DataUtils.GetGlobalResource("NotStarted") : transcript.Status,
					Completed = transcript != null && (transcript.StatusId == (int)TrainingCourseCompletionStatuses.Completed || transcript.StatusId == (int)TrainingCourseCompletionStatuses.Passed)
					};
				}).ToList();
			// Percent is measured at the current UTC time; an empty string stands for no initial
			// deadline.
			return new PlanDetails
				{
				ID = plan.ID,
				Name = plan.Name,
				Description = plan.Description,
				IsPersonal = plan.IsPersonal,
				IsEnrolled = enrolled,
				PercentComplete = enrolment.PercentComplete(DateTime.UtcNow),
				Deadline = enrolment.InitialDeadlineDate.HasValue ? DataUtils.GetShortMonthDateString(enrolment.InitialDeadlineDate.Value) : "",
				Courses = courses
				};
			}

		[HttpGet]
		public List<LearnerPlanModel.Courses> GetCoursesNotInPlan(int id)
			{
			return LearnerPlanModel.GetCoursesNotInPlan(id);
			}
		}
	}
