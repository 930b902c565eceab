/*
 * Builds a preview of learning-plan notification emails for a manager, then queues the chosen ones
 * for sending. GetNotificationPreview loads each plan, reads recipient rows for the notification
 * type, filters them by learner if asked, and gives each one a subject and body from a template.
 * SendNotifications takes that preview back, keeps only the selected recipients and queues them
 * with the change summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Legacy;

namespace BrasaRa.Manager.Models
{
  public class ManagerPlanNotificationsModel : LegacyManagerAppModel
  {
    public static NotificationPreview GetNotificationPreview(int managerID, List<int> planIDs,
      DataObjects.TrainingLearningPlans.NotificationTypes notificationType,
      DataObjects.LearningPlanChangeSummary changeSummary = null,
      List<int> learnerIDs = null)
    {
      var recipients = new List<DataObjects.TrainingLearningPlans.Recipient>();

      // Holds the plan whose template text is now in subject and body. The template is built once
      // per plan, for the first learner kept, and later learners of that plan reuse the same text.
      var prevPlanID = -1;
      var subject = string.Empty;
      var body = string.Empty;

      foreach (int planID in planIDs)
      {
        var plan = new DataObjects.TrainingLearningPlan();
        // An unknown plan ID throws, and any recipients gathered so far are lost.
        if (!plan.Retrieve(planID))
          throw new Exception($"No plan exists for ID: {planID}");

        DataSet ds = new DataSet();
        switch (notificationType)
        {
          case DataObjects.TrainingLearningPlans.NotificationTypes.PendingEnrollment:

            ds = plan.RetrievePendingEnrollmentNotifications();
            break;

          case DataObjects.TrainingLearningPlans.NotificationTypes.Completion:

            ds = plan.RetrieveNotificationRecipients();
            break;
        }

        foreach (DataRow dr in ds.Tables[0].Rows)
        {
          var userID = dr["UserID"].ToInt();

          // A null learnerIDs keeps every row. Otherwise only listed users are kept, so a plan
          // with no matching rows never builds a template.
          if (learnerIDs != null && !learnerIDs.Contains(dr["UserID"].ToInt(-1)))
            continue;

          if (plan.ID != prevPlanID)
          {
            DataObjects.LearningPlanUtils.GetNotificationMessageTemplates(notificationType, userID, plan, changeSummary, 
              managerID, true, out subject, out body);

            prevPlanID = plan.ID;
          }

          recipients.Add(new DataObjects.TrainingLearningPlans.Recipient
          {
            PlanID = plan.ID,
            UserID = dr["UserID"].ToInt(-1),
            Name = dr["FullName"].ToString(),
            Email = dr["eMail"].ToString(),
            MessageBody = body,
            Subject = subject,
            NotificationType = notificationType,
            Selected = true
          });
        }
      }

      return new NotificationPreview
      {
        Cc = string.Empty,
        ManagerID = managerID,
        PersonalMessage = string.Empty,
        Recipients = recipients,
        ChangeSummary = changeSummary
      };
    }

    public static void SendNotifications(DataObjects.User u, NotificationPreview notificationPreview)
    {
      // Gives the form name<email>, with no space before the bracket.
      string senderName = u.FullName + "<" + u.eMail + ">";

      // Preview recipients start out selected, so the caller can untick some before sending.
      var selectedRecipients = notificationPreview.Recipients.Where(r => r.Selected).ToList();

      // With nothing selected, no data context is opened.
      if (!selectedRecipients.Any())
        return;

      using (DataContext dataContext = DataObjects.Database.DataContext())
      {
        DataObjects.TrainingLearningPlans.QueueNotificationsToBeSent(
          dataContext,
          senderName,
          u.ID,
          selectedRecipients,
          notificationPreview.ChangeSummary 
          );
      }
    }

    /// <summary>
    /// Carries state from the preview call to the send call.
    /// </summary>
    public class NotificationPreview
    {
      public int ManagerID;

      public List<DataObjects.TrainingLearningPlans.Recipient> Recipients;

      public DataObjects.LearningPlanChangeSummary ChangeSummary;

      public string PersonalMessage = string.Empty;

      public string Cc = string.Empty;
    }
  }
}
