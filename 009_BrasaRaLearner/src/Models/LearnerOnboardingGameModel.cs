/*
 * Assembles the onboarding game screen for the current user. The constructor loads badges, levels
 * and the current level name from one LearningSiteOnboarding instance, and copies greeting and
 * label texts from system configuration. It also builds a line naming users who are ahead of this
 * user. The game counts as complete once every loaded level is marked reached. Static helpers
 * handle separate actions: liking a badge, and reading or clearing the user's game alert. Badge
 * and Level are plain records filled from the game's query results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;

namespace BrasaRa.Learner.Models
{
    public class LearnerOnboardingGameModel : LegacyLearnerAppModel
    {
        public bool IsGameComplete;
        public string CurrentLevel;
        public string[] CompletionVideos;
        public string FirstName;
        public string Greeting;
        public string HowTo;
        public string SocialInfo;
        public string LabelForFeedbackMessage;
        public string LabelForLikeMessage;
        public string LabelForUnLikeMessage;
        public string LabelForCompletionHeading;
        public string LabelForCompletionMessage;

        public List<Badge> Badges;
        public List<Level> Levels;

        public LearnerOnboardingGameModel()
        {
            var user = User.GetCurrentUser();
            var system = new SystemConfiguration();
            var game = new LearningSiteOnboarding();

            Badges = GetBadges(game, user.ID);
            Levels = GetLevels(game, user.ID);
            CurrentLevel = GetCurrentLevel(game, user.ID);
            // Each line of the configured text becomes one entry. A trailing newline yields an
            // empty final entry, and "\r\n" line endings leave a '\r' on each entry.
            CompletionVideos = system.LearnerOnboardingGameCompletionVideos.Split('\n');
            FirstName = user.FirstName;
            Greeting = system.LearnerOnboardingGameGreeting;
            HowTo = system.LearnerOnboardingGameHowToMessage;
            LabelForLikeMessage = system.LearnerOnboardingGameLabelForLikeMessage;
            LabelForUnLikeMessage = system.LearnerOnboardingGameLabelForUnLikeMessage;
            LabelForFeedbackMessage = system.LearnerOnboardingGameLabelForFeedbackMessage;
            LabelForCompletionHeading = system.LearnerOnboardingGameLabelForCompletionHeading;
            LabelForCompletionMessage = system.LearnerOnboardingGameLabelForCompletionMessage;
            // GetSocialInfo calls the current-level lookup again to get the level id, so the game
            // is queried twice for the current level during construction.
            SocialInfo = GetSocialInfo(game, user.ID);

            // LINQ's All returns true for an empty sequence, so a user with no level rows is
            // treated as having completed the game.
            IsGameComplete = Levels.All(l => l.Reached);
        }

        /// <summary>
        /// Shuffles the rows by sorting on a fresh Guid per row and keeps at most three names. The
        /// resource format is chosen from the full row count. For example, 5 users above the level
        /// produce three random names plus "2 others" (5 - 3).
        /// </summary>
        private string GetSocialInfo(LearningSiteOnboarding game, int userId)
        {
            var levelId = this.GetCurrentLevelID(game, userId);
            var rows = game.GetUsersAboveLevel(levelId).Tables[0].Rows;

            var users = rows
                .Cast<DataRow>()
                .OrderBy(row => Guid.NewGuid())
                .Select(row => row["FullName"])
                .Take(3)
                .ToList();

            // The switch uses rows.Count, not users.Count. The users list never holds more than
            // three names, but the total count is still needed for the "N others" figure.
            switch (rows.Count)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return string.Format(DataUtils.GetGlobalResource("XIsAheadOfYou"), users[0]);
                case 2:
                    return string.Format(DataUtils.GetGlobalResource("XandYAreAheadOfYou1"), users[0], users[1]);
                case 3:
                    return string.Format(DataUtils.GetGlobalResource("XYAndZAreAheadOfYou11"), users[0], users[1], users[2]);
                default:
                    return string.Format(DataUtils.GetGlobalResource("XYZAndNOthersAreAheadOfYou"), users[0], users[1], users[2], rows.Count - 3);
            }
        }

        private string GetCurrentLevel(LearningSiteOnboarding game, int userId)
        {
            return game.GetCurrentGameLevelForUser(userId).Name;
        }

        private int GetCurrentLevelID(LearningSiteOnboarding game, int userId)
        {
            return game.GetCurrentGameLevelForUser(userId).GameLevelId.ToInt(0);
        }

        /// <summary>
        /// Sorts by the raw HasBadge value before it is converted to bool. Social text is built
        /// only for badges the user lacks, which runs one extra query per missing badge.
        /// </summary>
        private static List<Badge> GetBadges(LearningSiteOnboarding game, int userId)
        {
            var results = game.GetBadgesForUser(userId);

            return results
                .OrderBy(b => b.HasBadge)
                .Select(b => new Badge
                {
                    ID = b.BadgeId.ToInt(),
                    Name = b.Name,
                    HowTo = b.HowTo,
                    HasBadge = b.HasBadge.ToBool(),
                    Liked = b.Liked,
                    SocialInfo = b.HasBadge.ToBool() ? string.Empty : GetBadgeSocialInfo(game, userId, b.BadgeId.ToInt())
                })
                .ToList();
        }

        /// <summary>
        /// Works like GetSocialInfo: up to three random names, with the format picked by the total
        /// row count. For example, 4 holders give three names plus 1 other.
        /// </summary>
        private static string GetBadgeSocialInfo(LearningSiteOnboarding game, int userId, int badgeId)
        {
            var rows = game.GetOtherUsersWithBadge(userId, badgeId).Tables[0].Rows;

            var users = rows
                .Cast<DataRow>()
              .OrderBy(row => Guid.NewGuid())
              .Select(row => row["FullName"])
              .Take(3)
              .ToList();

            switch (rows.Count)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return string.Format(DataUtils.GetGlobalResource("XHasThisBadge"), users[0]);
                case 2:
                    return string.Format(DataUtils.GetGlobalResource("XAndYHaveThisBadge"), users[0], users[1]);
                case 3:
                    return string.Format(DataUtils.GetGlobalResource("XYAndZHaveThisBadge"), users[0], users[1], users[2]);
                default:
                    return string.Format(DataUtils.GetGlobalResource("XYZAndNOthersHaveThisBadge1"), users[0], users[1], users[2], rows.Count - 3);
            }
        }

        /// <summary>
        /// Rows are mapped in the order the query returns them, so the level order shown matches
        /// the database result.
        /// </summary>
        private static List<Level> GetLevels(LearningSiteOnboarding game, int userId)
        {
            var results = game.GetLevelsForUser(userId);

            return results.Tables[0].Rows.Cast<DataRow>()
                .Select(row => new Level
                {
                    ID = row["LevelId"].ToInt(),
                    Name = row["Name"].ToString(),
                    Reached = row["Reached"].ToBool(),
                    ImageSrc = row["ImageSrc"].ToString()
                })
                .ToList();
        }

        public static void LikeBadge(int badgeId, bool liked)
        {
            var userId = User.CurrentUserID;
            var game = new LearningSiteOnboarding();
            // The int is cast directly to the BadgeID enum. In C# such a cast accepts any int
            // value without checking it against the defined members.
            var parsedBadge = (LearningSiteOnboarding.BadgeID)badgeId;
            game.LikeBadge(userId, parsedBadge, liked);
        }

        public static string GetAlert()
        {
            var u = User.GetCurrentUser(true);
            return u.LearningSiteOnboardingGameAlert;
        }

        public static void ClearAlert()
        {
            var u = User.GetCurrentUser(true);
            // Only sets the alert to an empty string on the user object returned for the current
            // user.
            u.LearningSiteOnboardingGameAlert = "";
        }

        public class Badge
        {
            public int ID;
            public string Name;
            public bool HasBadge;
            public bool? Liked;
            public bool IsSelected;
            public string HowTo;
            public string SocialInfo;
        }

        public class Level
        {
            public int ID;
            public string Name;
            public bool Reached;
            public string ImageSrc;
        }

    }
}
