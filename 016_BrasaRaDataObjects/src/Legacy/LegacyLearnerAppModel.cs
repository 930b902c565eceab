/*
 * Builds a flat snapshot for the learner app when the model is constructed. A fresh
 * SystemConfiguration supplies the site name, culture, link switches and navigation colours, the
 * current User supplies identity and roles, and UserRole supplies the administrator flag. Nothing
 * is refreshed afterwards, so a model built before a setting changes keeps the old value.
 */
using System.Collections.Generic;

namespace BrasaRa.DataObjects.Legacy
{
    /// <summary>The learner app's start data: the site's settings and the signed-in learner, sent to the app as its globals.</summary>
    public class LegacyLearnerAppModel
    {
        /// <summary>
        /// Holds only copies of values. It reads nothing itself, and the constructor fills it in
        /// full.
        /// </summary>
        public class LearnerGlobals
        {
            public int UserID;
            public string FullName;
            public string[] Roles;
            public string LearningSiteName;
            public string Culture;
            public bool IsEnabledLearningSiteResources;
            public bool EnableCourseRatings;
            public bool ShowCoursesLink;
            public bool ShowEventsLink;
            public bool ShowExplorerLink;
            public bool ShowOnDemandLink;
            public bool ShowPlansLink;
            public bool ShowVideosLink;
            public bool ShowAchievementsCreditTab;
            public bool OnboardingGameIsEnabled;
            public string NavBarBackgroundColor;
            public string NavBarHighlightColor;
            public string NavBarTextColor;
            public string NavBarTextHighlightColor;
            public bool IsAdministrator;
        }

        public LearnerGlobals Globals { get; set; }

        public LegacyLearnerAppModel()
        {
            var config = new SystemConfiguration();
            // If the user was not retrieved, UserID and FullName are still copied from this same
            // object; only Roles falls back to an empty array, so the app receives an empty list
            // rather than null.
            User user = User.GetCurrentUser(true);
            // Culture is the culture's name, a tag such as en-US. IsAdministrator comes from
            // UserRole, not from the Roles copied here, so the two are worked out separately.
            Globals = new LearnerGlobals
            {
                UserID = user.ID,
                FullName = user.FullName,
                Roles = user.Retrieved ? user.RoleNames() : new string[0],
                LearningSiteName = config.LearningSiteName,
                Culture = config.Culture.Name,
                IsEnabledLearningSiteResources = config.isEnabledLearningSiteResources,
                EnableCourseRatings = config.EnableCourseRatings,
                ShowCoursesLink = config.ShowCoursesLinkInLearningSite,
                ShowEventsLink = config.ShowEventsLinkInLearningSite,
                ShowExplorerLink = config.ShowExplorerLinkInLearningSite,
                ShowOnDemandLink = config.ShowOnDemandLinkInLearningSite,
                ShowPlansLink = config.ShowPlansLinkInLearningSite,
                ShowVideosLink = config.ShowVideosLinkInLearningSite,
                ShowAchievementsCreditTab = config.ShowAchievementsCreditTab,
                OnboardingGameIsEnabled = config.LearnerOnboardingGameIsEnabled,
                NavBarBackgroundColor = config.LearnerNavBarBackgroundColor,
                NavBarHighlightColor = config.LearnerNavBarHighlightColor,
                NavBarTextColor = config.LearnerNavBarTextColor,
                NavBarTextHighlightColor = config.LearnerNavBarTextHighlightColor,
                IsAdministrator = UserRole.userIsAdministrator()
            };
        }
    }
}
