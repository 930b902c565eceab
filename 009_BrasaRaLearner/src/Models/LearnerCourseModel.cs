/*
 * Builds the read model a learner sees on a course page, and hosts the course actions that page
 * can trigger. Retrieve first checks that the user belongs to one of the course's audiences. It
 * then fills the model from the course entity, the system configuration and a set of static
 * helpers, each of which queries one area (events, prerequisites, ratings, SCORM attempts,
 * learning plans) and maps its rows into the nested classes. A few flags are derived afterwards
 * from lists that are already loaded, so those helpers must run first. The remaining static
 * methods write data: approval requests, adding a course to a personal plan, and granting or
 * revoking a self-attested completion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.WebComponents;
using CalendarEvent = BrasaRa.DataObjects.Entities.CalendarEvent;

namespace BrasaRa.Learner.Models
{
    /// <summary>
    /// Plain serializable container. Every value is set through public fields, mostly by Retrieve,
    /// and there is no behaviour beyond the static helpers below.
    /// </summary>
    public class LearnerCourseModel
    {
        /// <summary>
        /// The first pending feedback to-do whose CourseId matches this course, taken from all of
        /// the learner's feedback to-dos; null when there is none.
        /// </summary>
        public LearnerToDoModel.FeedbackToDo EvaluationSubmissionTodo;
        /// <summary>
        /// Entry point that assembles the whole model for one course and one user. desiredSco is
        /// passed unchanged into every SCORM launch URL, and fromLp is only copied into FromLP.
        /// Most values come from the object initializer. Anything that depends on other model
        /// fields (related courses, third-party URL, event registration) is computed after the
        /// initializer has finished.
        /// </summary>
        public static LearnerCourseModel Retrieve(TrainingCourse c, User u, string desiredSco = "", int fromLp = 0)
        {
            // Audience membership is checked before any data is read, so a learner outside the
            // course audiences gets an exception instead of a partial model.
            if (!new Audiences().UserIsMemberOfTrainingCourseAudience(c.ID, u.ID))
            {
                // Exception logging is switched off just before this access-denied exception is
                // thrown, and this method never switches it back on.
                ExceptionLogging.IsEnabled = false;
                throw new Exception("Access denied to course due to assigned audiences");
            }
            // This context is used for the credit query and is handed to the regulatory agency
            // lookup. Other helpers open their own data access.
            var context = Database.DataContext();
            var config = new SystemConfiguration();
            // Course-wide check: true when any credit for this course has a non-null award
            // expiration date that is earlier than now in UTC. It does not look at the learner.
            var hasExpiredCredits = context.TrainingCourseCredits.Any(t => t.TrainingCourseID == c.ID && t.AwardExpirationDate != null && t.AwardExpirationDate < DateTime.UtcNow); 

            // Helpers in this initializer run in the order written, and each one issues its own
            // queries, so the number of database round trips grows with every helper added here.
            var model = new LearnerCourseModel
            {
                TrainingCourseID = c.ID,
                CoursePrefix = c.Prefix,
                CourseNumber = c.Number,
                ELearningContent = c.ELearningContent,
                HasGenericContent = c.HasGenericContent,
                IsActive = c.IsActive,
                IsThirdParty = c.ThirdPartyProfileID.HasValue,
                ThirdPartySrcUrl = c.ThirdPartyUrl,
                Events = GetEvents(c, u),
                PreReqs = GetPreReqs(c),
                Title = c.Title,
                Description = c.Description,
                DescriptionFormattedAsHtml =
                                            DataUtils.ConvertFromRelativeLinks(DataUtils.CreateLinksFromText(DataUtils.FormatParagraphsAsHtml(c.Description))),
                RatingInfo = config.PublishCourseFeedback && c.EvaluationFormID.HasValue ? TrainingCourseRatings.RatingInfo.ForCourse(c.ID) : null,
                OfficePreferredByLearner = config.ShowAllLocationsInLearningCenterForAdditionalTimesOnCourseAndEventViewers ? DataUtils.GetGlobalResource("AllLocations2") : User.PreferredOfficeLocation(u.ID),
                Resources = GetResources(c),
                RegulatoryAgencies = RegulatoryAgencyForActivity.ForCourse(c.ID, context: context),
                Tags = GetTags(c),
                Audiences = GetAudiences(c, u.ID),
                Sponsors = GetSponsors(c),
                ElearningOptions = GetElearningOptions(c, u, desiredSco),
                RelatedCourses = Endorsement.GetEndorsements(c.ID, true, false),
                IsFeedbackDesired = config.EnableCourseRatings && c.EvaluationFormID.HasValue,
                FormattedDuration = new TimeSpan(0, 0, c.DurationInSeconds).ToString("' 'h'h 'm'm 's's'").Replace(" 0h", "").Replace(" 0m", "").Replace(" 0s", "").Trim(),
                PersonalLearningPlans = GetPersonalLearningPlans(c, u),
                ProposedDeadlineDateStringLocalizedToPlan = config.LearningPlansDefaultDeadlineDate.ToString("MMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture), // always use English for a simple controller like LearningPlanController
                ProposedNameForNewLearningPlan = GetProposedNameForNewLearningPlan(config, u),
                FromLP = fromLp,
                AllowLearnerRequests = c.AllowLearnerRequests,
                ViewGenericContentButtonText = c.ViewGenericContentButtonText.IsObjectNullOrEmpty() ? DataUtils.GetGlobalResource("DefaultViewGenericContentButtonText") : c.ViewGenericContentButtonText,
                GenericContentConfirmationButtonText = c.GenericContentConfirmationButtonText.IsObjectNullOrEmpty() ? DataUtils.GetGlobalResource("DefaultGenericContentConfirmationButtonText") : c.GenericContentConfirmationButtonText,
                GenericContentConfirmationText = c.GenericContentConfirmationText.IsObjectNullOrEmpty() ? DataUtils.GetGlobalResource("DefaultGenericContentConfirmationText") : c.GenericContentConfirmationText,
                GenericContentConfirmationTitle = c.GenericContentConfirmationTitle.IsObjectNullOrEmpty() ? DataUtils.GetGlobalResource("DefaultGenericContentConfirmationTitle") : c.GenericContentConfirmationTitle,
                GenericContentCompletions = GetGenericContentCompletions(c.ID, u),
                GenericContentInstructions = c.GenericContentInstructions,
                ShowScoreInLearningSite = c.ShowScoreInLearningSite,
                SelfAttestText = config.SelfAttestConfirmText,
                IsSelfAttestEnabled = c.IsSelfAttestationEnabled,
                UrlToThumbnail = c.UrlToThumbnail,
                ShowCompletionBanner = c.ShowCompletionBanner,
                EvaluationSubmissionTodo = LearnerToDoModel.GetFeedbackToDos(u).FirstOrDefault(e => e.CourseId == c.ID),
                OnDemandContentType = c.OnDemandContentType,
                HasExpiredCredits = hasExpiredCredits,
                IsExpiredAndInstructionsOnly = hasExpiredCredits && c.OnDemandContentType == TrainingCourse.OnDemandContentTypes.Download
            };

            // True only when at least one endorsement has a non-null, non-empty EndorsementItems
            // list. Endorsements that have no items do not count.
            model.HasRelatedCourses = model.RelatedCourses.Any(rc => rc.EndorsementItems != null && rc.EndorsementItems.Count > 0);

            // A third-party course with an empty URL falls back to the URL of its first listed
            // resource. Only an exact empty string triggers this; a null URL is left as it is.
            if (model.IsThirdParty && model.ThirdPartySrcUrl == "" && model.Resources.Count > 0)
                model.ThirdPartySrcUrl = model.Resources[0].Url;

            // Loads only the first page of course ratings (5 items). The out value carries the
            // total count reported by the data layer, so the view can tell whether more ratings
            // exist.
            model.PagedCourseRatings = GetCourseRatings(c, u, config, out int numCourseRatings, 5);
            model.NumCourseRatings = numCourseRatings;

            // Same paging as course ratings, applied to instructor feedback: 5 items here plus the
            // total count.
            model.PagedInstructorRatings = GetInstructorRatings(c, u, config, out int numInstructorRatings, 5);
            model.NumInstructorRatings = numInstructorRatings;

            // Multi-day courses take priority over the session-count message. Lengths under 60
            // minutes are shown as minutes; longer ones as hours in a double, so 90 minutes
            // becomes 1.5.
            if (c.MultiDayCount > 1)
            {
                // In the under-60-minute branch the first format argument is NumberOfSessions; in
                // the hours branch it is MultiDayCount.
                model.MultiSessionInfo = c.MinutesPerSesssion < 60 ?
                    string.Format(DataUtils.GetGlobalResource("ThisCourseIsDividedIntoConsecutiveDaysEach1"), c.NumberOfSessions, c.MinutesPerSesssion)
                    : string.Format(DataUtils.GetGlobalResource("ThisCourseIsDividedIntoConsecutiveDaysEach"), c.MultiDayCount, c.MinutesPerSesssion / 60d);
            }
            else if (c.NumberOfSessions > 1)
            {
                // Reached only when MultiDayCount is 1 or less and there are at least two
                // sessions. When neither condition holds, MultiSessionInfo stays null.
                model.MultiSessionInfo = c.MinutesPerSesssion < 60 ?
                    string.Format(DataUtils.GetGlobalResource("ThisCourseIsDividedIntoSessionsEachMin"), c.NumberOfSessions, c.MinutesPerSesssion)
                    : string.Format(DataUtils.GetGlobalResource("ThisCourseIsDividedIntoSessionsEachHou"), c.NumberOfSessions, c.MinutesPerSesssion / 60d);
            }

            // Any row in the subscription table counts as being on the wish list.
            var wishListSubscriptions = c.RetrieveSubscription(c.ID, u.ID).Tables[0];
            model.IsWishListed = (wishListSubscriptions.Rows.Count > 0);

            // A prerequisite counts as completed when its Status text starts with "1". An empty
            // result means there are no prerequisites, which also yields true. GetPreReqs applies
            // the same rule, so PreReqs and this flag agree.
            var preReqStatus = c.RetrievePreReqStatusForUser().Tables[0];
            model.IsAllPrereqsCompleted = (preReqStatus.Rows.Count == 0 || preReqStatus.Rows.Cast<DataRow>().All(dr => dr["Status"].ToString().StartsWith("1")));

            model.IsPrereqComplianceRequired = c.ForcePreReqCompliance;
            model.InstructorLed = c.IsInstructorLed;
            model.IsAssessment = c.IsAssessment;
            // The three approval flags exclude each other. An Unknown result, meaning no approval
            // record exists, leaves all three false.
            var approvalStatus = GetApprovalStatus(c, u);
            if (approvalStatus == TrainingApproval.ApprovalCodes.Approved) model.IsApprovedForElearning = true;
            else if (approvalStatus == TrainingApproval.ApprovalCodes.Pending) model.IsApprovalPendingForElearning = true;
            else if (approvalStatus == TrainingApproval.ApprovalCodes.Disapproved) model.IsApprovalDeniedForElearning = true;

            // Decided by the training framework independently of the e-learning attempt list built
            // above.
            model.IsCourseCompletedSuccessfully = (new Framework()).training.courses.IsCourseCompletedSuccessfully(c.ID, u.ID);

            // Events were already loaded by GetEvents. Because one calendar event can appear as
            // both an online and a physical option, the count may be above one for a single event,
            // but only "greater than zero" matters here.
            model.IsCurrentlyRegisteredForFutureTrainingEvent = model.Events.Count(ce => ce.IsRegistered) > 0;

            return model;
        } // end retrieve method



        #region embeddable classes


        /// <summary>
        /// Minimal projection of a learning plan that the learner created, used to offer "add to
        /// existing plan" choices.
        /// </summary>
        public class PersonalLearningPlan
        {
            public int ID;
            public string Name;
        }

        /// <summary>
        /// One prerequisite course with its completion state. IsCompletedSuccessfully follows the
        /// same Status-starts-with-"1" rule as Retrieve.
        /// </summary>
        public class PreReq
        {
            public int TrainingCourseID;
            public string Name;
            public bool IsCompletedSuccessfully;
            public string CompletionStatus;
        }

        /// <summary>
        /// One row in the course's schedule. It is a RegistrationOption flattened together with the
        /// calendar event's start time and session label, so one calendar event may produce two
        /// Event entries.
        /// </summary>
        public class Event
        {
            public bool IsPreferred;
            public bool IsOnline;
            public bool IsRegistered;
            public string Location;
            public string Room;
            public int SeatsAvailable;
            public int CalendarEventID;
            public DateTime StartTimeUTC;
            public string StartTimeLocalizedLong;
            public string SessionNumber;
            public string OnlineAttendanceUrl;
        }

        /// <summary>
        /// A single way to attend one calendar event, online or physical. RegistrationOption
        /// entries for the same event share CalendarEventID.
        /// </summary>
        public class RegistrationOption
        {
            public bool IsOnline;
            public bool IsRegistered;
            public bool IsPreferred;
            public string Location;
            public string Room;
            public int SeatsAvailable;
            public int CalendarEventID;
            public string VirtualMeetingURL;
        }

        /// <summary>
        /// A department attached to the course, mapped from the DepartmentID and Name columns.
        /// </summary>
        public class Sponsor
        {
            public int ID;
            public string Name;
        }

        /// <summary>
        /// An audience attached to the course, mapped from the AudienceID and Name columns.
        /// </summary>
        public class Audience
        {
            public int ID;
            public string Name;
        }

        /// <summary>
        /// Flattened copy of a data-layer tag, holding only its ID and Name.
        /// </summary>
        public class Tag
        {
            public int ID;
            public string Name;

            public Tag() { } // required for serialization
            public Tag(BrasaRa.DataObjects.Tag t)
            {
                ID = t.ID;
                Name = t.Name;
            }

        }

        /// <summary>
        /// One instructor feedback entry shaped for display. Name and ProfileImageSelector are
        /// already adjusted for anonymity when the entry is built.
        /// </summary>
        public class InstructorRating
        {
            public bool IsMine;
            public DateTime ActivityTimeUTC;
            public string ActivityTimeLocalizedShort;
            public string RatingLabel;
            public float RatingValue;
            public string StarImageSelector;
            public string ProfileImageSelector;
            public string Name;
            public string InstructorName;
            public string Comment;

        }

        /// <summary>
        /// One course feedback entry or response shaped for display. Comment is blank until the
        /// entry's publish date has passed.
        /// </summary>
        public class CourseRating
        {
            public bool IsMine;
            public DateTime ActivityTimeUTC;
            public string ActivityTimeLocalizedShort;
            public string RatingLabel;
            public float RatingValue;
            public string StarImageSelector;
            public string ProfileImageSelector;
            public string Name;
            public string Comment;
        }

        /// <summary>
        /// One launchable or reviewable SCORM entry: either an existing attempt, a first play of a
        /// package, or a retake. Synthetic retake entries use -1 for CompletionStatusID and
        /// Scorm_SS_Completion_ID, and Score "0.00".
        /// </summary>
        public class ElearningOption
        {
            public int AttemptNumber;
            public string AttemptStatus;
            public DateTime CompletionDateUTC;
            public string CompletionDateLocalizedShort;
            public int CompletionStatusID;
            public bool IsLaunchPermitted;
            public bool IsReviewPermitted;
            public bool IsDropPermitted;
            public bool IsTrackScore;
            public string IsLaunchNotPermittedReason;
            public string LaunchUrl;
            public string LaunchLabel;
            public int PackageNumber;
            public string Score;
            public int Scorm_SS_Completion_ID;
            public string Title;

        }

        #endregion

        #region properties

        public int TrainingCourseID;
        public string CoursePrefix;
        public int CourseNumber;
        public string Title;
        /// <summary>
        /// Null for courses that have neither multiple days nor multiple sessions.
        /// </summary>
        public string MultiSessionInfo;
        public string Description;
        public string DescriptionFormattedAsHtml;
        public bool IsAllPrereqsCompleted;
        public bool IsPrereqComplianceRequired;
        public bool IsAssessment;
        public bool IsApprovedForElearning;
        public bool IsApprovalPendingForElearning;
        public bool IsApprovalDeniedForElearning;
        public bool InstructorLed;
        public bool IsWishListed;
        public bool IsCourseCompletedSuccessfully;
        public bool IsCurrentlyRegisteredForFutureTrainingEvent;
        public bool IsThirdParty;
        public string ThirdPartySrcUrl;
        /// <summary>
        /// Built from DurationInSeconds. For 300 seconds the format gives " 0h 5m 0s"; removing "
        /// 0h" and " 0s" and trimming leaves "5m".
        /// </summary>
        public string FormattedDuration;
        public bool IsFeedbackDesired;
        public bool ELearningContent;
        public bool HasGenericContent;
        public bool IsActive;
        public int OnDemandContentID;
        /// <summary>
        /// Filled by GetPreReqs, which reuses the same prerequisite status query as
        /// IsAllPrereqsCompleted.
        /// </summary>
        public List<PreReq> PreReqs;
        public List<Event> Events;
        public List<BrasaRa.DataObjects.Resources.ResourceListItem> Resources;
        /// <summary>
        /// May be null when the data layer returns no tag collection.
        /// </summary>
        public List<Tag> Tags;
        public List<Audience> Audiences;
        public List<Sponsor> Sponsors;
        /// <summary>
        /// Holds one page of ratings; NumCourseRatings holds the total across all pages.
        /// </summary>
        public List<CourseRating> PagedCourseRatings;
        public List<InstructorRating> PagedInstructorRatings;
        public List<ElearningOption> ElearningOptions;
        public List<Endorsement> RelatedCourses;
        public bool HasRelatedCourses;
        public int NumCourseRatings;
        public int NumInstructorRatings;
        public TrainingCourseRatings.RatingInfo RatingInfo;
        public string OfficePreferredByLearner;
        public List<PersonalLearningPlan> PersonalLearningPlans;
        public string ProposedNameForNewLearningPlan;
        public string ProposedDeadlineDateStringLocalizedToPlan;
        public int FromLP;
        public bool AllowLearnerRequests;
        public string ViewGenericContentButtonText;
        public string GenericContentConfirmationButtonText;
        public string GenericContentConfirmationText;
        public string GenericContentConfirmationTitle;
        public string GenericContentInstructions;
        /// <summary>
        /// A list of anonymous objects with lowercase members id, completion_date and status, typed
        /// as object so it serializes straight to JSON.
        /// </summary>
        public object GenericContentCompletions;
        public bool ShowScoreInLearningSite;
        public string SelfAttestText;
        public bool IsSelfAttestEnabled;
        public string UrlToThumbnail;
        public bool ShowCompletionBanner;
        public bool HasExpiredCredits;
        public bool IsExpiredAndInstructionsOnly;
        /// <summary>
        /// Serialized as the enum member name rather than its numeric value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public TrainingCourse.OnDemandContentTypes OnDemandContentType;

        /// <summary>
        /// Initialized to an empty list so that it is non-null even before Retrieve assigns it.
        /// </summary>
        public List<DataObjects.SharedModels.RegulatoryAgencyForActivity> RegulatoryAgencies = new List<DataObjects.SharedModels.RegulatoryAgencyForActivity>();

        #endregion /////////////////////// PROPERTIES

        #region utility methods

        /// <summary>
        /// Uses the same status query as GetProposedNameForNewLearningPlan but keeps only rows
        /// whose creator column equals the learner, so shared or assigned plans are excluded.
        /// </summary>
        public static List<PersonalLearningPlan> GetPersonalLearningPlans(TrainingCourse c, User u)
        {
            return (from DataRow lp in (new TrainingLearningPlans()).RetrieveStatusForUser(u.ID, -1, -1, -1, null, false, true).Tables[0].Rows
                    where lp["LP_UserIDCreatedBy"].ToInt() == u.ID
                    select new PersonalLearningPlan()
                    {
                        ID = lp["ID"].ToInt(),
                        Name = lp["LearningPlanName"].ToString()
                    }).ToList();
        }
        /// <summary>
        /// Exempt courses and users whose manager approval policy is Off or Optional are treated as
        /// approved without a lookup. Otherwise the stored approval record decides, and a missing
        /// record yields Unknown.
        /// </summary>
        private static TrainingApproval.ApprovalCodes GetApprovalStatus(TrainingCourse c, User u)
        {
            if (c.IsExemptFromManagerApproval || u.ManagerTrainingCourseApprovalPolicy == SystemConfiguration.ManagerApprovalPolicyValue.Off || u.ManagerTrainingCourseApprovalPolicy == SystemConfiguration.ManagerApprovalPolicyValue.Optional)
            {
                return TrainingApproval.ApprovalCodes.Approved;
            }
            var ta = new TrainingApproval();
            ta.RetrieveByRegistrantAndCourse(u.ID, c.ID);
            if (!ta.Retrieved) { return TrainingApproval.ApprovalCodes.Unknown; }
            return ta.ApprovalCode;
        }
        /// <summary>
        /// Maps each prerequisite row. The lowercase "status" column is read both for the completed
        /// flag and for the display text produced by LearningPlanUtils.
        /// </summary>
        public static List<PreReq> GetPreReqs(TrainingCourse c)
        {
            return (from DataRow item in c.RetrievePreReqStatusForUser().Tables[0].Rows.Cast<DataRow>().ToList()
                    select new PreReq()
                    {
                        TrainingCourseID = item["ID"].ToInt(),
                        Name = item["Title"].ToString(),
                        IsCompletedSuccessfully = item["status"].ToString().StartsWith("1"),
                        CompletionStatus = LearningPlanUtils.GetTrainingCourseStatus(item["status"].ToString())
                    }).ToList();
        }

        /// <summary>
        /// Same rule as IsAllPrereqsCompleted in Retrieve: an empty list counts as complete;
        /// otherwise every entry must be completed.
        /// </summary>
        public static bool GetIsPreReqCompleted(List<PreReq> preReqs)
        {
            return (!preReqs.Any() || preReqs.All(o => o.IsCompletedSuccessfully));
        }

        /// <summary>
        /// Builds the schedule list from the future course schedule. Each visible row is expanded
        /// into one or two entries through GetRegistrationOptions.
        /// </summary>
        private static List<Event> GetEvents(TrainingCourse c, User u)
        {
            var events = new List<Event>();
            // Rows flagged HideFromSelfServiceCenter are dropped before any calendar event is
            // loaded.
            foreach (DataRow row in c.RetrieveFutureCourseSchedule(u.ID, 50).Tables[0].Rows.Cast<DataRow>()
                .Where(row => !Convert.ToBoolean(row["HideFromSelfServiceCenter"])))
            {
                // Each row loads its calendar event separately, which costs one retrieval per row
                // on top of the registration lookups.
                var thisCe = new CalendarEvent();
                thisCe.Retrieve(row["CalendarEventID"].ToInt());
                var regOptions = GetRegistrationOptions(thisCe, u);
                events.AddRange(regOptions.Select(o => new Event
                {
                    IsPreferred = o.IsPreferred,
                    IsOnline = o.IsOnline,
                    Location = o.Location,
                    IsRegistered = o.IsRegistered,
                    OnlineAttendanceUrl = o.VirtualMeetingURL,
                    Room = o.Room,
                    SeatsAvailable = o.SeatsAvailable,
                    CalendarEventID = o.CalendarEventID,
                    StartTimeUTC = thisCe.StartTimeUTC,
                    StartTimeLocalizedLong = LearnerEventModel.GetFormattedStartTimeStringForCalendarEvent(thisCe, u),
                    SessionNumber = c.NumberOfSessions > 1 && thisCe.SessionNumber > 0 ? " (" + string.Format(BrasaRa.DataObjects.DataUtils.GetGlobalResource("Session1"), thisCe.SessionNumber, c.NumberOfSessions) + ")" : string.Empty,
                }));
            }
            // The final order is by location text, then start time, then room. Events at the same
            // place are grouped together rather than listed strictly by time.
            return events.OrderBy(e => e.Location).ThenBy(e => e.StartTimeUTC).ThenBy(e => e.Room).ToList();
        }
        /// <summary>
        /// Returns up to two options for one calendar event. The online option requires virtual
        /// meetings to be enabled and the learner's location not to be in the event's
        /// online-not-allowed list. The physical option requires physical meetings to be enabled.
        /// </summary>
        public static List<RegistrationOption> GetRegistrationOptions(CalendarEvent ce, User u)
        {
            var regOptions = new List<RegistrationOption>();
            // The learner's preferred office is looked up once and compared only against the
            // physical option.
            var prefLoc = User.PreferredOfficeLocation(u.ID);
            if (ce.VirtualMeetingEnabled && !ce.OnlineNotAllowedLocationIDs.Contains(u.LocationID))
            {
                var regOption = new RegistrationOption()
                {
                    IsOnline = true,
                    IsPreferred = ce.LocationLabel.ToLower() == "online",
                    Location = DataUtils.GetGlobalResource("Online1"),
                    SeatsAvailable = ce.VirtualSeatsAvailable,
                    CalendarEventID = ce.ID,
                    VirtualMeetingURL = ce.VirtualMeetingURL
                };
                // Registration is looked up against the event and the user, not against the
                // option, so the lookup is repeated for each option of the same event.
                if (ce.registrant.Retrieve(regOption.CalendarEventID, u.ID)) { regOption.IsRegistered = true; }
                regOptions.Add(regOption);
            }
            if (ce.PhysicalMeetingEnabled)
            {
                var regOption = new RegistrationOption()
                {
                    IsOnline = false,
                    IsPreferred = prefLoc.ToLower() == ce.OfficeLocation.ToLower(),
                    Location = ce.OfficeLocation,
                    Room = ce.RoomNumber,
                    SeatsAvailable = ce.PhysicalSeatsAvailable,
                    CalendarEventID = ce.ID
                };
                if (ce.registrant.Retrieve(regOption.CalendarEventID, u.ID)) { regOption.IsRegistered = true; }
                // Inserting at the front has no lasting effect on order, because the return
                // statement sorts by Location and then Room.
                regOptions.Insert(0, regOption);
            }
            return regOptions.OrderBy(e => e.Location).ThenBy(e => e.Room).ToList();
        }

        /// <summary>
        /// Returns the resource list for the course as provided by the resources data object.
        /// </summary>
        public static List<BrasaRa.DataObjects.Resources.ResourceListItem> GetResources(TrainingCourse c)
        {
            return new BrasaRa.DataObjects.Resources().GetCourseResourcesList(c.ID, true);
        }

        /// <summary>
        /// Rows whose AudienceID is -9999 are left out of the list.
        /// </summary>
        public static List<Audience> GetAudiences(TrainingCourse c, int learnerID)
        {
            var audiences = new List<Audience>();
            audiences.AddRange((from DataRow row in new Audiences().RetrieveAllForTrainingCourse(c.ID, learnerID).Tables[0].Rows.Cast<DataRow>()
                                where row["AudienceID"].ToInt() != -9999
                                select new Audience() { ID = row["AudienceID"].ToInt(), Name = row["Name"].ToString() }));
            return audiences;
        }

        /// <summary>
        /// Maps every department row linked to the course into a Sponsor, with no filtering.
        /// </summary>
        public static List<Sponsor> GetSponsors(TrainingCourse c)
        {
            var sponsors = new List<Sponsor>();
            sponsors.AddRange((from DataRow row in new Departments().RetrieveAllForTrainingCourse(c.ID, false).Tables[0].Rows.Cast<DataRow>()
                               select new Sponsor() { ID = row["DepartmentID"].ToInt(), Name = row["Name"].ToString() }));
            return sponsors;
        }

        /// <summary>
        /// Passes a null result straight through instead of returning an empty list, so callers of
        /// Tags must handle null.
        /// </summary>
        private static List<Tag> GetTags(TrainingCourse c)
        {
            var tags = BrasaRa.DataObjects.Tags.RetrieveAllForTrainingCourse(c.ID, true, true);
            if (tags == null)
            {
                return null;
            }
            return tags.Select(t => new Tag(t)).ToList();
        }

        /// <summary>
        /// Returns an empty list with a count of 0 when instructor feedback is not published or the
        /// course has no evaluation form. Otherwise the data set's second table holds the total
        /// count in its first cell and the first table holds up to numDesiredItems rows.
        /// </summary>
        public static List<InstructorRating> GetInstructorRatings(TrainingCourse c, User u, SystemConfiguration config, out int numInstructorRatings, int numDesiredItems = 5, bool showAnonymous = false)
        {
            numInstructorRatings = 0;
            List<InstructorRating> irs = new List<InstructorRating>();
            if (!config.PublishInstructorFeedback)
            {
                return irs;
            }
            if (!c.EvaluationFormID.HasValue)
            {
                return irs;
            }

            var ds = c.RetrieveInstructorFeedback(u.ID, c.ID, numDesiredItems);
            numInstructorRatings = ds.Tables[1].Rows[0][0].ToInt(0);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // FormatValues packs several fields separated by the character with code 3.
                // Positions used here: 0 name, 4 rating, 5 comment, 6 instructor name. Rows with
                // fewer than 7 fields are skipped.
                var values = dr["FormatValues"].ToString().Split(Convert.ToChar(3));
                if (values.Length < 7) continue;

                // A configuration switch can force anonymity for every entry regardless of the
                // row's own flag.
                var isAnonymous = dr["Social_IsAnonymous"].ToBool() || config.EnsureAllFeedbackIsAnonymous;
                var name = isAnonymous && !showAnonymous ? DataUtils.GetGlobalResource("AnonymousLearner") : values[0];

                var userId = dr["UserID"].ToInt();
                var profileImageSelector = "";
                // The profile picture is loaded only for entries whose name is shown, which is the
                // same condition that decides the name above.
                if (!isAnonymous | showAnonymous)
                {
                    profileImageSelector = User.Get(userId, true).GetCurrentPictureURL();
                }

                bool isMine = (userId == u.ID);
                // A missing or unconvertible activity time falls back to the current UTC time.
                var activityTimeUTC = dr["ActivityTime"].ToDateTime(DateTime.UtcNow);
                var activityTimeLocalizedShort = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, activityTimeUTC));
                // An unparsable rating becomes 0, and that 0 then drives both the star selector
                // and the label.
                var rv = values[4].ToInt(0);
                var starImageSelector = TrainingCourseRatings.GetStarImageSelector(rv.ToDouble(0));
                var ratingLabel = TrainingCourseRatings.GetRatingLabel(rv.ToDouble(0));
                var instructorName = values[6];
                var comment = values[5];

                irs.Add(new InstructorRating()
                {
                    IsMine = isMine,
                    ActivityTimeUTC = activityTimeUTC,
                    ActivityTimeLocalizedShort = activityTimeLocalizedShort,
                    RatingLabel = ratingLabel,
                    RatingValue = rv,
                    StarImageSelector = starImageSelector,
                    ProfileImageSelector = profileImageSelector,
                    Name = name,
                    InstructorName = instructorName,
                    Comment = comment,
                });
            }
            return irs;
        }

        /// <summary>
        /// Same gating and paging contract as GetInstructorRatings. Here the rows mix two activity
        /// types; rows of any type other than 4 or 8 produce no entry.
        /// </summary>
        public static List<CourseRating> GetCourseRatings(TrainingCourse c, User u, SystemConfiguration config, out int numCourseRatings, int numDesiredItems = 5, bool showAnonymous = false)
        {
            numCourseRatings = 0;
            List<CourseRating> crs = new List<CourseRating>();
            if (!config.PublishCourseFeedback)
            {
                return crs;
            }
            if (!c.EvaluationFormID.HasValue)
            {
                return crs;
            }

            var ds = c.RetrieveFeedback(u.ID, c.ID, numDesiredItems);
            numCourseRatings = ds.Tables[1].Rows[0][0].ToInt(0);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                var activityType = dr["ActivityType"].ToInt();
                switch (activityType)
                {
                    // Original feedback row: needs at least 7 fields, with 0 name, 4 rating, 5
                    // comment and 6 publish date.
                    case 4: //CourseRatingFeedback
                        {
                            var values = dr["FormatValues"].ToString().Split(Convert.ToChar(3));
                            // Inside the switch this continue moves on to the next data row rather
                            // than leaving the switch.
                            if (values.Length < 7) continue;

                            var isAnonymous = dr["Social_IsAnonymous"].ToBool() || config.EnsureAllFeedbackIsAnonymous;
                            var name = isAnonymous && !showAnonymous ? DataUtils.GetGlobalResource("AnonymousLearner") : values[0];

                            var userId = dr["UserID"].ToInt();
                            var profileImageSelector = "";
                            if (!isAnonymous | showAnonymous)
                            {
                                profileImageSelector = User.Get(userId, true).GetCurrentPictureURL();
                            }

                            bool isMine = (userId == u.ID);
                            var activityTimeUTC = dr["ActivityTime"].ToDateTime(DateTime.UtcNow);
                            var activityTimeLocalizedShort = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, activityTimeUTC));
                            var rv = values[4].ToInt(0);
                            var starImageSelector = TrainingCourseRatings.GetStarImageSelector(rv.ToDouble(0));
                            var ratingLabel = TrainingCourseRatings.GetRatingLabel(rv.ToDouble(0), null, true);
                            // The first 19 characters are parsed as a SQL style 126 (ISO 8601)
                            // timestamp. A blank or unparsable value becomes config.MaxDate, which
                            // keeps the comment hidden until that date.
                            var publishDate = string.IsNullOrWhiteSpace(values[6]) ? config.MaxDate : DataUtils.ConvertSQL126StringToDateTime(values[6].Substring(0, 19)).GetValueOrDefault(config.MaxDate);
                            // The rating and name are always shown, but the comment text is
                            // released only once its publish date is not later than now.
                            var comment = publishDate <= DateTime.UtcNow && config.PublishCourseFeedback
                                    ? values[5] : "";

                            crs.Add(new CourseRating()
                            {
                                IsMine = isMine,
                                ActivityTimeUTC = activityTimeUTC,
                                ActivityTimeLocalizedShort = activityTimeLocalizedShort,
                                RatingLabel = ratingLabel,
                                RatingValue = rv,
                                StarImageSelector = starImageSelector,
                                ProfileImageSelector = profileImageSelector,
                                Name = name,
                                Comment = comment,
                            });
                            break;
                        }
                    // Response row: needs at least 5 fields, with 0 name, 2 rating, 3 comment and
                    // 4 publish date.
                    case 8: // ResponseToCourseFeedback
                        {
                            var values = dr["FormatValues"].ToString().Split(Convert.ToChar(3));
                            if (values.Length < 5) continue;

                            var isAnonymous = dr["Social_IsAnonymous"].ToBool() || config.EnsureAllFeedbackIsAnonymous;
                            var name = isAnonymous && !showAnonymous ? DataUtils.GetGlobalResource("AnonymousLearner") : values[0];

                            var userId = dr["UserID"].ToInt();
                            var profileImageSelector = "";
                            // Unlike the type 4 branch, this condition does not include
                            // showAnonymous, so an anonymous response never gets a profile
                            // picture.
                            if (!isAnonymous)
                            {
                                profileImageSelector = User.Get(userId, true).GetCurrentPictureURL();
                            }

                            bool isMine = (userId == u.ID);
                            var activityTimeUTC = dr["ActivityTime"].ToDateTime(DateTime.UtcNow);
                            var activityTimeLocalizedShort = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, activityTimeUTC));
                            var rv = values[2].ToInt(0);
                            var starImageSelector = TrainingCourseRatings.GetStarImageSelector(rv.ToDouble(0));
                            var ratingLabel = TrainingCourseRatings.GetRatingLabel(rv.ToDouble(0), null, true);
                            var publishDate = string.IsNullOrWhiteSpace(values[4]) ? config.MaxDate : DataUtils.ConvertSQL126StringToDateTime(values[4].Substring(0, 19)).GetValueOrDefault(config.MaxDate);
                            var comment = publishDate <= DateTime.UtcNow && config.PublishCourseFeedback
                                    ? values[3] : "";

                            crs.Add(new CourseRating()
                            {
                                IsMine = isMine,
                                ActivityTimeUTC = activityTimeUTC,
                                ActivityTimeLocalizedShort = activityTimeLocalizedShort,
                                RatingLabel = ratingLabel,
                                RatingValue = rv,
                                StarImageSelector = starImageSelector,
                                ProfileImageSelector = profileImageSelector,
                                Name = name,
                                Comment = comment,
                            });
                            break;
                        }
                }
            }
            // Sorts newest first by converting the localized display string back to a date.
            // Strings that do not convert sort as DateTime.MinValue and end up last.
            crs = crs.OrderByDescending(cr => cr.ActivityTimeLocalizedShort.ToDateTime(DateTime.MinValue)).ToList();
            return crs;
        }

        /// <summary>
        /// Builds the attempt list for every SCORM package of the course, newest version first.
        /// Each package yields either one initial Play entry or one entry per past attempt, plus a
        /// Retake entry after the last finished attempt when the limits allow it.
        /// </summary>
        public static List<ElearningOption> GetElearningOptions(TrainingCourse c, User u, string desiredSco)
        {
            List<ElearningOption> elearningOptions = new List<ElearningOption>();

            int attemptsAllowed;
            // MaxAttempts of -1 becomes a very large allowance. Any other value gets one added, so
            // a MaxAttempts of 2 gives attemptsAllowed 3.
            if (c.MaxAttempts == -1)
            {
                attemptsAllowed = 999999;
            }
            else
            {
                attemptsAllowed = c.MaxAttempts;
                attemptsAllowed++;
            }

            var ds = (new TrainingCourseFileAttachments(c.ID)).Retrieve(true);

            // Only attachments flagged IsScormPackage are listed. A missing VersionNumber counts
            // as 0 when sorting, but as 1 in the title below.
            var rows = ds.Tables[0].Rows.Cast<DataRow>().Where(attachment => attachment["IsScormPackage"].ToBool()).OrderByDescending(o => o["VersionNumber"].ToInt(0));
            var attempts = ds.Tables[1].Rows;
            // attemptCount counts attempts across every package of the course, so attempts on one
            // version use up the allowance for all versions.
            var attemptCount = attempts.Count;
            foreach (DataRow row in rows)
            {
                var attempNumber = 1;
                var packageNumber = row["PackageNumber"].ToInt(0);
                var isPublic = row["IsPublic"].ToBool();
                var versionNumber = row["VersionNumber"].ToInt(1);
                // Attempts for this package are ordered by completion date; rows without a date
                // sort as the current time.
                var packageAttempts = attempts.Cast<DataRow>().Where(attempt => attempt["training_course_package_number"].ToInt() == packageNumber).OrderBy(o => o["Completion_Date"].ToDateTime(DateTime.UtcNow)).ToList();

                if (packageAttempts.Count == 0)
                {
                    // A package with no attempts gets a single attempt-1 entry. It can be launched
                    // only when attemptCount is below attemptsAllowed and the package is public;
                    // with MaxAttempts 0 and no attempts that is 0 < 1, so launch is allowed.
                    var option = new ElearningOption()
                    {
                        AttemptNumber = attempNumber,
                        AttemptStatus = "",
                        CompletionDateLocalizedShort = "",
                        Title = c.Title + " v" + versionNumber,
                        IsLaunchPermitted = attemptCount < attemptsAllowed && isPublic,
                        IsLaunchNotPermittedReason = "",
                        LaunchLabel = DataUtils.GetGlobalResource("Play"),
                        LaunchUrl = (new BrasaRa.DataObjects.ScormUtils()).GetScormPackageUrLs(c.ID, packageNumber, attempNumber, DataObjects.Paths.GetCourseAttachmentFileFolderRelativePath(c.ID), u.ID, true, desiredSco),
                        PackageNumber = packageNumber
                    };
                    elearningOptions.Add(option);
                }

                // The highest attempt_id marks which attempt may offer a retake. It is 1 when the
                // package has no attempts.
                int lastAttemptNumber = packageAttempts.Count == 0 ? 1 : packageAttempts.Max(attempt => attempt["attempt_id"].ToInt(0));

                foreach (DataRow attempt in packageAttempts)
                {
                    attempNumber = attempt["attempt_id"].ToInt();
                    string attemptStatus = attempt["Status"].ToString();
                    // allowReview is true for Completed or Passed and is passed into the launch
                    // URL. IsReviewPermitted below is set only for Completed.
                    bool allowReview = attempt["CompletionStatusID"].ToInt() == Convert.ToInt32(TrainingCourseCompletionStatuses.Completed) || attempt["CompletionStatusID"].ToInt() == Convert.ToInt32(TrainingCourseCompletionStatuses.Passed);
                    var option = new ElearningOption
                    {
                        AttemptNumber = attempNumber,
                        AttemptStatus = attemptStatus,
                        CompletionDateUTC = attempt["Completion_Date"].ToDateTime(DateTime.UtcNow),
                        CompletionDateLocalizedShort = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, attempt["Completion_Date"].ToDateTime(DateTime.UtcNow))),
                        CompletionStatusID = attempt["CompletionStatusID"].ToInt(),
                        IsTrackScore = attempt["TrackScores"].ToBool(),
                        LaunchLabel = DataUtils.GetGlobalResource("Play"),
                        LaunchUrl = (new BrasaRa.DataObjects.ScormUtils()).GetScormPackageUrLs(c.ID, packageNumber, attempNumber, DataObjects.Paths.GetCourseAttachmentFileFolderRelativePath(c.ID), u.ID, true, desiredSco, false, false, allowReview),
                        PackageNumber = packageNumber,
                        Score = attempt["avg_score"] == DBNull.Value ? "" : string.Format("{0:0.##}", Math.Round(attempt["avg_score"].ToDouble(0), 2)),
                        Scorm_SS_Completion_ID = attempt["id"].ToInt(),
                        Title = c.Title + " v" + versionNumber,
                        IsLaunchNotPermittedReason = "",
                    };

                    // Started and Suspended attempts can always be launched again, labelled Play
                    // or Resume. Dropping them is offered only while attemptCount is below
                    // attemptsAllowed.
                    if (option.CompletionStatusID == Convert.ToInt32(TrainingCourseCompletionStatuses.Started))
                    {
                        option.IsLaunchPermitted = true;
                        option.LaunchLabel = DataUtils.GetGlobalResource("Play");
                        option.IsDropPermitted = attemptCount < attemptsAllowed;
                    }
                    else if (option.CompletionStatusID == Convert.ToInt32(TrainingCourseCompletionStatuses.Suspended))
                    {
                        option.IsLaunchPermitted = true;
                        option.LaunchLabel = DataUtils.GetGlobalResource("Resume");
                        option.IsDropPermitted = attemptCount < attemptsAllowed;
                    }
                    else
                    {
                        if (option.CompletionStatusID == Convert.ToInt32(TrainingCourseCompletionStatuses.Completed))
                        {
                            option.IsReviewPermitted = true;
                            option.LaunchLabel = DataUtils.GetGlobalResource("Review");
                        }
                        // Only the highest-numbered finished attempt can lead to a retake. An
                        // attempt that is not public gets no retake and an empty reason.
                        if (attempNumber == lastAttemptNumber)
                        {
                            if (!isPublic)
                            {
                                option.IsLaunchNotPermittedReason = "";
                            }
                            else if (attemptCount >= attemptsAllowed)
                            {
                                option.IsLaunchNotPermittedReason = DataUtils.GetGlobalResource("MaximumNumberOfRetriesReached");
                            }
                            else
                            {
                                // The retake entry uses attempt number last + 1 and is added to
                                // the list before the finished attempt it follows.
                                var retake = new ElearningOption
                                {
                                    AttemptNumber = attempNumber + 1,
                                    AttemptStatus = "",
                                    CompletionDateUTC = DateTime.MinValue,
                                    CompletionDateLocalizedShort = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, DateTime.MinValue)),
                                    CompletionStatusID = -1,
                                    IsTrackScore = false,
                                    LaunchLabel = DataUtils.GetGlobalResource("Retake"),
                                    LaunchUrl = (new BrasaRa.DataObjects.ScormUtils()).GetScormPackageUrLs(c.ID, packageNumber, attempNumber + 1, DataObjects.Paths.GetCourseAttachmentFileFolderRelativePath(c.ID), u.ID, true, desiredSco),
                                    PackageNumber = packageNumber,
                                    Score = "0.00",
                                    Scorm_SS_Completion_ID = -1,
                                    Title = c.Title + " v" + versionNumber,
                                    IsLaunchPermitted = true,
                                    IsLaunchNotPermittedReason = ""
                                };
                                elearningOptions.Add(retake);
                            }
                        }
                    }
                    elearningOptions.Add(option);
                }
            }
            return elearningOptions;
        }

        #endregion /////////////////////// UTIL METHODS

        /// <summary>
        /// Records a registrant's request for approval to be in a course
        /// </summary>
        public static void RequestElearningApproval(int trainingCourseID, string reason)
        {
            // Acts on the current signed-in user, not a passed-in user ID.
            User me = User.GetCurrentUser(true);
            TrainingApproval ta = new TrainingApproval();
            // An existing record is updated in place. Disapproved is reset to Pending; Pending or
            // Approved keep their current code, and only the date and reason change.
            if (ta.RetrieveByRegistrantAndCourse(me.ID, trainingCourseID))
            {
                ta.LastRequestDate = DateTime.UtcNow;
                ta.EmployeeReason = reason;
                if (ta.ApprovalCode.Equals(TrainingApproval.ApprovalCodes.Disapproved))
                {
                    ta.ApprovalCode = TrainingApproval.ApprovalCodes.Pending;
                }
                ta.Save();
            }
            else
            {
                // A first request creates an Online, Pending record that is not tied to any
                // calendar event.
                ta = new TrainingApproval
                {
                    TrainingTypeID = TrainingApproval.TrainingTypes.Online,
                    CalendarEventID = null,
                    TrainingCourseID = trainingCourseID,
                    RegistrantUserID = me.ID,
                    LastRequestDate = DateTime.UtcNow,
                    StatusUpdateDate = DateTime.UtcNow,
                    EmployeeReason = reason,
                    ApprovalCode = TrainingApproval.ApprovalCodes.Pending
                };
                ta.Save();
            }
        }

        /// <summary>
        /// Returns the learner's completion overrides for the course, oldest first, with dates
        /// formatted in the learner's time zone. Anonymous objects are used so the client receives
        /// the lowercase member names.
        /// </summary>
        public static object GetGenericContentCompletions(int courseID, User u)
        {
            return Database.DataContext().TrainingCourseCompletionOverrides.Where(completion => completion.UserID == u.ID && completion.TrainingCourseID == courseID).OrderBy(completion => completion.Date)
                .Select(completion => new
                {
                    id = completion.ID,
                    completion_date = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, completion.Date)),
                    status = completion.TrainingCourseCompletionStatusID
                }).ToList();
        }

        /// <summary>
        /// Two gates apply: the current user must be in a course audience, and a plan that exists
        /// must have been created by that user. When no plan with the ID is found, nothing is added
        /// and no error is raised.
        /// </summary>
        public static void SaveToExistingLearningPlan(int learningPlanID, int trainingCourseID)
        {
            var currentUserID = User.CurrentUserID;
            if (!new Audiences().UserIsMemberOfTrainingCourseAudience(trainingCourseID, currentUserID))
            {
                throw new Exception("Permission denied to course due to assigned audiences");
            }

            var lp = new TrainingLearningPlan();
            if (lp.Retrieve(learningPlanID)) {
                if (lp.UserIDCreatedBy != currentUserID)
                {
                    throw new Exception("Permission Denied");
                }
                (new TrainingLearningPlans()).AddCourseToPersonalLearningPlan(lp, trainingCourseID, -1, 0);
            }
        }

        /// <summary>
        /// Records a self-attested completion for the current user. It clears the learner's course
        /// subscriptions, inserts a completion override, sends completion notifications, and then
        /// creates or re-dates the evaluation to-do when the course has an evaluation form.
        /// </summary>
        public static async Task SelfAttestCompletion(int courseID)
        {
            using (var dc = Database.DataContext())
            {
                var learner = User.GetCurrentUser(true);
                new TrainingCourse().DeleteSubscriptions(learner.ID, courseID);

                // The status is obtained by parsing the text "101" as a
                // TrainingCourseCompletionStatuses value.
                var status = (TrainingCourseCompletionStatuses)Enum.Parse(typeof(TrainingCourseCompletionStatuses), "101");
                // Single throws when no course row has this ID, before anything is inserted.
                var onDemandFromatID = dc.TrainingCourses.Where(c => c.ID == courseID).Select(c => c.OnDemandLearningFormatID).Single();
                // The override is inserted through the object data source with a score of 100.0
                // and the current UTC time. Its ID is then used to re-read the stored row, so the
                // notification and to-do share the stored Date.
                var completionId = DataObjects.ObjectDataSource.TrainingCourseCompletionOverridesODS.Insert(
                    courseID,
                    status,
                    100.0,
                    DateTime.UtcNow,
                    learner.ID,
                    User.GetCurrentUser(true).TimeZoneID,
                    onDemandFromatID,
                    false,
                    false);

                var completion = dc.TrainingCourseCompletionOverrides.First(d => d.ID == completionId);
                await TrainingCourses.SendCompletionNotifications(courseID, learner.ID, completion.Date, null);

                var trainingCourse = dc.TrainingCourses.First(c => c.ID == courseID);
                if (trainingCourse.EvaluationFormID.HasValue)
                {
                    // Only one pending to-do per learner and course is expected. An existing one
                    // gets its date moved to the completion date; otherwise a new one is inserted.
                    var evaluationSubmission = dc.EvaluationSubmissions.FirstOrDefault(e => e.UserID == learner.ID && e.CourseID == courseID && e.IsTodo);
                    if (evaluationSubmission != null)
                    {
                        evaluationSubmission.Date = completion.Date;
                    }
                    else
                    {
                        var newEvaluationSubmission = new DataObjects.Entities.EvaluationSubmission()
                        {
                            UserID = learner.ID,
                            CourseID = courseID,
                            IsTodo = true,
                            Date = completion.Date,
                            EvaluationFormID = trainingCourse.EvaluationFormID.Value
                        };
                        dc.EvaluationSubmissions.InsertOnSubmit(newEvaluationSubmission);
                    }
                    // Changes are submitted only in the evaluation branch; the earlier insert went
                    // through the data source, not through this context.
                    dc.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Deletes a completion override after confirming it belongs to the current user. When no
        /// row matches the ID, the ownership check passes and Delete is still called with that ID.
        /// </summary>
        public static void RevokeSelfAttestCompletion(int grantId)
        {
            using (var dc = Database.DataContext())
            {
                var grant = dc.TrainingCourseCompletionOverrides.FirstOrDefault(o => o.ID == grantId);
                if (grant != null && grant.UserID != User.CurrentUserID)
                {
                    throw new Exception("Permission Denied");
                }
            }
            DataObjects.ObjectDataSource.TrainingCourseCompletionOverridesODS.Delete(grantId);
        }

        /// <summary>
        /// Proposes a unique default plan name as the configured start text, an optional number,
        /// and a period suffix derived from the configured deadline.
        /// </summary>
        public static string GetProposedNameForNewLearningPlan(SystemConfiguration config, User u) {
            string defaultLearningPlanNameEnd;
            var configuredPeriodEnd = config.LearningPlansDefaultDeadlineDate;
            var defaultLearningPlanNameStart = config.PersonalLearningPlanDefaultName;

            // A deadline on 31 December gives the literal English suffix " for " plus the year.
            // Any other day uses the localized ForXMinusY resource with the previous year and the
            // deadline year.
            if (configuredPeriodEnd.Month != 12 || configuredPeriodEnd.Day != 31)
            {
                defaultLearningPlanNameEnd = " " + string.Format(DataUtils.GetGlobalResource("ForXMinusY"), (configuredPeriodEnd.Year - 1), configuredPeriodEnd.Year);
            }
            else
            {
                defaultLearningPlanNameEnd = string.Format(" for {0}", configuredPeriodEnd.Year);
            }

            //retrieve existing personal learning plans
            int lastBiggestInteger = -1;
            // Every plan row returned by this query is checked against the default pattern, not
            // only plans created by the learner.
            var currentPersonalLearningPlans = (new DataObjects.TrainingLearningPlans()).RetrieveStatusForUser(u.ID, -1, -1, -1, null, false, true);
            if (currentPersonalLearningPlans.Tables.Count > 0)
            {
                // For a matching name, the text between the start and the suffix is isolated. An
                // empty middle counts as 1, a middle that does not convert counts as -1, and the
                // appended 0 keeps Max defined when nothing matches.
                int startIndex = defaultLearningPlanNameStart.Length;
                int endIndex = defaultLearningPlanNameEnd.Length;

                var numbers = (from DataRow lpRow in currentPersonalLearningPlans.Tables[0].Rows
                               select lpRow["LearningPlanName"].ToString()
                               into currentLpName
                               where currentLpName.StartsWith(defaultLearningPlanNameStart)
                                     && currentLpName.EndsWith(defaultLearningPlanNameEnd)
                               select currentLpName.Substring(startIndex)
                                   into afterStart
                                   select afterStart.Remove(afterStart.Length - endIndex)
                                       into theNumberString
                                       select string.IsNullOrEmpty(theNumberString) ? 1 : theNumberString.ToInt(-1)).Concat(new[] { 0 });
                // Example: with the plain default name and one numbered " 3" copy present, the
                // candidates are 1, 3 and 0, so the next number is 4. With no matches it is 1.
                lastBiggestInteger = numbers.Max() + 1;
            }

            // Numbers below 2 add nothing, so the first plan gets the bare name and the second
            // gets " 2". When the query returns no tables the value stays -1 and the bare name is
            // proposed.
            var parenthetical = lastBiggestInteger < 2 ? "" : string.Format(" {0}", lastBiggestInteger);
            return defaultLearningPlanNameStart + parenthetical + defaultLearningPlanNameEnd;
        }

    } // end class
} // end namespace
