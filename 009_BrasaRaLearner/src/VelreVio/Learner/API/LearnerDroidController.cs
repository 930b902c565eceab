using System;
using System.Linq;


#if isPublicLibrary
namespace VelreVio.Learner.API
	{
	public class LearnerDroidController : VelreVio.Learner.API._ApiControllerBase
		{
		public static Learner_App_Kickstarter_Results Get()
			{
			int userID = VelreVio.DataObjects.User.CurrentUserID;
			
			DataObjects.ActivityLog a = new DataObjects.ActivityLog();
			bool isActivePayingUser = DataObjects.Users.IsEmployeePayingUser(userID);
			a.AddLogEntry(userID, userID, userID, DataObjects.ActivityLog.ActivityTypeID.DroidKickstarter, userID, string.Format("{0} Time From Touch: {1} Destination: {2}", ((VelreVio.DataObjects.User.IsEmployeeUser) ? "Employee" : ((DataObjects.Users.IsExternalUser) ? "External" : "")), DataObjects.APIActivityRequest.AMOUNT_OF_TIME_FOR_TRANSACTION + "ms", isActivePayingUser.ToString().ToUpper()));

			Learner_App_Kickstarter_Results r = new Learner_App_Kickstarter_Results();
			

			DataObjects.Entities.DataContext dc =  new DataObjects.Entities.DataContext(DataObjects.Database.DataContext());
			dc.ObjectTrackingEnabled = false;
			
			var user = dc.DataImportUsers.Where(u => u.ID == VelreVio.DataObjects.User.CurrentUserID).First();
			r.First_Name = user.FirstName;
			r.Last_Name = user.LastName;
			r.Email = user.EmailAddress;
			r.User_ID = VelreVio.DataObjects.User.CurrentUserID;

			var nextcontinuecourseCreditCourse = (from tr in dc.CourseDatas
												  where (tr.UserID == VelreVio.DataObjects.User.CurrentUserID)
												  where (tr.CreditCourseID > 0)
												  where (tr.DateCompleted == null)
												  where (tr.DateDropped == null)
												  orderby (tr.LastEntered)
												  descending select new { tr.CreditCourseID }).FirstOrDefault();

			var mostRecentCreditCourse = (from tr in dc.CourseDatas
										  where (tr.UserID == VelreVio.DataObjects.User.CurrentUserID)
										  where (tr.CreditCourseID > 0)
										  orderby (tr.LastEntered)
										  descending select new { tr.CreditCourseID }).FirstOrDefault();

			var nextcontinuecourse = dc.TrainingCourses.Where(m => m.ID == ((nextcontinuecourseCreditCourse != null) ? nextcontinuecourseCreditCourse.CreditCourseID : 0)).FirstOrDefault();

			var mostRecentCourse = dc.TrainingCourses.Where(m => m.ID == ((mostRecentCreditCourse != null) ? mostRecentCreditCourse.CreditCourseID : 0)).FirstOrDefault();

			TrainingCourses tc = new TrainingCourses();

			var nextcontinuecourseNum = ((nextcontinuecourse == null) ? "" : ((!String.IsNullOrEmpty(nextcontinuecourse.Number.Trim())) ? (Convert.ToInt32(nextcontinuecourse.Number) < 10 ? "0" + nextcontinuecourse.Number : nextcontinuecourse.Number) : ""));
			var mostRecentCourseNum = ((mostRecentCourse == null) ? "" : ((!String.IsNullOrEmpty(mostRecentCourse.Number.Trim())) ? (Convert.ToInt32(mostRecentCourse.Number) < 10 ? "0" + mostRecentCourse.Number : mostRecentCourse.Number) : ""));

			r.Latest_Course = ((mostRecentCourse == null) ? "" : string.Format("{0}{1}: {2}", mostRecentCourse.Prefix, mostRecentCourseNum, mostRecentCourse.Title));
			r.Latest_Course_Id = ((mostRecentCourse == null) ? 0 : mostRecentCourse.ID);
			r.Continue_Course_Id = ((nextcontinuecourse == null) ? 0 : nextcontinuecourse.ID);
			r.Continue_Course = ((nextcontinuecourse == null) ? "" : string.Format("{0}{1}: {2}", nextcontinuecourse.Prefix, nextcontinuecourseNum, nextcontinuecourse.Title));
			r.Image = @"~\"+VelreVio.DataObjects.Database.DataDirectory+@"\TrainingCourseImages\" + ((nextcontinuecourse == null) ? "default" : tc.CoursePicExists(nextcontinuecourse.ID)) + ".png";
			r.Can_Edit_Groups_Alerts = ((VelreVio.DataObjects.User.IsUSAdministrator || VelreVio.DataObjects.User.IsGroupResponsible) || VelreVio.DataObjects.User.IsCourseDirector);
			r.All_Count = (int)dc.TrainingCourses.GetAllCount(VelreVio.DataObjects.User.CurrentUserID, VelreVio.DataObjects.User.IsEmployeeUser);
			r.Courses_Count = (int)dc.TrainingCourses.RetrieveCatalogCount(VelreVio.DataObjects.User.CurrentUserID, "");
			r.Conversations_Count = TrainingWallConversations.select_count_totalNewPosts(VelreVio.DataObjects.User.CurrentUserID, 0);
			//Get unread private messages count and add it to the Conversations_Count
			string sprocParams = "@UserID=" + VelreVio.DataObjects.User.CurrentUserID;
			SchoolCenterPortalPrototypeObjectDataSource privateMessages = (SchoolCenterPortalPrototypeObjectDataSource)HttpContext.Current.Application["ObjectDataSource"];
			DataTable dt = privateMessages.GetObjectBySprocParams("[rp_User_get_attentionNeededPostsCount]", sprocParams);
			int privateMessagesCount = int.Parse(dt.Rows[0][0].ToString());
			r.Conversations_Count += privateMessagesCount;

			r.Library_In_Progress_Count = (int)dc.TrainingCourses.RetrieveCatalogCountByCheckInProgress(VelreVio.DataObjects.User.CurrentUserID, "");
			r.Library_Not_Completed_Count = (int)dc.TrainingCourses.RetrieveCatalogCountByNotCheckedOff(VelreVio.DataObjects.User.CurrentUserID, "");
			r.Library_Completed_Count = (int)dc.TrainingCourses.RetrieveCatalogCountByCheckedOff(VelreVio.DataObjects.User.CurrentUserID, "");

			r.Learning_Plans_Count = new TrainingLearningPlans().RetrieveByUser(VelreVio.DataObjects.User.CurrentUserID).Count();
			r.Events_Count = new CalendarEvent().RetrieveAllByUserIDCount(VelreVio.DataObjects.User.CurrentUserID);
			r.Library_Subscriptions_Count = TrainingSubscriptions.GetSubscriptionsCount(VelreVio.DataObjects.User.CurrentUserID);
			r.Groups_Count = (VelreVio.DataObjects.User.IsEmployeeUser) ? TrainingWallGroups.GetShallowDataTable(VelreVio.DataObjects.User.CurrentUserID).Rows.Count : 0;
			r.Library_In_Progress_Indicator = (r.Library_In_Progress_Count > 0);
			r.Library_Not_Completed_Indicator = (r.Library_Not_Completed_Count > 0);
			r.Library_Completed_Indicator = (r.Library_Completed_Count > 0);
			r.Is_Active_Paying_User = isActivePayingUser;
			r.Plan_Code_Changed = false;
			r.Reg_Code = VelreVio.DataObjects.User.CurrentUserGTS().RegistrationCode;
			r.BaseUrl = VelreVio.DataObjects.Database.DataDirectory;
			r.Is_Employee_User = VelreVio.DataObjects.User.IsEmployeeUser;
			r.Employee_Attestation_Agreement_Updated = false;
			r.External_User_Unpaid_Assignment_Count = 0;
			r.User_Term_Agreement_Updated = false;


			return r;
			}
		}

	public class Learner_App_Kickstarter_Results
		{
		public string First_Name
			{
			get;
			set;
			}

		public string Last_Name
			{
			get;
			set;
			}

		public string Email
			{
			get;
			set;
			}

		public int User_ID
			{
			get;
			set;
			}

		public string Latest_Course
			{
			get;
			set;
			}

		public int Latest_Course_Id
			{
			get;
			set;
			}

		public bool Can_Edit_Groups_Alerts
			{
			get;
			set;
			}

		public int Courses_Count
			{
			get;
			set;
			}

		public int All_Count
			{
			get;
			set;
			}

		public int Library_In_Progress_Count
			{
			get;
			set;
			}

		public int Library_Not_Completed_Count
			{
			get;
			set;
			}

		public int Library_Completed_Count
			{
			get;
			set;
			}

		public int Conversations_Count
			{
			get;
			set;
			}

		public int Learning_Plans_Count
			{
			get;
			set;
			}

		public int Events_Count
			{
			get;
			set;
			}

		public int Library_Subscriptions_Count
			{
			get;
			set;
			}

		public int Groups_Count
			{
			get;
			set;
			}

		public bool Library_In_Progress_Indicator
			{
			get;
			set;
			}

		public bool Library_Not_Completed_Indicator
			{
			get;
			set;
			}

		public bool Library_Completed_Indicator
			{
			get;
			set;
			}

		public int Continue_Course_Id
			{
			get;
			set;
			}

		public string Continue_Course
			{
			get;
			set;
			}

		public bool Is_Active_Paying_User
			{
			get;
			set;
			}

		public string Image
			{
			get;
			set;
			}

		public bool Plan_Code_Changed
			{
			get;
			set;
			}

		public string Reg_Code
			{
			get;
			set;
			}

		public string BaseUrl
			{
			get;
			set;
			}
			public bool Is_Employee_User
			{
			get;
			set;
			}

		public int External_User_Unpaid_Assignment_Count
			{
			get;
			set;
			}
		public bool User_Term_Agreement_Updated
			{
			get;
			set;
			}

		public bool Employee_Attestation_Agreement_Updated
		{
			get;
			set;
		}
	}
	}
#else
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using DataObjects = BrasaRa.DataObjects;
using System.Data;
using System.Data.Linq;
using Newtonsoft.Json;
using System.Web;

namespace VelreVio.Learner.API
	{
	public class LearnerDroidController : BrasaRa._ApiControllerBase
		{
		public Model Get()
			{
			int userID = BrasaRa.DataObjects.User.CurrentUserID;
			
			DataObjects.ActivityLog a = new DataObjects.ActivityLog();
			bool isActivePayingUser = DataObjects.Users.IsEmployeePayingUser(userID);
			a.AddLogEntry(userID, userID, userID, DataObjects.ActivityLog.ActivityTypeID.DroidKickstarter, userID, string.Format("{0} Time From Touch: {1} Destination: {2}", ((BrasaRa.DataObjects.User.IsEmployeeUser) ? "Employee" : ((DataObjects.Users.IsExternalUser) ? "External" : "")), DataObjects.APIActivityRequest.AMOUNT_OF_TIME_FOR_TRANSACTION + "ms", isActivePayingUser.ToString().ToUpper()));

			Model r = new Model();
			
			DataObjects.Entities.DataContext dc =  new DataObjects.Entities.DataContext(DataObjects.Database.DataContext());



			DataObjects.Entities.DataImportUserAnnouncedUpdate userannouncedupdate = dc.DataImportUserAnnouncedUpdates.SingleOrDefault(m => m.ID == BrasaRa.DataObjects.User.CurrentUserID);
			if (userannouncedupdate != null)
				{
				DateTime announce = Convert.ToDateTime(userannouncedupdate.CurrentAnnouncedTime);
				if (new BaseMethods().GetRemainingDuration(DateTime.UtcNow, announce) > 0)
					{
					userannouncedupdate.LastSeenTime = Convert.ToDateTime(userannouncedupdate.CurrentAnnouncedTime);
					userannouncedupdate.CurrentAnnouncedTime = null;
					dc.SubmitChanges();
					}
				}
			dc.ObjectTrackingEnabled = false;



			var userInformation = dc.DataImportUsers.Where(u => u.ID == BrasaRa.DataObjects.User.CurrentUserID)
							.Select(u1 => new { u1.FirstName, u1.LastName, EmailAddress = u1.EMail })
									.FirstOrDefault();

			var nextcontinuecourseCreditCourse = dc.CourseDatas.Where(tr => tr.UserID == BrasaRa.DataObjects.User.CurrentUserID)
			.Where(tr => tr.CreditCourseID > 0)
			.Where(tr => tr.DateCompleted == null)
			.Where(tr => tr.DateDropped == null)
			.Select(m => new { m.ID, m.CreditCourseID, m.LastEntered })
			.OrderByDescending(m1 => m1.LastEntered)
			.Select(m2 => m2.CreditCourseID)
			.FirstOrDefault();


			var mostRecentCreditCourse = dc.CourseDatas.Where(tr => tr.UserID == BrasaRa.DataObjects.User.CurrentUserID)
						.Where(tr => tr.CreditCourseID > 0)
						.Select(m => new { m.ID, m.CreditCourseID, m.LastEntered })
						.OrderByDescending(m1 => m1.LastEntered)
							.Select(m2 => m2.CreditCourseID)
								.FirstOrDefault();
												  
			var nextcontinuecourse = dc.TrainingCourses.Where(m => m.ID == ((nextcontinuecourseCreditCourse > 0) ? nextcontinuecourseCreditCourse : nextcontinuecourseCreditCourse))
									.Select(m1 => new { m1.ID, m1.Prefix, m1.Number, m1.Title, m1.OnDemandLearningFormatID })
									.FirstOrDefault();

			var mostRecentCourse = dc.TrainingCourses.Where(m => m.ID == ((mostRecentCreditCourse > 0) ? mostRecentCreditCourse : mostRecentCreditCourse))
									.Select(m1 => new { m1.ID, m1.Prefix, m1.Number, m1.Title, m1.OnDemandLearningFormatID })
								.FirstOrDefault();

			TrainingCourses tc = new TrainingCourses();

			var nextcontinuecourseNum = ((nextcontinuecourse == null) ? "" : ((!String.IsNullOrEmpty(nextcontinuecourse.Number.ToString().Trim())) ? (Convert.ToInt32(nextcontinuecourse.Number) < 10 ? "0" + nextcontinuecourse.Number : nextcontinuecourse.Number.ToString()) : ""));
			var mostRecentCourseNum = ((mostRecentCourse == null) ? "" : ((!String.IsNullOrEmpty(mostRecentCourse.Number.ToString().Trim())) ? (Convert.ToInt32(mostRecentCourse.Number) < 10 ? "0" + mostRecentCourse.Number : mostRecentCourse.Number.ToString()) : ""));

			var externalUnpaidAssignmentPolicy = DataObjects.Users.HasExternalUnpaidAssignmentPolicy(userID);

			r.Initialize(userInformation.FirstName, userInformation.LastName, userInformation.EmailAddress);

			r.Latest_Course = ((mostRecentCourse == null) ? "" : string.Format("{0}{1}: {2}", mostRecentCourse.Prefix, mostRecentCourseNum, mostRecentCourse.Title));

			r.Latest_Course_Id = ((mostRecentCourse == null) ? 0 : mostRecentCourse.ID);
			r.Latest_Course_Format_ID = ((mostRecentCourse == null) ? 0 : mostRecentCourse.OnDemandLearningFormatID);
			
			r.Continue_Course_Id = ((nextcontinuecourse == null) ? 0 : nextcontinuecourse.ID);
			r.Continue_Course = ((nextcontinuecourse == null) ? "" : string.Format("{0}{1}: {2}", nextcontinuecourse.Prefix, nextcontinuecourseNum, nextcontinuecourse.Title));
			r.Continue_Course_Latest_Format_ID = ((nextcontinuecourse == null) ? 0 : nextcontinuecourse.OnDemandLearningFormatID);
			r.BaseImageUrl = BrasaRa.DataObjects.Database.DataDirectory + @"/";
			r.Image=BrasaRa.DataObjects.Database.DataDirectory+@"/TrainingCourseImages/" + ((nextcontinuecourse==null) ? "default" : tc.CoursePicExists(nextcontinuecourse.ID)) + ".png";
			
			var booleanmodel = dc.rp_User_checkUserBools(BrasaRa.DataObjects.User.CurrentUserID).FirstOrDefault();
			bool isUSAdmin = ((booleanmodel.IsUSAdmin.HasValue) ? booleanmodel.IsUSAdmin.Value : false);
			r.Can_Edit_Groups_Alerts = isUSAdmin || booleanmodel.IsGroupResponsible || BrasaRa.DataObjects.User.IsCourseDirector;
			r.All_Count = (int)dc.TrainingCourses.GetAllCount(BrasaRa.DataObjects.User.CurrentUserID, BrasaRa.DataObjects.User.IsEmployeeUser);

			r.Courses_Count = (int)dc.TrainingCourses.RetrieveCatalogCount(BrasaRa.DataObjects.User.CurrentUserID, "");


			r.Conversations_Count = TrainingWallConversations.select_count_totalNewPosts(BrasaRa.DataObjects.User.CurrentUserID, 0);
			//Get unread private messages count and add it to the Conversations_Count
			string sprocParams = "@UserID=" + BrasaRa.DataObjects.User.CurrentUserID;
			SchoolCenterPortalPrototypeObjectDataSource privateMessages = (SchoolCenterPortalPrototypeObjectDataSource)HttpContext.Current.Application["ObjectDataSource"];
			using (DataTable dt = privateMessages.GetObjectBySprocParams("[rp_User_get_attentionNeededPostsCount]", sprocParams))
				{
				int privateMessagesCount = int.Parse(dt.Rows[0][0].ToString());
				r.Conversations_Count += privateMessagesCount;
			}

			r.Library_In_Progress_Count = (int)dc.TrainingCourses.RetrieveCatalogCountByCheckInProgress(BrasaRa.DataObjects.User.CurrentUserID, "");
			r.Library_Not_Completed_Count = (int)dc.TrainingCourses.RetrieveCatalogCountByNotCheckedOff(BrasaRa.DataObjects.User.CurrentUserID, "");
			r.Library_Completed_Count = (int)dc.TrainingCourses.RetrieveCatalogCountByCheckedOff(BrasaRa.DataObjects.User.CurrentUserID, "");

			r.Learning_Plans_Count = new TrainingLearningPlans().RetrieveByUser(BrasaRa.DataObjects.User.CurrentUserID).Count();

			string CalendarEventsOptions="EventsKickstarterData";
			System.Data.Linq.DataContext CalendarDC = (System.Data.Linq.DataContext)HttpContext.Current.Application[CalendarEventsOptions];
			System.Data.Linq.Table<SitePap_sp_CalendarEventRetrieveAllByUserIDResult> CalTables = CalendarDC.GetTable<SitePap_sp_CalendarEventRetrieveAllByUserIDResult>();
			var calendareventsret = CalTables.FromSqlQuery("rp_Training_CalendarEvents_select_allByUserIDCount @userID={0}", BrasaRa.DataObjects.User.CurrentUserID).FirstOrDefault().Conversations_Count; 
			r.Events_Count = calendareventsret;

			r.Library_Subscriptions_Count = TrainingSubscriptions.GetSubscriptionsCount(BrasaRa.DataObjects.User.CurrentUserID);
			r.Groups_Count = (BrasaRa.DataObjects.User.IsEmployeeUser) ? TrainingWallGroups.select_totalGroupsWithAccess(BrasaRa.DataObjects.User.CurrentUserID) : 0;
			r.Library_In_Progress_Indicator = (r.Library_In_Progress_Count > 0);
			r.Library_Not_Completed_Indicator = (r.Library_Not_Completed_Count > 0);
			r.Library_Completed_Indicator = (r.Library_Completed_Count > 0);
			r.Is_Active_Paying_User = isActivePayingUser;
			r.Plan_Code_Changed = false;
			r.Reg_Code = BrasaRa.DataObjects.User.CurrentUserGTS().RegistrationCode;
			r.BaseUrl = BrasaRa.DataObjects.Database.DataDirectory;
			r.Is_Employee_User = BrasaRa.DataObjects.User.IsEmployeeUser;
			r.Employee_Attestation_Agreement_Updated = false;
			r.External_User_Unpaid_Assignment_Count = ((externalUnpaidAssignmentPolicy) ?
				dc.rp_Training_Catalog_select_allUnpaidAssignmentCount(BrasaRa.DataObjects.User.CurrentUserID).First().NumUnpaidAssignments.Value : 0);
			r.User_Term_Agreement_Updated = (BrasaRa.DataObjects.User.CurrentUserGTS().GetCurrentSchoolAgreement(BrasaRa.DataObjects.User.CurrentUser.OrganizationalGroupID) == null) ? false : BrasaRa.DataObjects.User.CurrentUserGTS().GetCurrentSchoolAgreement(BrasaRa.DataObjects.User.CurrentUser.OrganizationalGroupID).ValidAgreement;

			return r;
			}
		}

	public class Model
		{
		public string First_Name
			{
			get;
			set;
			}

		public string Last_Name
			{
			get;
			set;
			}

		public string Email
			{
			get;
			set;
			}


		public int User_ID
			{
			get;
			set;
			}

		public string Latest_Course
			{
			get;
			set;
			}

		public int Latest_Course_Id
			{
			get;
			set;
			}

		public int Latest_Course_Format_ID
			{
			get;
			set;
			}

		public bool Can_Edit_Groups_Alerts
			{
			get;
			set;
			}

		public int Courses_Count
			{
			get;
			set;
			}

		public int All_Count
			{
			get;
			set;
			}

		public int Library_In_Progress_Count
			{
			get;
			set;
			}

		public int Library_Not_Completed_Count
			{
			get;
			set;
			}

		public int Library_Completed_Count
			{
			get;
			set;
			}

		public int Conversations_Count
			{
			get;
			set;
			}

		public int Learning_Plans_Count
			{
			get;
			set;
			}

		public int Events_Count
			{
			get;
			set;
			}

		public int Library_Subscriptions_Count
			{
			get;
			set;
			}

		public int Groups_Count
			{
			get;
			set;
			}

		public bool Library_In_Progress_Indicator
			{
			get;
			set;
			}

		public bool Library_Not_Completed_Indicator
			{
			get;
			set;
			}

		public bool Library_Completed_Indicator
			{
			get;
			set;
			}

		public int Continue_Course_Id
			{
			get;
			set;
			}

		public string Continue_Course
			{
			get;
			set;
			}

		public int Continue_Course_Latest_Format_ID
			{
			get;
			set;
			}

		public bool Is_Active_Paying_User
			{
			get;
			set;
			}

		public string Image
			{
			get;
			set;
			}

		public bool Plan_Code_Changed
			{
			get;
			set;
			}

		public string Reg_Code
			{
			get;
			set;
			}

		public string BaseUrl
			{
			get;
			set;
			}

		public string BaseImageUrl
			{
			get;
			set;
			}

		public bool Is_Employee_User
			{
			get;
			set;
			}

		public int External_User_Unpaid_Assignment_Count
			{
			get;
			set;
			}

		public bool User_Term_Agreement_Updated
			{
			get;
			set;
			}

		public bool Employee_Attestation_Agreement_Updated
			{
			get;
			set;
			}

		internal void Initialize(string firstname, string lastname, string email)
			{
			this.Last_Name = lastname;
			this.First_Name = firstname;
			this.Email = email;
			}
		}
	}
#endif
