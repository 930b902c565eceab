/*
 * Builds the manager's view of a single learning plan: its descriptive fields, linked next plan,
 * prerequisites, required courses and credits, and a per-learner progress list. It also provides a
 * spreadsheet export of plan progress and a manager action that unenrolls a learner. The
 * constructor loads the plan, checks access for personal plans, and then calls GetLearnerStatuses.
 * That method turns each progress row into a LearningPlanStatus with display-ready dates. The
 * constructor then sorts the statuses into either the personal-plan list or the completed,
 * enrolled and not-enrolled lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.DataObjects.Entities;
using BrasaRa.WebComponents;

namespace BrasaRa.Manager.Models
{
  public class ManagerPlanModel
  {
    public PlanFilters Filters;

    public int ID;

    public string Title;

    public string Description;

    public string DescriptionFormattedAsHtml;

    public string Deadline;

    public int NextLearningPlanID;

    public string NextLearningPlanName;

    public bool IsPersonal;

    public bool IsPublic;

    public bool CanEdit;

    public bool IsManagerAssignable;

    public int UserIDCreatedBy;

    public bool DeadlineHasPassed;

    public bool DeadlineTypeIsFixed;
    
    public bool AllowCompletionAfterDeadline;

    public List<Prerequisite> Prerequisites;

    public List<RequiredCourse> RequiredCourses;

    public List<RequiredCredit> RequiredCredits;

    /// <summary>
    /// The learner lists start empty, so whichever group a plan type does not fill stays an empty
    /// list rather than null.
    /// </summary>
    public List<LearningPlanStatus> LearnerStatusForPersonalPlan = new List<LearningPlanStatus>();

    public List<LearningPlanStatus> LearnersCompleted = new List<LearningPlanStatus>();

    public List<LearningPlanStatus> LearnersEnrolled = new List<LearningPlanStatus>();

    public List<LearningPlanStatus> LearnersNotEnrolled = new List<LearningPlanStatus>();

    public ManagerPlanModel(
      DataObjects.User u,
      int id,
      int impersonateManagerId = -1,
      int employeeDepth = -1,
      int locationID = -1,
      string searchText = "")
    {
      Filters = new PlanFilters(u.UserID);

      DataObjects.TrainingLearningPlan learningPlan = new DataObjects.TrainingLearningPlan();
      // A missing plan stops construction before any field is set.
      if (!learningPlan.Retrieve(id))
        throw new Exception("The specified plan does not exist");

      ID = id;
      // Stays -1 for non-personal plans, so the manager clause of CanEdit can only match through a
      // personal plan.
      int? planManagerId = -1;
      if (learningPlan.IsPersonal)
      {
        // The personal plan's creator is the person listed in TrainingLearningPlanEnrolledUsers
        DataObjects.TrainingLearningPlanEnrolledUsers ruu = new DataObjects.TrainingLearningPlanEnrolledUsers();
        // Takes the first enrolled-user row as the plan's owner. An empty result throws on
        // Rows[0], so a personal plan is expected to have at least one enrolled user.
        int planCreatorId = ruu.RetrieveAll(ID).Tables[0].Rows[0]["UserID"].ToInt(-1);
        // Non-administrators pass only when impersonateManagerId manages the owner. With the
        // default of -1 this depends on how IsManagerForUser treats -1.
        if (!UserRole.userIsAdministrator() && !new DataObjects.UserManagers().IsManagerForUser(impersonateManagerId, planCreatorId))
          throw new Exception("The specified manager does not have access to this personal plan.");

        DataObjects.User learner = DataObjects.User.Get(planCreatorId, true);
        planManagerId = learner.DirectManagerID;
      }

      Title = learningPlan.Name;
      Description = learningPlan.Description;
      DescriptionFormattedAsHtml = DataObjects.DataUtils.CreateLinksFromText(learningPlan.Description);
      // Set to false for every plan here, whatever its stored deadline settings are.
      DeadlineTypeIsFixed = false;
      IsPersonal = learningPlan.IsPersonal;
      IsPublic = learningPlan.Public;
      UserIDCreatedBy = learningPlan.UserIDCreatedBy;
      // Editable only for personal plans, when either the viewer or the impersonated manager
      // created the plan. A personal plan created by a manager is also editable when the owner's
      // direct manager is the viewer or the impersonated manager.
      CanEdit = (IsPersonal && (UserIDCreatedBy == u.ID || UserIDCreatedBy == impersonateManagerId) ||
                 (IsPersonal && learningPlan.CreatedByManager && (planManagerId == u.ID || planManagerId == impersonateManagerId)));
      // A public plan counts as manager-assignable even without the explicit allow flag.
      IsManagerAssignable = learningPlan.AllowManagerToAssign || learningPlan.Public;

      NextLearningPlanID = -1;
      NextLearningPlanName = string.Empty;

      if (learningPlan.NextLearningPlanID.HasValue)
      {
        NextLearningPlanID = learningPlan.NextLearningPlanID.Value;

        DataObjects.TrainingLearningPlan nextPlan = new DataObjects.TrainingLearningPlan();
        // If the linked plan cannot be loaded, the ID is kept but the name stays empty.
        if (nextPlan.Retrieve(NextLearningPlanID))
          NextLearningPlanName = nextPlan.Name;
      }

      // Each child list maps one result row to one item, and a missing ID column value becomes -1.
      Prerequisites = (from DataRow row in learningPlan.RetrievePrerequisites().Tables[0].Rows
                       select new Prerequisite
                       {
                         ID = row["PreRequisiteID"].ToInt(-1),
                         Name = row["Name"].ToString()
                       }).ToList();

      RequiredCourses = (from DataRow row in learningPlan.RetrieveTrainingCourses().Tables[0].Rows
                         select new RequiredCourse
                         {
                           ID = row["TrainingCourseID"].ToInt(-1),
                           Name = row["Name"].ToString()
                         }).ToList();

      RequiredCredits = (from DataRow row in learningPlan.RetrieveRequiredCredits().Tables[0].Rows
                         select new RequiredCredit
                         {
                           ID = row["CreditID"].ToInt(-1),
                           CreditName = row["CreditName"].ToString(),
                           AgencyName = row["AgencyName"].ToString(),
                           CreditsRequired = row["CreditsRequired"].ToFloat(),
                           CreditsMaxSelfStudy = row["CreditsMaxSelfStudy"].ToFloat()
                         }).ToList();

      // Only positive depths survive, so 0 and negative selections such as -3 become -1. This
      // value goes to GetLearnerStatuses as the audience id, while employeeDepth itself is passed
      // as the depth.
      var depthOfInterest = employeeDepth > 0 ? employeeDepth : -1;
      
      var learnerStatuses = GetLearnerStatuses(u, learningPlan, impersonateManagerId,
                                             employeeDepth, locationID, depthOfInterest, -1, searchText);

      // A learner without a deadline gets the configured MaxDate, so that row can never mark the
      // plan as overdue. Only learners below 100 percent count.
      DeadlineHasPassed = learnerStatuses.Where(s => s.PercentComplete < 100 && s.DeadlineDateUTC < DateTime.UtcNow).Any();

      AllowCompletionAfterDeadline = true;
      
      if (IsPersonal)
      {
        LearnerStatusForPersonalPlan = learnerStatuses;
      }
      else
      {
        // The completed list can overlap the enrolled list. Enrolled and not-enrolled together
        // hold every status exactly once.
        LearnersCompleted = learnerStatuses.Where(o => o.PercentComplete == 100).ToList();
        LearnersEnrolled = learnerStatuses.Where(o => o.IsEnrolled).ToList();
        LearnersNotEnrolled = learnerStatuses.Where(o => !o.IsEnrolled).ToList();
      }
    }

    /// <summary>
    /// Personal plans ignore every filter argument. For other plans, only a depth of exactly -3
    /// sets the boolean flag passed to the retrieval, and the other arguments are forwarded
    /// unchanged.
    /// </summary>
    protected static List<LearningPlanStatus> GetLearnerStatuses(DataObjects.User u, DataObjects.TrainingLearningPlan plan,
      int impersonatingManagerID, int depthOfInterest, int locationID, int audienceID, int statusID, string searchText)
    {
      DataSet data = plan.IsPersonal ?
        plan.RetrievePersonalPlanEmployeeStatuses() :
        plan.RetrieveManagerEmployeesStatuses(impersonatingManagerID, depthOfInterest == -3, locationID, audienceID,
          statusID, searchText);

      DataObjects.SystemConfiguration sc = new Framework().configuration;
      List<LearningPlanStatus> learningPlanStatuses = new List<LearningPlanStatus>();
      // Remembers the previous row's learner so that consecutive rows for one learner show the
      // name only once.
      int currentLearnerId = -1;

      foreach (DataRow dr in data.Tables[0].Rows)
      {
        // Missing completion and deadline dates default to MaxDate and a missing start defaults to
        // MinDate. The formatting below relies on these sentinels.
        LearningPlanStatus learningPlanStatus = new LearningPlanStatus
        {
          LearningPlanProgressID = dr["LearningPlanProgressID"].ToInt(),
          DateCompletedUTC = dr["DateCompleted"].ToDateTime(sc.MaxDate),
          DeadlineDateUTC = dr["DeadlineDate"].ToDateTime(sc.MaxDate),
          StartDateUTC = dr["StartDate"].ToDateTime(sc.MinDate),
          LearnerID = dr["LearnerID"].ToInt(-1),
          PercentComplete = dr["PercentComplete"].ToInt(),
          IsEnrolled = dr["IsEnrolled"].ToBool(),
          UserIdEnrolledBy = dr["UserIDEnrolledBy"].ToInt(-1),
          EnrolledByManager = dr["EnrolledByManager"].ToBool()
        };

        // Blanking applies only to adjacent rows. Learners 5, 5, 7, 5 show names on the first,
        // third and fourth rows, so the query's row order decides the grouping.
        learningPlanStatus.LearnerName = learningPlanStatus.LearnerID == currentLearnerId ? string.Empty : dr["LearnerName"].ToString();
        currentLearnerId = learningPlanStatus.LearnerID;

        learningPlanStatus.PictureUrl = LegacyManagerAppModel.GetPictureUrl(learningPlanStatus.LearnerID);

        // A start more than 100 years back, such as the MinDate default, shows empty. When the
        // deadline is more than 100 years ahead, meaning none, the start shows date, time and the
        // plan's zone abbreviation. Otherwise it shows the date alone.
        learningPlanStatus.StartDateLocalized = learningPlanStatus.StartDateUTC < DateTime.Now.AddYears(-100) ? string.Empty :
          (learningPlanStatus.DeadlineDateUTC >= DateTime.Now.AddYears(100) ?
            DataUtils.GetShortMonthDateTimeString(learningPlanStatus.StartDateUTC) + " " + TimeZoneUtils.GetAbbreviation(plan.ssTimeZone, learningPlanStatus.StartDateUTC) :
            DataUtils.GetShortMonthDateString(learningPlanStatus.StartDateUTC) ?? "");

        // Completion dates are converted into the viewing user's time zone before formatting,
        // unlike start and deadline, which use the plan's zone abbreviation.
        learningPlanStatus.DateCompletedLocalized = learningPlanStatus.DateCompletedUTC > DateTime.Now.AddYears(100) ? string.Empty : DataUtils.GetShortMonthDateString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, learningPlanStatus.DateCompletedUTC));

        // Note: this date has 1 second subtracted from it to keep us from falling over midnight
        learningPlanStatus.DeadlineDateLocalized =
          learningPlanStatus.DeadlineDateUTC > DateTime.Now.AddYears(100) ? string.Empty : 
          DataUtils.GetShortMonthDateTimeString(learningPlanStatus.DeadlineDateUTC.AddSeconds(-1)) + " " + TimeZoneUtils.GetAbbreviation(plan.ssTimeZone, learningPlanStatus.DeadlineDateUTC);

        // Output order matches the dataset's row order.
        learningPlanStatuses.Add(learningPlanStatus);
      }

      return learningPlanStatuses;
    }

    public static HttpResponseMessage Download(DataObjects.User user, int planID, int impersonatingManagerID, int depthOfInterest, int locationID, int statusID, string searchText)
    {
      DataObjects.TrainingLearningPlan tlp = new DataObjects.TrainingLearningPlan();
      if (!tlp.Retrieve(planID))
        throw new Exception("Requested plan could not be found");

      // Uses the same positive-only depth-to-audience rule as the constructor.
      int audienceID = depthOfInterest > 0 ? depthOfInterest : -1;

      DataObjects.TrainingLearningPlans tlps = new DataObjects.TrainingLearningPlans();
      // Filter arguments map to the export query the same way they map to the on-screen status
      // query, including the -3 depth flag.
      DataTable allLearningPlanProgresses = tlps.GetLearningPlanManagerDetailForExport(planID, impersonatingManagerID, depthOfInterest == -3, locationID, audienceID, statusID, searchText).Tables[0];

      var sheets = new[]
      {
        new Excel.SheetData
        {
          // One worksheet holds plan rows plus nested course and credit rows. ColumnOrder and
          // ColumnsToHide refer to column names that the export query returns.
          Name = "Plan Users",
          Table = allLearningPlanProgresses,
          ColumnOrder = new []{"Record Type", "Plan Name", "Learner Name", "Learner Email", "Learner Job Title", "Learner Office", "Status", "Date Enrolled", "Plan % Complete", "Deadline", "Start Date", "Plan Completion Date", "Course Title", "Course Completion Status", "Course Completion Date", "Course Score", "Credit Name", "Credit Completion Status", "Credit Completion Date", "Credits Required", "Credits Awarded", "Credits Needed", "Participatory Credits Needed" },
          ColumnsToHide = new []{"Name", "TimeZoneID", "RowTypeID", "Enrollment Type", "Completed via Grant"},
          RowsToCollapse = new []
          {
            new Excel.RowCollapseCriteria
            {
              // Rows whose Record Type is Course or Credit are the ones marked for collapsing, so
              // the plan-level rows stay as the outer level.
              ColumnName = "Record Type",
              Values = new []{"Course","Credit"}
            }
          }
        }
      };

      // Returns a new response with the workbook and file name supplied by the Excel helper.
      return Excel.Download(new HttpResponseMessage(), sheets, "Plan Users.xlsx");
    }

    public static void RemoveUser(int planID, int learnerID)
    {
      DataObjects.User currentUser = DataObjects.User.GetCurrentUser(true);
      int managerID = currentUser.UserID;

      // Access requires administrator rights or the manager flag. Only after that are the learner,
      // the plan and the enrollment looked up, and each missing one throws.
      if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
        throw new SecurityException("You do not have access to the manager functions");
      
      DataObjects.User learner = DataObjects.User.Get(learnerID, true);

      if (!learner.Retrieved)
        throw new Exception($"The requested learner id {learnerID} does not exist.");

      DataObjects.TrainingLearningPlan tlp = new DataObjects.TrainingLearningPlan();
      if (!tlp.Retrieve(planID))
        throw new Exception($"The requested learning plan id {planID} does not exist.");

      // The enrollment is looked up by plan and learner, so a learner not enrolled in the plan
      // throws rather than being silently ignored.
      DataObjects.TrainingLearningPlanEnrolledUser tlpeuser = new DataObjects.TrainingLearningPlanEnrolledUser(tlp, learnerID);
      if (!tlpeuser.Retrieve())
        throw new Exception($"Learner id {learnerID} not enrolled in learning plan id {planID}");

      // Only for plans that are not personal, and only if either:
      // - The current manager created the enrollment
      // OR
      // - The enrollment was created by a manager,
      //    the learner has a manager listed
      //    AND
      //    the current manager is the learner's manager
      if (!tlp.IsPersonal && (tlpeuser.UserIDCreatedBy == managerID ||
                              (tlpeuser.CreatedByManager && learner.HasManager && learner.ManagerIs(managerID))))
      {
        // Deletion and logging happen together, only when the condition passes. A refused removal
        // returns quietly, with no exception and no log entry.
        tlpeuser.Delete();
        // The log records the acting manager, the plan, the learner and the plan name, with the
        // learner id supplied in two argument positions.
        new DataObjects.ActivityLog().AddLogEntry(
                managerID, 
                tlp.ID,
                learner.ID,
                DataObjects.ActivityLog.ActivityTypeID.LearningPlanRemoveByManager, 
                learnerID,
                tlp.Name);
      }
    }

    /// <summary>
    /// Filter choices for the view. Locations are the same for every manager, while depth options
    /// depend on the manager id.
    /// </summary>
    public class PlanFilters
    {
      public List<DataObjects.SharedModels.FilterItem<int>> Locations;

      public List<DataObjects.SharedModels.FilterItem<int>> Depths;

      public PlanFilters(int managerId)
      {
        // Legacy filter items are converted to the shared FilterItem<int> type.
        Locations = LegacyManagerAppModel.CastToNewFilterType(LegacyManagerAppModel.GetLocationFilterItems());
        Depths = LegacyManagerAppModel.CastToNewFilterType(LegacyManagerAppModel.GetDepthFilterItems(managerId));
      }
    }

    /// <summary>
    /// One prerequisite plan row: the ID comes from PreRequisiteID, or -1 when missing.
    /// </summary>
    public class Prerequisite
    {
      public int ID;

      public string Name;
    }

    /// <summary>
    /// A course the plan requires, taken from a TrainingCourseID and Name row.
    /// </summary>
    public class RequiredCourse
    {
      public int ID;

      public string Name;
    }

    /// <summary>
    /// A credit requirement, with amounts read as floats so fractional credits are kept.
    /// </summary>
    public class RequiredCredit
    {
      public int ID;

      public string CreditName;

      public string AgencyName;

      public float CreditsRequired;

      public float CreditsMaxSelfStudy;
    }

    /// <summary>
    /// One learner's progress row. UTC dates keep the MinDate and MaxDate sentinels, and the
    /// Localized strings are empty when the sentinel applies.
    /// </summary>
    public class LearningPlanStatus
    {
      public int LearnerID;

      /// <summary>
      /// Empty for repeated consecutive rows of the same learner.
      /// </summary>
      public string LearnerName;

      public string PictureUrl;

      public DateTime StartDateUTC;

      public string StartDateLocalized;

      public DateTime DeadlineDateUTC;

      public string DeadlineDateLocalized;

      public int PercentComplete;

      public bool IsPersonal;

      public DateTime DateCompletedUTC;

      public string DateCompletedLocalized;

      public bool IsEnrolled;

      public int UserIdEnrolledBy;

      public int ManagerUserID;

      public bool EnrolledByManager;

      public int LearningPlanProgressID;
    }
  }
}
