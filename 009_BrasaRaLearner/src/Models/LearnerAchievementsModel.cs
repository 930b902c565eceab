/*
 * Builds the data for a learner's achievements page: profile details copied from a User, a paged
 * list of learning plans, credits grouped by credit and credit year, and an Excel export. The
 * constructor fills the instance fields once, while the static methods query the data layer on
 * each call and share one Framework configuration. GetCredits maps report rows into award objects
 * and groups them by credit and by the year offset from GetYearOffset, which measures years
 * against the configured first day of the year. Download gathers courses, plans and events into
 * tables and turns each non-empty table into a workbook sheet.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.WebComponents;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static BrasaRa.DataObjects.SharedModels.Excel;
using System.Net.Http.Headers;
using System.Net.Http;

namespace BrasaRa.Learner.Models
{
  public class LearnerAchievementsModel
  {
    /// <summary>
    /// A single Framework is shared by every member; its configuration supplies MinDate,
    /// FirstDayOfYear and the credits-tab flag.
    /// </summary>
    private static readonly Framework AppFramework = new Framework();
    private static readonly string PeriodReferenceDate = DateTime.UtcNow.ToString();
    public static readonly DateTime StartDate = AppFramework.configuration.MinDate;
    /// <summary>
    /// Static readonly fields are set once, when the type is first used, so EndDate keeps that
    /// moment and does not advance on later requests.
    /// </summary>
    public static readonly DateTime EndDate = DateTime.UtcNow;

    public DateTime FirstDayOfYearLocalized;
    public int LearnerID;
    public string LearnerFullName;
    public string LearnerLocation;
    public string LearnerJob;
    public string LearnerEmail;
    public string LearnerPictureUrl;
    public bool ShowCreditsTab;

    /// <summary>
    /// Returns the default image path when the user is not retrieved or is anonymous, or when the
    /// current picture URL is null or empty; otherwise it returns the user's picture URL.
    /// </summary>
    protected static string GetPictureUrl(int userID)
    {
      var returningValue = "../shared/images/defaultProfileImage.png";
      var user = User.Get(userID, true);

      if (!user.Retrieved)
      {
        return returningValue;
      }

      if (user.Social_IsAnonymous)
      {
        return returningValue;
      }

      var profileUrl = user.GetCurrentPictureURL();

      if (!string.IsNullOrEmpty(profileUrl))
      {
        returningValue = profileUrl;
      }

      return returningValue;
    }

    /// <summary>
    /// Copies display fields from the user and reads two configuration values; the picture URL
    /// comes from a separate User.Get lookup by ID rather than from the passed object.
    /// </summary>
    public LearnerAchievementsModel(User user) {
      LearnerFullName = user.FullName;
      LearnerID = user.ID;
      LearnerLocation = user.Location;
      LearnerJob = user.JobTitle;
      LearnerEmail = user.eMail;
      LearnerPictureUrl = GetPictureUrl(user.ID);
      FirstDayOfYearLocalized = AppFramework.configuration.FirstDayOfYear;
      ShowCreditsTab = AppFramework.configuration.ShowAchievementsCreditTab;
    }

    /// <summary>
    /// One row per credit and credit year, with summed participatory and self-study amounts and the
    /// awards that make up those sums.
    /// </summary>
    public class CreditGroupedByYear
    {
      public int CreditID;
      public int RegulatorID;
      public string CreditName;
      public decimal SumParticipatory;
      public decimal SumSelfStudy;

      // A Credit Year corresponds to the credit tracking year period, 
      // not the actual calendar year based on the date awarded.
      // A YearOffset of zero means the credits were awarded during 
      // the current year. A YearOffset of one means the credits were
      // awarded in the prior year and so on.
      public int YearOffset; 

      // Awards are grouped by credit and credit year, using the
      // original UTC time to ensure proper grouping
      public List<CoursesForCreditsAwarded> CreditAwards;
    }

    /// <summary>
    /// One award row from the learner achievements report, holding both the UTC award date used for
    /// grouping and a localized string used for display.
    /// </summary>
    public class CoursesForCreditsAwarded
    {
      public int CreditID;
      public string CreditName;

      public decimal ParticipatoryCreditsAwarded;
      public decimal SelfStudyCreditsAwarded;

      public int TrainingCourseID;
      public string TrainingCourseName;

      public DateTime DateAwardedUTC;
      public string DateAwardedLocalized;
      public string AwardType;
    }

    /// <summary>
    /// Sort codes "c", "d" and "t" pick completed date, enrollment date or deadline; any other
    /// code, including the default "a", keeps plan-name order.
    /// </summary>
    public static List<PlanUser> GetPlans(User user, string searchText, int page = 1, int? status = null, string sort = "a", string order = "asc") {
      var getPlanUsersOrderBy = PlanUsers.OrderBy.PlanName;
      switch (sort) {
        case "c"://Completed Date
          getPlanUsersOrderBy = PlanUsers.OrderBy.CompletedDate;
          break;
        case "d"://Date Enrolled
          getPlanUsersOrderBy = PlanUsers.OrderBy.DateEnrolled;
          break;
        case "t"://Deadline
          getPlanUsersOrderBy = PlanUsers.OrderBy.Deadline;
          break;
      }
      // A null status lists active plans only, a status of 1 lists active and complete plans, and
      // any other value lists complete plans only; pages hold 20 plans.
      var o = new PlanUsers.Query {
        UserId = user.ID,
        SearchText = searchText,
        View = status.HasValue ? (status == 1 ? PlanUsers.View.ActiveAndComplete : PlanUsers.View.CompleteOnly) : PlanUsers.View.ActiveOnly,
        Page = page,
        PageSize = 20
      };
      o.OnlyShowActivePlans = true;
      o.SearchPlanNamesInsteadOfUserNames = true;
      o.OrderBy = getPlanUsersOrderBy;
      // Only the exact string "desc" gives descending order; any other value sorts ascending.
      o.OrderByDescending = order == "desc";

      var plans = PlanUsers.Get(o);

      return plans.Users.ToList();
    }

    public static List<CreditGroupedByYear> GetCredits(User user, string searchText, int page = 1) {
      var report = new RegulatoryAgencyCredits();
      // The report covers awards from the configured MinDate up to now, filtered by the search
      // text, and only its first table is read.
      var data = report.GetLearnerAchievements(user.ID, AppFramework.configuration.MinDate, DateTime.UtcNow, searchText);
      // The Date column is converted twice: the raw value stays as the UTC date for grouping, and
      // a copy shifted to the learner's time zone becomes the short display string.
      var results = data.Tables[0].Rows.Cast<DataRow>().Select(creditAwardRow => new CoursesForCreditsAwarded {
        CreditID = creditAwardRow["CreditID"].ToInt(0),
        CreditName = creditAwardRow["CreditName"].ToString(),
        ParticipatoryCreditsAwarded = creditAwardRow["CreditsAwarded"].ToDecimal(),
        SelfStudyCreditsAwarded = creditAwardRow["SelfStudyCreditsAwarded"].ToDecimal(),
        DateAwardedUTC = Convert.ToDateTime(creditAwardRow["Date"]),
        DateAwardedLocalized = DataUtils.GetShortMonthDateString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, Convert.ToDateTime(creditAwardRow["Date"]))),
        TrainingCourseID = creditAwardRow["TrainingCourseID"].ToInt(-1),
        TrainingCourseName = creditAwardRow["TrainingCourseName"].ToString(),
        AwardType = creditAwardRow["AwardType"].ToString()
      }).GroupBy(
        c => new {//Returns an anonymous type
          CreditID = c.CreditID,
          CreditName = c.CreditName,
          YearOffset = GetYearOffset(c.DateAwardedUTC)
        },
        (c) => c
      )
      .OrderBy(g => g.Key.YearOffset).ThenBy(g => g.Key.CreditName)
      .Page(page, 20);

      // Paging has already happened on the grouped result, so each page holds up to 20
      // credit-and-year groups, not 20 awards, and the sums below cover every award in each group.
      var groupedCreditsByCreditIDAndYearOffset = results
      .Select(g => new CreditGroupedByYear {
        CreditID = g.Key.CreditID,
        CreditName = g.Key.CreditName,
        YearOffset = g.Key.YearOffset,
        SumParticipatory = g.Sum(c => c.ParticipatoryCreditsAwarded),
        SumSelfStudy = g.Sum(c => c.SelfStudyCreditsAwarded),
        CreditAwards = g.ToList()
      });

      return groupedCreditsByCreditIDAndYearOffset.ToList();
    }

    /// <summary>
    /// Counts how many credit years separate the award from today, where a credit year starts on
    /// the configured month and day.
    /// </summary>
    private static int GetYearOffset(DateTime? dateUTC) {
      if (!dateUTC.HasValue)//No dateUTC means zero years ago.
      {
        return 0;
      }
      // If dateUTC date is into a new year based on learning site
      // program settings, we must adjust the YearOffset accordingly.
      // This ensures that the credits are listed in their correct
      // credit year period.

      // Get the credit years ago the credit was awarded.
      var yearsAgo = (DateTime.Now.Year - dateUTC.Value.Year);

      // If we're ok into the following year when compared
      // to the program's credit settings, subtract one year.
      yearsAgo = (yearsAgo + (dateUTC > new DateTime(dateUTC.Value.Year, AppFramework.configuration.FirstDayOfYear.Month, AppFramework.configuration.FirstDayOfYear.Day) ? -1 : 0));

      // Once today is past this year's start date, a new credit year is under way, so every older
      // award moves one more year back.
      yearsAgo = yearsAgo + (DateTime.Now > new DateTime(DateTime.Now.Year, AppFramework.configuration.FirstDayOfYear.Month, AppFramework.configuration.FirstDayOfYear.Day) ? 1 : 0);

      return yearsAgo;
    }
    
    /// <summary>
    /// Builds the achievements workbook from three sources, all limited to this learner and the
    /// search text except the events, which ignore it.
    /// </summary>
    public static HttpResponseMessage Download(User user, string searchText) {
      var getCoursesResults = (new TrainingReportsCompletions()).GetCourseActivityForExport(pgCompanyID: null, pbIsApproved: false, pgCompanyLocationID: null, lToCompanyLocationID: null, lFromCompanyLocationID: null, lSpecificLearnerID: user.ID, lToManagerID: null, AchievementTypeId: TrainingReportsCompletions.CourseActivityAchievementTypes.All, pTrainingCourseID: null, pgExpirationFromDate: null, pgExpirationToDate: null, searchText: searchText, timeZoneID: user.ssTimeZone, ParticipantsCanAccessCourse: true, adminID: null, userCanAdministerLearningPlans: false, location: "");
      var coursesTable = getCoursesResults.Tables[0];

      var getPlansResults = (new TrainingLearningPlans()).GetLearningPlanDetailForExport(searchText: searchText, pTrainingLearningPlanID: null,pPrefix: "", learnerID: user.ID, managerIdsCSV: null, pUserID: null, companyID: null, companyLocationID: null, toCompanyLocationID: null, fromCompanyLocationID: null, lToManagerID: null, supervisorType: null, UserCanAdministerLearningPlans: false, TimeZoneID: user.ssTimeZone, LoggedInUserID: user.ID, DeadlineType: TrainingLearningPlans.LearningPlanActivityDeadlineTypes.All, LearningPlanStatusType: TrainingLearningPlans.LearningPlanActivityStatusTypes.All, CreatedByType: TrainingLearningPlans.LearningPlanActivityCreatedByTypes.All, Visibility: TrainingLearningPlan.VisibilityType.All, location: null);
      var plansTable = getPlansResults.Tables[0];

      // A page size of Int32.MaxValue fetches all events from the From period in one page, sorted
      // by start time for the sheet.
      var learnerEvents = User.GetEvents(user.ID, search: null, period: User.EventPeriodFilter.From, page: 1, pageSize: Int32.MaxValue).OrderBy(i => i.StartTime);
      User.GetCurrentUser();

      // The events table is built by hand with five columns, so its column names are exactly the
      // ones filled in the loop below.
      var eventsTable = new DataTable();
      eventsTable.Columns.Add("Prefix");
      eventsTable.Columns.Add("Number");
      eventsTable.Columns.Add("Title");
      eventsTable.Columns.Add("Time");
      eventsTable.Columns.Add("Location");

      foreach (var e in learnerEvents) {
        var row = eventsTable.NewRow();
        row["Prefix"] = e.Course.Prefix;
        row["Number"] = e.Course.Number;
        row["Title"] = e.Course.Title;
        row["Time"] = e.TimeStringLocalized;
        row["Location"] = e.Location;
        eventsTable.Rows.Add(row);
      }

      var sheets = new List<SheetData>();

      // Each source becomes a sheet only when it returned rows, so the workbook has one sheet for
      // each non-empty source.
      if (coursesTable.Rows.Count > 0) {
        sheets.Add(new SheetData {
          Name = "Courses",
          Table = coursesTable,
          ColumnOrder = new[] {
            "Date",
            "Status",
            "LearnerName",
            "Title",
            "AchievementType",
            "Score"
          },
          ColumnsToHide = new[] { 
            "AchievementType",
            "RowNum",
            "AttemptID",
            "CourseID",
            "LearnerUserID",
            "CompanyLocationID",
            "CompletionStatusID",
            "Score",
            "NumScore",
            "TrackScores",
            "IsAssessment",
            "eLearningContent",
            "InstructorLed",
            "CalendarEventID",
            "CreditAmount",
            "AchievementTypeID",
            "ShowScoreInLearningSite"
          }
        });
      }

      if (plansTable.Rows.Count > 0) {
        sheets.Add(new SheetData {
          Name = "Plans",
          Table = plansTable,
          ColumnOrder = new[] {
            "Record Type",
            "Learner Name",
            "LP Name",
            "LP % Complete",
            "LP Date Enrolled",
            "LP Deadline",
            "LP Completion Date",
            "Course Title",
            "Course Completion Status",
            "Credit Name",
            "Credits Awarded",
            "Credits Remaining",
          },
          ColumnsToHide = new[] { 
            "Name",
            "LearningPlanID",
            "TrainingCourseID",
            "CreditID",
            "LearnerID",
            "TimeZoneID",
            "RowTypeID",
            "Company",
            "Learner Office",
            "LP Description",
            "Manager",
            "Learner Email",
            "Learner Job Title",
            "Learner Department",
            "Last Login Date",
            "Deadline Type",
            "Deadline Label",
            "LP Enrollment Type",
            "Prerequisite LPs",
            "Auto-Enroll Graduates LP",
            "LP Recurrence",
            "LP Status",
            "CompletedViaGrant",
            "LP Start Date",
            "Credits Required",
            "Credit % Complete",
            "Credit Completion Date",
            "Course Prefix",
            "Course Number",
            "Course Completion Date",
            "LP Visibility/Enrollment",
            "Custom Field 1",
            "Custom Field 2",
            "Custom Field 3",
            "Custom Field 4",
            "Custom Field 5",
            "Custom Field 6",
            "Custom Field 7",
            "Custom Field 8",
            "Custom Field 9",
            "Custom Field 10",
          },
          RowsToCollapse = new[] {
            new RowCollapseCriteria {
              // Rows whose Record Type is Course or Credit are given as collapse criteria for the
              // Plans sheet.
              ColumnName = "Record Type",
              Values = new[] { "Course", "Credit" }
            }
          }
        });
      }

      if (eventsTable.Rows.Count > 0) {
        sheets.Add(new SheetData {
          Name = "Events",
          Table = eventsTable,
          LocalizeDateTimes = false
        });
      }

      // The sheets are written into a new response message with the fixed file name
      // Achievements.xlsx.
      return Excel.Download(new HttpResponseMessage(), sheets: sheets.ToArray(), fileName: "Achievements.xlsx");
    }

  }
}
