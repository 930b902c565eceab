/*
 * Chooses the default subject and HTML body of a learning plan e-mail. An update takes precedence
 * over the notification type. Otherwise Completion gets its own text and every other type gets the
 * enrollment text. The placeholders stay in the strings for the caller to replace.
 */
namespace BrasaRa.DataObjects.Models.Manager
{
    /// <summary>The default subject and body of each kind of learning plan e-mail ({Name}, {Plan}, {Manager}, {Url} are filled in).</summary>
    public static class PlanNotificationTemplates
    {
        public static string Subject(TrainingLearningPlans.NotificationTypes type, bool updated)
        {
            if (updated)
            {
                return "Learning plan updated: {Plan}";
            }
            return type == TrainingLearningPlans.NotificationTypes.Completion ? "Learning plan completed: {Plan}" : "You are enrolled in the learning plan {Plan}";
        }

        public static string Body(TrainingLearningPlans.NotificationTypes type, bool updated)
        {
            if (updated)
            {
                // Only the update body has a {Changes} slot, placed between the message and the
                // link.
                return "<p>{Name},</p><p>{Manager} updated the learning plan <b>{Plan}</b>.</p>{Changes}<p><a href=\"{Url}\">{Url}</a></p>";
            }
            return type == TrainingLearningPlans.NotificationTypes.Completion
                ? "<p>{Name},</p><p>the learning plan <b>{Plan}</b> is completed.</p><p><a href=\"{Url}\">{Url}</a></p>"
                : "<p>{Name},</p><p>{Manager} enrolled you in the learning plan <b>{Plan}</b>.</p><p><a href=\"{Url}\">{Url}</a></p>";
        }
    }
}
