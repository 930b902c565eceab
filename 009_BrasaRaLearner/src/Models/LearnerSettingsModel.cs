/*
 * Holds a learner's own settings: the assistant list and eleven social privacy flags, layered on
 * the shared user settings. Get creates the model and calls Populate, which fills the base fields
 * and then copies the system AllowAssistants switch, the assistant list and the flags from the
 * current user. Save runs the base save, writes the flags onto a freshly loaded current user,
 * saves that user and then stores the assistant list. allowAssistants is only read and never
 * written back.
 */
using BrasaRa.DataObjects;
using System.Collections.Generic;
using System.Web;

using SSDataObjects = global::BrasaRa.DataObjects;

namespace BrasaRa.Learner.Models
{
	public class LearnerSettingsModel : SSDataObjects.SharedModels.BaseUserSettingsModel
	{
		public bool allowAssistants;
		public List<SSDataObjects.SharedModels.FilterItem> assistants;

		public bool social_isAnonymous;
		public bool social_hideMyWishLists;
		public bool social_hideMyEventRegistrations;
		public bool social_hideMyEventAttendance;
		public bool social_hideMyELearningViews;
		public bool social_hideMyELearningCompletions;
		public bool social_hideMyTrainingCourseFeedback;
		public bool social_hideMyAttachmentViews;
		public bool social_hideMyLearningPlanEnrollments;
		public bool social_hideMyLearningPlanCompletions;
		public bool social_hideMyInstructorFeedback;

		/// <summary>
		/// Leaves every field at its default; Get is the path that fills them.
		/// </summary>
		public LearnerSettingsModel() { }

		protected override void Populate()
		{
			base.Populate();

			var sConfig = new SystemConfiguration();
			var u = User.GetCurrentUser();

			allowAssistants = sConfig.AllowAssistants;
			// Read through GetUsersImpersonatedBy and written back through SaveUsersImpersonatedBy
			// in Save.
			assistants = u.GetUsersImpersonatedBy();

			social_isAnonymous = u.Social_IsAnonymous;
			social_hideMyWishLists = u.Social_HideMyWishLists;
			social_hideMyEventRegistrations = u.Social_HideMyEventRegistrations;
			social_hideMyEventAttendance = u.Social_HideMyEventAttendance;
			social_hideMyELearningViews = u.Social_HideMyELearningViews;
			social_hideMyELearningCompletions = u.Social_HideMyELearningCompletions;
			social_hideMyTrainingCourseFeedback = u.Social_HideMyTrainingCourseFeedback;
			social_hideMyAttachmentViews = u.Social_HideMyAttachmentViews;
			social_hideMyLearningPlanEnrollments = u.Social_HideMyLearningPlanEnrollments;
			social_hideMyLearningPlanCompletions = u.Social_HideMyLearningPlanCompletions;
			social_hideMyInstructorFeedback = u.Social_HideMyInstructorFeedback;
		}

		public override void Save()
		{
			base.Save();

			// The user is reloaded here, so each flag overwrites the stored value with whatever
			// the model holds, including defaults if Populate never ran.
			User u = User.GetCurrentUser();
			u.Social_IsAnonymous = social_isAnonymous;
			u.Social_HideMyWishLists = social_hideMyWishLists;
			u.Social_HideMyEventRegistrations = social_hideMyEventRegistrations;
			u.Social_HideMyEventAttendance = social_hideMyEventAttendance;
			u.Social_HideMyELearningViews = social_hideMyELearningViews;
			u.Social_HideMyELearningCompletions = social_hideMyELearningCompletions;
			u.Social_HideMyTrainingCourseFeedback = social_hideMyTrainingCourseFeedback;
			u.Social_HideMyAttachmentViews = social_hideMyAttachmentViews;
			u.Social_HideMyLearningPlanEnrollments = social_hideMyLearningPlanEnrollments;
			u.Social_HideMyLearningPlanCompletions = social_hideMyLearningPlanCompletions;
			u.Social_HideMyInstructorFeedback = social_hideMyInstructorFeedback;
			u.Save();
			// The assistant list is stored after, and apart from, the user record save.
			u.SaveUsersImpersonatedBy(assistants);

		}

		public static LearnerSettingsModel Get()
		{
			var m = new LearnerSettingsModel();
			m.Populate();
			return m;
		}

	}
}
