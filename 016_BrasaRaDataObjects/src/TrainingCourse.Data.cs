using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class TrainingCourse
    {
        /// <summary>
        /// A fresh entity backs the properties until Retrieve finds a row, so a course that was
        /// never retrieved reads default values and Retrieved stays false.
        /// </summary>
        private Entities.TrainingCourse _row = new Entities.TrainingCourse();

        /// <summary>
        /// This is true only after Retrieve found a row that is not deleted. A failed Retrieve sets
        /// it to false again.
        /// </summary>
        public bool Retrieved { get; private set; }

        /// <summary>The signed-in user (the one whose subscriptions and status the course's methods read).</summary>
        public int CurrentUserID
        {
            get { return User.CurrentUserID; }
        }

        public int ID { get { return _row.ID; } set { _row.ID = value; } }
        public string Prefix { get { return _row.Prefix; } set { _row.Prefix = value; } }
        public int Number { get { return _row.Number; } set { _row.Number = value; } }
        public string Title { get { return _row.Title; } set { _row.Title = value; } }
        public string Description { get { return _row.Description; } set { _row.Description = value; } }
        public bool IsActive { get { return _row.IsActive; } set { _row.IsActive = value; } }
        public bool Deleted { get { return _row.Deleted; } set { _row.Deleted = value; } }
        public bool ELearningContent { get { return _row.ELearningContent; } set { _row.ELearningContent = value; } }
        public bool IsAssessment { get { return _row.IsAssessment; } set { _row.IsAssessment = value; } }
        public bool HasGenericContent { get { return _row.HasGenericContent; } set { _row.HasGenericContent = value; } }
        public bool HasPublishedOnDemandContent { get { return _row.HasPublishedOnDemandContent; } set { _row.HasPublishedOnDemandContent = value; } }
        /// <summary>
        /// A stored 0 or less reads as null, and setting null stores 0. For example, a stored 7
        /// reads 7 and a stored 0 reads null.
        /// </summary>
        public int? ThirdPartyProfileID { get { return _row.ThirdPartyProfileID > 0 ? _row.ThirdPartyProfileID : (int?)null; } set { _row.ThirdPartyProfileID = value ?? 0; } }
        public string ThirdPartyUrl { get { return _row.ThirdPartyUrl; } set { _row.ThirdPartyUrl = value; } }
        public int? EvaluationFormID { get { return _row.EvaluationFormID; } set { _row.EvaluationFormID = value; } }
        public int DurationInSeconds { get { return _row.DurationInSeconds; } set { _row.DurationInSeconds = value; } }
        public bool IsSelfAttestationEnabled { get { return _row.IsSelfAttestationEnabled; } set { _row.IsSelfAttestationEnabled = value; } }
        public bool AllowLearnerRequests { get { return _row.AllowLearnerRequests; } set { _row.AllowLearnerRequests = value; } }
        public bool IsExemptFromManagerApproval { get { return _row.IsExemptFromManagerApproval; } set { _row.IsExemptFromManagerApproval = value; } }
        public int MaxAttempts { get { return _row.MaxAttempts; } set { _row.MaxAttempts = value; } }
        public string UrlToThumbnail { get { return _row.UrlToThumbnail; } set { _row.UrlToThumbnail = value; } }
        public DateTime DateCreated { get { return _row.DateCreated; } set { _row.DateCreated = value; } }
        public DateTime DateEdited { get { return _row.DateEdited; } set { _row.DateEdited = value; } }
        public int NumberOfSessions { get { return _row.NumberOfSessions; } set { _row.NumberOfSessions = value; } }
        public int MultiDayCount { get { return _row.MultiDayCount; } set { _row.MultiDayCount = value; } }
        public bool ForcePreReqCompliance { get { return _row.ForcePreReqCompliance; } set { _row.ForcePreReqCompliance = value; } }
        public bool ShowScoreInLearningSite { get { return _row.ShowScoreInLearningSite; } set { _row.ShowScoreInLearningSite = value; } }
        public bool ShowCompletionBanner { get { return _row.ShowCompletionBanner; } set { _row.ShowCompletionBanner = value; } }
        public string ViewGenericContentButtonText { get { return _row.ViewGenericContentButtonText; } set { _row.ViewGenericContentButtonText = value; } }
        public string GenericContentConfirmationButtonText { get { return _row.GenericContentConfirmationButtonText; } set { _row.GenericContentConfirmationButtonText = value; } }
        public string GenericContentConfirmationText { get { return _row.GenericContentConfirmationText; } set { _row.GenericContentConfirmationText = value; } }
        public string GenericContentConfirmationTitle { get { return _row.GenericContentConfirmationTitle; } set { _row.GenericContentConfirmationTitle = value; } }
        public string GenericContentInstructions { get { return _row.GenericContentInstructions; } set { _row.GenericContentInstructions = value; } }
        public int OnDemandLearningFormatID { get { return _row.OnDemandLearningFormatID; } set { _row.OnDemandLearningFormatID = value; } }
        public int MinutesPerSesssion { get { return _row.MinutesPerSession; } set { _row.MinutesPerSession = value; } }
        /// <summary>
        /// The value is compared with true, so anything else, including null, reads as false.
        /// </summary>
        public bool InstructorLed { get { return _row.InstructorLed == true; } set { _row.InstructorLed = value; } }
        public bool IsInstructorLed { get { return _row.InstructorLed == true; } }
        /// <summary>
        /// The cast does not check the stored number, so an unknown value becomes an enum value
        /// with no name.
        /// </summary>
        public OnDemandContentTypes OnDemandContentType { get { return (OnDemandContentTypes)_row.OnDemandContentType; } set { _row.OnDemandContentType = (int)value; } }
        /// <summary>
        /// With Prefix "ABC", Number 12 and Title "Intro" this gives "ABC-12 Intro".
        /// FormattedCourseName gives "ABC-12: Intro". A null prefix or title adds nothing.
        /// </summary>
        public string TitleWithPrefixAndNumber { get { return Prefix + "-" + Number + " " + Title; } }
        public string FormattedCourseName { get { return Prefix + "-" + Number + ": " + Title; } }

        /// <summary>
        /// Deleted courses count as not found. On a miss the previous row stays in place and only
        /// Retrieved changes.
        /// </summary>
        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The row is only read here, so the context does not track changes to it.
                dc.ObjectTrackingEnabled = false;
                Entities.TrainingCourse row = dc.TrainingCourses.FirstOrDefault(c => c.ID == id && !c.Deleted);
                if (row == null)
                {
                    Retrieved = false;
                    return false;
                }
                _row = row;
                Retrieved = true;
                return true;
            }
        }
    }
}
