/*
 * Backs a learner help form. Three lookup methods return at most recordLimit anonymous id and text
 * items whose text contains the search string, for public plans, future calendar events and active
 * courses. Save turns a filled-in model into an HTML email to a contact list chosen by the user's
 * location. Topic decides which of CourseId, PlanId or EventId applies, and that choice sets both
 * the recipients and the subject line of the body. Save reads the current user and the current
 * HTTP context.
 */
using System;
using System.Collections;
using System.Linq;
using BrasaRa.DataObjects;

namespace BrasaRa.Learner.Models
{
    public class LearnerHelpModel
    {
        public int CourseId;
        public int EventId;
        public int PlanId;
        public string Message = "";
        public string Topic = "";
        public string Type = "";

        /// <summary>
        /// Only public plans that are not personal are kept, and they are sorted by name before
        /// Take, so the limit keeps the first names alphabetically.
        /// </summary>
        public static IEnumerable GetLearningPlans(string search, int recordLimit)
        {
            return Database.DataContext().LearningPlans
                .Where(plan => plan.Name.Contains(search) && plan.Public && !plan.IsPersonal).OrderBy(plan => plan.Name)
                .Select(plan => new {id = plan.ID, text = plan.Name}).Take(recordLimit);
        }

        /// <summary>
        /// Events without a StartTime are dropped before the cast to DateTime. No sort is applied,
        /// so Take keeps the first events in the order the retrieval returns them. The text puts
        /// the start time, converted to the user's time zone, before the title and the office
        /// location.
        /// </summary>
        public static IEnumerable GetCalendarEvents(string search, int recordLimit)
        {
            var user = User.GetCurrentUser(true);
            var eventsWithStartTime = Database.DataContext().CalendarEvents_RetrieveFuture(false)
                .Where(calendarEvent => calendarEvent.Title.Contains(search))
                .Select(calendarEvent => new {calendarEvent, calendarEvent.StartTime })
                .Where(a => a.StartTime != null);
            return eventsWithStartTime.Select(a =>
                new
                {
                    id = a.calendarEvent.CalendarEventID,
                    text = string.Format("{0} -- {1}: {2}",
                        DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, (DateTime) a.StartTime), user.ssTimeZone),
                        a.calendarEvent.Title, a.calendarEvent.OfficeLocation)
                })   
                .Take(recordLimit);
        }

        /// <summary>
        /// The search runs against the same "Prefix-Number: Title" label that is shown, so a term
        /// can match across the prefix, the number and the title. Results are sorted by prefix,
        /// then number, then title, before the limit is applied.
        /// </summary>
        public static IEnumerable GetTrainingCourses(string search, int recordLimit)
        {
            return Database.DataContext().TrainingCourses
                .Where(course =>
                    (course.Prefix + "-" + course.Number + ": " + course.Title).Contains(search) &&
                    course.IsActive && !course.Deleted)
                .OrderBy(course => course.Prefix)
                .ThenBy(course => course.Number)
                .ThenBy(course => course.Title)
                .Select(course => new {id = course.ID, text = course.Prefix + "-" + course.Number + ": " + course.Title})
                .Take(recordLimit);
        }

        /// <summary>
        /// Save changes m.Topic in place by appending the name of the selected course, plan or
        /// event.
        /// </summary>
        public static void Save(LearnerHelpModel m)
        {
            // These defaults stay when the topic is not recognised or its id is not positive, e.g.
            // Topic "Other", or "course" with CourseId 0, which selects the Default contact list
            // with no item id.
            var dataID = -1;
            var messageType = Departments.ContactListType.Default;
            var configuration = new SystemConfiguration();
            var user = User.GetCurrentUser(true);
            // Holds the current user in "Full Name <address>" form.
            var sendTo = user.FullName + " <" + user.eMail + ">";

            // Topics are matched lower-case in singular or plural form, but the appended text
            // keeps the original casing, e.g. "Course" with CourseId 12 becomes "Course: "
            // followed by that course's title with prefix and number.
            switch (m.Topic.ToLower())
            {
                case "courses":
                case "course":
                    if (m.CourseId > 0)
                    {
                        var course = new TrainingCourse();
                        course.Retrieve(m.CourseId);
                        m.Topic = m.Topic + ": " + string.Format(course.TitleWithPrefixAndNumber);
                        dataID = m.CourseId;
                        messageType = Departments.ContactListType.Training;
                    }
                    break;
                case "plans":
                case "plan":
                    if (m.PlanId > 0)
                    {
                        var plan = new TrainingLearningPlan();
                        plan.Retrieve(m.PlanId);
                        m.Topic = m.Topic + ": " + plan.Name;
                        dataID = m.PlanId;
                        messageType = Departments.ContactListType.MyLearning;
                    }
                    break;
                case "events":
                case "event":
                    if (m.EventId > 0)
                    {
                        var calendarEvent = new DataObjects.Entities.CalendarEvent();
                        calendarEvent.Retrieve(m.EventId);
                        m.Topic = m.Topic + ": " + calendarEvent.Title;
                        dataID = m.EventId;
                        messageType = Departments.ContactListType.Calendar;
                    }
                    break;
            }

            var subject = m.Type + ": " + configuration.SelfServiceCenterName;
            var body = "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n";
            body += "<meta http-equiv=\"Content-Language\" content=\"en-us\">\n";
            body += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">\n";
            body += "</head>\n";
            body += "<body>\n";
            // Topic and Message are HTML-encoded before being placed in the body.
            body += string.Format(DataUtils.GetGlobalResource("TopicSelectedStrongstrong"), System.Web.HttpContext.Current.Server.HtmlEncode(m.Topic));
            body += "<br /><br />";
            body += "<blockquote>";
            body += System.Web.HttpContext.Current.Server.HtmlEncode(m.Message);
            body += "<br /><br />" + user.FullName;
            body += "<br />" + user.Location;
            body += "<br />" + user.JobTitle;
            body += "<br />" + user.WorkPhone;
            body += "</blockquote>";
            body += "<br /><a href={~URL~}><u>" + string.Format(DataUtils.GetGlobalResource("ClickHereToGoTo"), configuration.LearningSiteName) + "</strong></u></a> ";
            body += "</body></html>";

            var department = new Departments();
            // The recipient list depends on the user's location together with the item id and the
            // list type chosen by the switch.
            var sendList = department.GetContactList(user.Location, dataID, messageType);

            // An empty contact list ends Save without sending anything and without reporting it to
            // the caller.
            if (sendList.Length <= 0)
            {
                // No one to send it to
                return;
            }

            var email = new Email();
            email.Send(sendTo, sendList, subject, body);
        }
    }
}
