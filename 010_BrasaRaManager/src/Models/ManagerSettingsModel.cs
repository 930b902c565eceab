/*
 * Extends the shared user settings with the current user's course and event approval policies and
 * two pending-approval counts. Get creates a model and calls Populate. Populate fills the base
 * settings first, reads both policies as enum names and counts the user's pending approvals,
 * passing 0 for the event count and 1 for the e-learning count. Save writes the base settings
 * first, then parses both policy strings back into ManagerApprovalPolicyValue and saves the user.
 */
using System;
using System.Web;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager.Models
{
    public class ManagerSettingsModel : BaseUserSettingsModel
    {
        public int ElearningPendingApprovalCount;
        public int EventPendingApprovalCount;
        public string CourseApprovalPolicy;
        public string EventApprovalPolicy;

        protected override void Populate()
        {
            base.Populate();
            var user = User.GetCurrentUser(true);
            EventApprovalPolicy = user.CalendarEventApprovalPolicy.ToString();
            CourseApprovalPolicy = user.TrainingCourseApprovalPolicy.ToString();
            EventPendingApprovalCount = new TrainingApprovals().GetPendingApprovalForManagerCount(user.ID, false, 0);
            ElearningPendingApprovalCount = new TrainingApprovals().GetPendingApprovalForManagerCount(user.ID, false, 1);
        }

        public override void Save()
        {
            base.Save();
            var user = User.GetCurrentUser(true);
            // Enum.Parse accepts a member name or a numeric string, and any other text throws. A
            // failure here happens after base.Save has already run, and before user.Save.
            user.TrainingCourseApprovalPolicy = (SystemConfiguration.ManagerApprovalPolicyValue)Enum.Parse(typeof(SystemConfiguration.ManagerApprovalPolicyValue), CourseApprovalPolicy);
            user.CalendarEventApprovalPolicy = (SystemConfiguration.ManagerApprovalPolicyValue)Enum.Parse(typeof(SystemConfiguration.ManagerApprovalPolicyValue), EventApprovalPolicy);
            user.Save();
        }

        public static ManagerSettingsModel Get()
        {
            var model = new ManagerSettingsModel();
            model.Populate();
            return model;
        }
    }
}
