using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class User
    {
        private class TrainingCourseSubscriptionRow
        {
            public int ID;
            public int TrainingCourseID;
            public string Title;
        }

        /// <summary>The learner's course subscriptions (wish list): one row per subscription (ID, TrainingCourseID, Title).</summary>
        public DataSet MyTrainingCourseSubscriptions(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                var rows = (from s in dc.TrainingCourseSubscriptions
                            join tc in dc.TrainingCourses on s.TrainingCourseID equals tc.ID
                            where s.UserID == userId && !tc.Deleted
                            orderby tc.Title
                            select new TrainingCourseSubscriptionRow { ID = s.ID, TrainingCourseID = s.TrainingCourseID, Title = tc.Title }).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Subscriptions", rows,
                    DataTables.Col<TrainingCourseSubscriptionRow>("ID", r => r.ID), DataTables.Col<TrainingCourseSubscriptionRow>("TrainingCourseID", r => r.TrainingCourseID),
                    DataTables.Col<TrainingCourseSubscriptionRow>("Title", r => r.Title)));
                return ds;
            }
        }
    }

    public partial class TrainingCourse
    {
        /// <summary>Deletes one subscription (wish-list entry) by its ID.</summary>
        public void DeleteSubscription(int subscriptionId)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.TrainingCourseSubscriptions.DeleteAllOnSubmit(dc.TrainingCourseSubscriptions.Where(s => s.ID == subscriptionId));
                dc.SubmitChanges();
            }
        }
    }

    public partial class TrainingLearningPlans
    {
        private class LearningPlanSubscriptionRow
        {
            public int LearningPlanID;
            public string Name;
            public bool Subscribed;
        }

        /// <summary>The plans the learner is enrolled in, with the enrolment's Subscribed flag (LearningPlanID, Name, Subscribed).</summary>
        public DataSet RetrieveSubscriptionsForUser(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                var rows = (from e in dc.LearningPlanEnrolledUsers
                            join p in dc.LearningPlans on e.LearningPlanID equals p.ID
                            where e.UserID == userId && !p.Deleted
                            orderby p.Name
                            select new LearningPlanSubscriptionRow { LearningPlanID = p.ID, Name = p.Name, Subscribed = e.Subscribed }).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Subscriptions", rows,
                    DataTables.Col<LearningPlanSubscriptionRow>("LearningPlanID", r => r.LearningPlanID), DataTables.Col<LearningPlanSubscriptionRow>("Name", r => r.Name),
                    DataTables.Col<LearningPlanSubscriptionRow>("Subscribed", r => r.Subscribed)));
                return ds;
            }
        }
    }

    public partial class TrainingLearningPlanEnrolledUser
    {
        /// <summary>Saves the enrolment; a new one is marked for the enrolment notification when asked.</summary>
        public void Save(bool sendEnrollmentNotification, bool createdByManager)
        {
            if (_row == null || _row.ID <= 0)
            {
                PendingEnrollmentNotification = sendEnrollmentNotification;
                CreatedByManager = createdByManager;
            }
            Save();
        }
    }
}
