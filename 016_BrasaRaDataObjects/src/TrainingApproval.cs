using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A learner's request for a manager's approval to take a course (online or classroom) or an event.</summary>
    public class TrainingApproval
    {
        public enum ApprovalCodes
        {
            Unknown = 0,
            Pending = 1,
            Approved = 2,
            Disapproved = 3
        }

        public enum TrainingTypes
        {
            Course = 1,
            Event = 2,
            Online = 3
        }

        public int ID { get; set; }
        public TrainingTypes TrainingTypeID { get; set; }
        public int? TrainingCourseID { get; set; }
        public int? CalendarEventID { get; set; }
        public int RegistrantUserID { get; set; }
        public ApprovalCodes ApprovalCode { get; set; }
        public string EmployeeReason { get; set; }
        public string ManagerReason { get; set; }
        public DateTime LastRequestDate { get; set; }
        public DateTime StatusUpdateDate { get; set; }
        public bool Retrieved { get; private set; }

        private void Load(TrainingApprovalRow row)
        {
            if (row == null)
            {
                Retrieved = false;
                return;
            }
            ID = row.ID;
            TrainingTypeID = (TrainingTypes)row.TrainingTypeID;
            TrainingCourseID = row.TrainingCourseID;
            CalendarEventID = row.CalendarEventID;
            RegistrantUserID = row.RegistrantUserID;
            ApprovalCode = (ApprovalCodes)row.ApprovalCode;
            EmployeeReason = row.EmployeeReason;
            ManagerReason = row.ManagerReason;
            LastRequestDate = row.LastRequestDate;
            StatusUpdateDate = row.StatusUpdateDate;
            Retrieved = true;
        }

        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                Load(dc.TrainingApprovals.FirstOrDefault(a => a.ID == id));
            }
            return Retrieved;
        }

        /// <summary>The learner's latest request for the course (not for one of its events).</summary>
        public bool RetrieveByRegistrantAndCourse(int registrantUserId, int trainingCourseId)
        {
            using (DataContext dc = Database.DataContext())
            {
                Load(dc.TrainingApprovals.Where(a => a.RegistrantUserID == registrantUserId && a.TrainingCourseID == trainingCourseId && a.CalendarEventID == null)
                    .OrderByDescending(a => a.LastRequestDate).FirstOrDefault());
            }
            return Retrieved;
        }

        public void Save()
        {
            using (DataContext dc = Database.DataContext())
            {
                TrainingApprovalRow row = ID > 0 ? dc.TrainingApprovals.First(a => a.ID == ID) : new TrainingApprovalRow();
                row.TrainingTypeID = (int)TrainingTypeID;
                row.TrainingCourseID = TrainingCourseID;
                row.CalendarEventID = CalendarEventID;
                row.RegistrantUserID = RegistrantUserID;
                row.ApprovalCode = (int)ApprovalCode;
                row.EmployeeReason = EmployeeReason;
                row.ManagerReason = ManagerReason;
                row.LastRequestDate = LastRequestDate == default(DateTime) ? DateTime.UtcNow : LastRequestDate;
                row.StatusUpdateDate = StatusUpdateDate == default(DateTime) ? DateTime.UtcNow : StatusUpdateDate;
                if (ID <= 0)
                {
                    dc.TrainingApprovals.InsertOnSubmit(row);
                }
                dc.SubmitChanges();
                ID = row.ID;
            }
            Retrieved = true;
        }

        /// <summary>Tells the learner's manager that the learner is taking (or asks to take) the course.</summary>
        public void SendMessage()
        {
            User learner = User.Get(RegistrantUserID, true);
            if (!learner.HasManager)
            {
                return;
            }
            User manager = User.Get(learner.DirectManagerID.Value, true);
            string title;
            using (DataContext dc = Database.DataContext())
            {
                title = dc.TrainingCourses.Where(c => c.ID == TrainingCourseID).Select(c => c.Title).FirstOrDefault() ?? "";
            }
            try
            {
                new Email().Send(null, manager.eMail, string.Format(DataUtils.GetGlobalResource("ApprovalNotificationSubject"), learner.FullName, title),
                    "<p>" + System.Web.HttpUtility.HtmlEncode(learner.FullName) + " - " + System.Web.HttpUtility.HtmlEncode(title) + "</p><p>" + System.Web.HttpUtility.HtmlEncode(EmployeeReason ?? "") + "</p><p><a href=\"{~URL~}manager\">{~URL~}manager</a></p>");
            }
            catch (Exception ex)
            {
                Velviro.DataAccess.Logger.Error("Approval notification not sent: " + ex.Message, ex);
            }
        }
    }

    public class TrainingApprovals
    {
        private static void SetCode(int id, TrainingApproval.ApprovalCodes code, string reason)
        {
            using (DataContext dc = Database.DataContext())
            {
                TrainingApprovalRow row = dc.TrainingApprovals.FirstOrDefault(a => a.ID == id);
                if (row == null)
                {
                    return;
                }
                row.ApprovalCode = (int)code;
                row.ManagerReason = reason;
                row.ApproverUserID = User.CurrentUserID > 0 ? User.CurrentUserID : (int?)null;
                row.StatusUpdateDate = DateTime.UtcNow;
                dc.SubmitChanges();
            }
        }

        public static void Approve(int id)
        {
            SetCode(id, TrainingApproval.ApprovalCodes.Approved, null);
        }

        public static void Deny(int id, string reason)
        {
            SetCode(id, TrainingApproval.ApprovalCodes.Disapproved, reason);
        }

        /// <summary>The pending requests of the manager's people (everyone down the chain), of one training type when given.</summary>
        internal static List<TrainingApprovalRow> PendingForManager(DataContext dc, int managerId, TrainingApproval.TrainingTypes? type)
        {
            var learnerIds = UserManagers.Reports(dc, managerId, false).Select(u => u.ID).ToList();
            int pending = (int)TrainingApproval.ApprovalCodes.Pending;
            int? typeId = type.HasValue ? (int)type.Value : (int?)null;
            return dc.TrainingApprovals.Where(a => learnerIds.Contains(a.RegistrantUserID) && a.ApprovalCode == pending && (typeId == null || a.TrainingTypeID == typeId)).ToList();
        }

        public static void ApproveAllPending(int managerId, TrainingApproval.TrainingTypes? type)
        {
            using (DataContext dc = Database.DataContext())
            {
                foreach (TrainingApprovalRow row in PendingForManager(dc, managerId, type))
                {
                    row.ApprovalCode = (int)TrainingApproval.ApprovalCodes.Approved;
                    row.ApproverUserID = managerId;
                    row.StatusUpdateDate = DateTime.UtcNow;
                }
                dc.SubmitChanges();
            }
        }

        public static void DenyAllPending(int managerId, string reason, TrainingApproval.TrainingTypes? type)
        {
            using (DataContext dc = Database.DataContext())
            {
                foreach (TrainingApprovalRow row in PendingForManager(dc, managerId, type))
                {
                    row.ApprovalCode = (int)TrainingApproval.ApprovalCodes.Disapproved;
                    row.ManagerReason = reason;
                    row.ApproverUserID = managerId;
                    row.StatusUpdateDate = DateTime.UtcNow;
                }
                dc.SubmitChanges();
            }
        }

        /// <summary>How many requests wait for the manager: for events (0) or for online courses (1).</summary>
        public int GetPendingApprovalForManagerCount(int managerId, bool directReportsOnly, int kind)
        {
            using (DataContext dc = Database.DataContext())
            {
                var rows = PendingForManager(dc, managerId, null);
                if (directReportsOnly)
                {
                    var direct = UserManagers.Reports(dc, managerId, true).Select(u => u.ID).ToList();
                    rows = rows.Where(r => direct.Contains(r.RegistrantUserID)).ToList();
                }
                return kind == 0 ? rows.Count(r => r.CalendarEventID != null) : rows.Count(r => r.CalendarEventID == null);
            }
        }
    }
}
