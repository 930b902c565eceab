/*
 * Loads and saves the administrator view of the learner onboarding game. After a US-administrator
 * check, the constructor fills the model from SystemConfiguration and from a
 * LearningSiteOnboarding instance: all badges, all levels, and the current user's own level and
 * first name. Save writes the texts and settings back, updates each badge through the data
 * context, and starts a level recalculation for users only when the start date changed.
 * ResetMyGame resets the game for the calling administrator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.Learner.Models
{
    public class LearnerAdminOnboardingGameModel
    {
        public List<Badge> Badges;
        public List<Level> Levels;
        public string AlertTitleTemplate;
        public string AlertMessageTemplate;
        /// <summary>
        /// Name of the level the current administrator has reached; it is loaded for display and
        /// Save does not write it.
        /// </summary>
        public string CurrentLevel;
        public string Color;
        /// <summary>
        /// Completion video entries, one per line of the stored newline-separated setting; Save
        /// joins them with newlines again.
        /// </summary>
        public string[] CompletionVideos;
        public string FirstName;
        public string GreetingTemplate;
        public string HowTo;
        public bool IsLearnerOnboardingGameEnabled;
        public string LabelForFeedbackMessage;
        public string LabelForLikeMessage;
        public string LabelForUnLikeMessage;
        public string LabelForCompletionHeading;
        public string LabelForCompletionMessage;
        public DateTime StartDate;

        /// <summary>
        /// Throws before loading anything if the caller is not a US administrator; the current user
        /// is loaded to supply FirstName and CurrentLevel.
        /// </summary>
        public LearnerAdminOnboardingGameModel()
        {
            SystemConfiguration system = new SystemConfiguration();
            if (!UserRole.userIsUSAdministrator())
                throw new System.Exception("Permission Denied");

            User user = User.GetCurrentUser(true);
            LearningSiteOnboarding game = new LearningSiteOnboarding();
            Badges = GetBadges(game);
            Levels = GetLevels(game);
            AlertTitleTemplate = system.LearnerOnboardingGameAlertTitle;
            AlertMessageTemplate = system.LearnerOnboardingGameAlertMessage;
            CurrentLevel = GetCurrentLevel(game, user.ID);
            Color = system.LearnerOnboardingGameColor;
            // Splits on '\n' only, so a stored value with '\r\n' line endings keeps the '\r' on
            // each entry, and an empty setting yields one empty entry.
            CompletionVideos = system.LearnerOnboardingGameCompletionVideos.Split('\n');
            FirstName = user.FirstName;
            GreetingTemplate = system.LearnerOnboardingGameGreeting;
            HowTo = system.LearnerOnboardingGameHowToMessage;
            IsLearnerOnboardingGameEnabled = system.LearnerOnboardingGameIsEnabled;
            LabelForLikeMessage = system.LearnerOnboardingGameLabelForLikeMessage;
            LabelForUnLikeMessage = system.LearnerOnboardingGameLabelForUnLikeMessage;
            LabelForFeedbackMessage = system.LearnerOnboardingGameLabelForFeedbackMessage;
            LabelForCompletionHeading = system.LearnerOnboardingGameLabelForCompletionHeading;
            LabelForCompletionMessage = system.LearnerOnboardingGameLabelForCompletionMessage;
            StartDate = system.LearnerOnboardingGameStartDate;
        }

        public void Save()
        {
            if (!UserRole.userIsUSAdministrator())
                throw new Exception("Permission Denied");

            SystemConfiguration system = new SystemConfiguration();
            DataContext dc = Database.DataContext();
            // Compared before StartDate is assigned below; if the comparison ran after that
            // assignment, the two dates would always be equal and recalculation would never run.
            bool shouldRecalculateAllLevels = StartDate != system.LearnerOnboardingGameStartDate;

            system.LearnerOnboardingGameAlertTitle = AlertTitleTemplate;
            system.LearnerOnboardingGameAlertMessage = AlertMessageTemplate;
            system.LearnerOnboardingGameColor = Color;
            system.LearnerOnboardingGameCompletionVideos = string.Join("\n", CompletionVideos);
            system.LearnerOnboardingGameGreeting = GreetingTemplate;
            system.LearnerOnboardingGameHowToMessage = HowTo;
            system.LearnerOnboardingGameIsEnabled = IsLearnerOnboardingGameEnabled;
            system.LearnerOnboardingGameLabelForLikeMessage = LabelForLikeMessage;
            system.LearnerOnboardingGameLabelForUnLikeMessage = LabelForUnLikeMessage;
            system.LearnerOnboardingGameLabelForFeedbackMessage = LabelForFeedbackMessage;
            system.LearnerOnboardingGameLabelForCompletionHeading = LabelForCompletionHeading;
            system.LearnerOnboardingGameLabelForCompletionMessage = LabelForCompletionMessage;
            system.LearnerOnboardingGameStartDate = StartDate;

            // Only ID, Name, HowTo and IsEnabled are written for each badge; HowToDefault and the
            // Levels list are not saved.
            Badges.ForEach(b =>
            {
                dc.LearningSiteOnboardingGameBadges_Update(b.ID, b.Name, b.HowTo, b.IsEnabled);
            });

            // Runs once, after every setting including the new start date has been assigned, by
            // calling RecalculateLevelForUsers(null) on a fresh LearningSiteOnboarding instance.
            if (shouldRecalculateAllLevels)
            {
                LearningSiteOnboarding learningSiteOnboarding = new LearningSiteOnboarding();
                learningSiteOnboarding.RecalculateLevelForUsers(null);
            }
        }

        private static List<Badge> GetBadges(LearningSiteOnboarding game)
        {
            // Projects the stored badges into the model's Badge type, converting ID with ToInt(-1)
            // and IsEnabled with ToBool(true), and keeps both the editable and the default how-to
            // text.
            return game.RetrieveAllGameBadges(true)
                .Select(b => new Badge
                {
                    ID = b.ID.ToInt(-1),
                    Name = b.Name,
                    HowTo = b.HowTo,
                    HowToDefault = b.HowTo_Default,
                    IsEnabled = b.IsEnabled.ToBool(true)
                }).ToList();
        }

        private static List<Level> GetLevels(LearningSiteOnboarding game)
        {
            return game.RetrieveAllGameLevels()
                .Select(l => new Level
                {
                    ID = l.ID.ToInt(-1),
                    Name = l.Name,
                    ImageSrc = l.ImageSrc
                })
                .ToList();
        }

        /// <summary>
        /// Returns only the Name of the level that GetCurrentGameLevelForUser gives for this user.
        /// </summary>
        private static string GetCurrentLevel(LearningSiteOnboarding game, int userId)
        {
            var result = game.GetCurrentGameLevelForUser(userId);
            return result.Name;
        }

        /// <summary>
        /// Badge row exchanged with the admin page; Save sends ID, Name, HowTo and IsEnabled back
        /// to the data context.
        /// </summary>
        public class Badge
        {
            public int ID;
            public string Name;
            public string HowTo;
            public string HowToDefault;
            public bool IsEnabled;
        }

        public class Level
        {
            public int ID;
            public string Name;
            public string ImageSrc;
        }

        /// <summary>
        /// Resets only the calling user's game, identified by User.CurrentUserID, after the same
        /// US-administrator check.
        /// </summary>
        public static void ResetMyGame()
        {
            if (!UserRole.userIsUSAdministrator())
                throw new Exception("Permission Denied");

            var game = new LearningSiteOnboarding();
            game.ResetForUser(User.CurrentUserID);
        }
    }
}
