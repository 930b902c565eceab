/*
 * Sends the e-mails around comment moderation: one to the administrators when a comment or reply
 * awaits approval, and one to the author when it is approved or disapproved. Each method builds a
 * recipient string, a subject from a global resource and an HTML body, then hands them to
 * SendQuietly. SendQuietly skips empty recipients and logs send failures instead of throwing.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.DataObjects
{
    public partial class TrainingCourses
    {
        /// <summary>Tells the site's administrators that a comment on the course waits for approval.</summary>
        public void SendUnapprovedCommentNotifications(DataImportUserCourseCommentatorComment comment, Entities.TrainingCourse course, Enums.CoachedNotificationType type)
        {
            string to;
            using (DataContext dc = Database.DataContext())
            {
                // Administrators are members of either named role; disabled users and users
                // without an address are left out, and the addresses are joined with semicolons.
                var adminIds = dc.UserRoleMemberships.Where(r => r.RoleName == "SS Administrator" || r.RoleName == "US Administrator").Select(r => r.UserID).ToList();
                to = string.Join(";", dc.DataImportUsers.Where(u => adminIds.Contains(u.ID) && !u.Disabled && u.EMail != null).Select(u => u.EMail).ToList());
            }
            // A null course gives an empty title in the subject and the body.
            string title = course == null ? "" : course.Title;
            // The course title is HTML-encoded; the {~URL~} token goes into the body as written.
            SendQuietly(to, string.Format(DataUtils.GetGlobalResource("CommentAwaitingApprovalSubject"), title),
                "<p>" + (type == Enums.CoachedNotificationType.Reply ? "A reply" : "A comment") + " on " + System.Web.HttpUtility.HtmlEncode(title) + " waits for approval:</p><blockquote>" + comment.CommentText + "</blockquote><p><a href=\"{~URL~}\">{~URL~}</a></p>");
        }

        /// <summary>Tells the comment's author that the comment is published.</summary>
        public void SendApprovedCommentNotifications(DataImportUserCourseCommentatorComment comment, Entities.TrainingCourse course)
        {
            User author = User.GetByUserID(comment.UserID);
            string title = course == null ? "" : course.Title;
            SendQuietly(author.eMail, string.Format(DataUtils.GetGlobalResource("CommentApprovedSubject"), title),
                "<p>Your comment on " + System.Web.HttpUtility.HtmlEncode(title) + " is published:</p><blockquote>" + comment.CommentText + "</blockquote>");
        }

        /// <summary>Tells the comment's author that the comment was not approved.</summary>
        public void SendDisapproveCommentNotifications(DataImportUserCourseCommentatorComment comment)
        {
            User author = User.GetByUserID(comment.UserID);
            SendQuietly(author.eMail, DataUtils.GetGlobalResource("CommentDisapprovedSubject"),
                "<p>Your comment was not approved:</p><blockquote>" + comment.CommentText + "</blockquote>");
        }

        // a notification that cannot be sent does not undo the comment's change: it is logged
        private static void SendQuietly(string to, string subject, string body)
        {
            // No recipient, for instance when no administrator has an address, means nothing is
            // sent and nothing is logged.
            if (string.IsNullOrWhiteSpace(to))
            {
                return;
            }
            try
            {
                new Email().Send(null, to, subject, body);
            }
            catch (Exception ex)
            {
                // Any failure of Send is logged with its exception and swallowed, so the caller
                // carries on.
                Velviro.DataAccess.Logger.Error("Comment notification not sent: " + ex.Message, ex);
            }
        }
    }
}
