using System;
using System.Data;

namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>The entries of the activity streams (learning and teaching activity) as the apps show them.</summary>
    public class SharedActivityModel
    {
        public class Activity
        {
            public int ActivityType { get; set; }
            public int ObjectID { get; set; }
            public int UserID { get; set; }
            public string UserName { get; set; }
            public string PictureUrl { get; set; }
            public bool IsAnonymous { get; set; }
            /// <summary>The message as HTML (the person links to the profile).</summary>
            public string Message { get; set; }
            public string PlainText { get; set; }
            public DateTime DateUTC { get; set; }
            public string DateLocalized { get; set; }
        }

        /// <summary>
        /// An entry of the learning activity page (SocialActivities.RetrieveActivities) for the viewer; null when the entry is
        /// meant for another office location than the viewer's. learnerSite: links lead into the learner app.
        /// </summary>
        public static Activity GetLearningActivity(User viewer, DataRow row, bool learnerSite)
        {
            return Get(new SocialActivities(learnerSite ? Activities.LINK_TYPES.Learner : Activities.LINK_TYPES.MyActivity), viewer, row);
        }

        /// <summary>An entry of the teaching activity page (TeachingActivities.RetrieveActivities) for the viewer.</summary>
        public static Activity GetTeachingActivity(User viewer, DataRow row)
        {
            return Get(new TeachingActivities(Activities.LINK_TYPES.Learner), viewer, row);
        }

        private static Activity Get(Activities stream, User viewer, DataRow row)
        {
            int activityType = row["ActivityType"].ToInt(0);
            int userID = row["UserID"].ToInt(0);
            int objectID = row["ObjectID"].ToInt(0);
            bool isAnonymous = row["Social_IsAnonymous"].ToBool(false);
            DateTime date = Convert.ToDateTime(row["ActivityTime"]);
            string html = stream.GetFormattedMessage(out int? visibleToLocationID, out string privilegeTokenSchedule, out string plainText, activityType, userID, objectID,
                formatValues: row["FormatValues"].ToString(), isAnonymous: isAnonymous, returnUserInfo: "*", timeZone: viewer.ssTimeZone);
            if (visibleToLocationID.HasValue && visibleToLocationID.Value > 0 && visibleToLocationID.Value != viewer.LocationID)
            {
                return null;
            }
            User poster = isAnonymous ? null : User.Get(userID, false);
            return new Activity
            {
                ActivityType = activityType,
                ObjectID = objectID,
                UserID = isAnonymous ? 0 : userID,
                UserName = poster == null ? "" : poster.FullName,
                PictureUrl = poster == null ? "" : poster.GetCurrentPictureURL(),
                IsAnonymous = isAnonymous,
                Message = html,
                PlainText = plainText,
                DateUTC = date,
                DateLocalized = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(viewer.ssTimeZone, date), viewer.ssTimeZone)
            };
        }
    }
}
