/*
 * Runs the learning site's onboarding game. Users earn badges, and each earned badge is a row in
 * OnboardingGameUserBadges. A user's points are the summed Points of the enabled badges they hold,
 * and their level is the highest OnboardingGameLevel whose PointsRequired those points meet.
 * PointsOf and LevelOf read this state for the level lists, the name lists and AddUserBadge.
 * AddUserBadge compares the level before and after it inserts a badge and, on a change, writes an
 * alert text to the user's row. ResetForUser and RecalculateLevelForUsers delete badge rows, so
 * levels drop with them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// The learning site's onboarding game: learners earn badges (each worth points) for first steps on the site and
    /// reach levels by their points. Only badges earned while the game is on, from its start date, count.
    /// </summary>
    public class LearningSiteOnboarding
    {
        /// <summary>
        /// AddUserBadge and LikeBadge cast these values to int and use them as badge ids, so each
        /// value has to match an OnboardingGameBadges ID.
        /// </summary>
        public enum BadgeID
        {
            VisitedYourAchievements = 1,
            Wishlist5Points = 2,
            SaveToPersonalLearningPlan4Points = 3,
            OnlineCoursePreLaunch2Points = 4
        }

        public class BadgeForUser
        {
            public int BadgeId;
            public string Name;
            public string HowTo;
            public bool HasBadge;
            /// <summary>
            /// Null when the user does not hold the badge, or holds it but never set Liked.
            /// </summary>
            public bool? Liked;
        }

        public class LevelForUser
        {
            public int GameLevelId;
            public string Name;
            public string ImageSrc;
        }

        public List<OnboardingGameBadge> RetrieveAllGameBadges(bool includeDisabled)
        {
            using (DataContext dc = Database.DataContext())
            {
                return dc.OnboardingGameBadges.Where(b => includeDisabled || b.IsEnabled).OrderBy(b => b.ID).ToList();
            }
        }

        public List<OnboardingGameLevel> RetrieveAllGameLevels()
        {
            using (DataContext dc = Database.DataContext())
            {
                return dc.OnboardingGameLevels.OrderBy(l => l.PointsRequired).ToList();
            }
        }

        /// <summary>
        /// Disabled badges add no points. Badges worth 5 and 2 give 7. The sum runs in memory, so a
        /// user with no badges gets 0.
        /// </summary>
        private static int PointsOf(DataContext dc, int userId)
        {
            var badgeIds = dc.OnboardingGameUserBadges.Where(ub => ub.UserID == userId).Select(ub => ub.BadgeID).ToList();
            return dc.OnboardingGameBadges.Where(b => b.IsEnabled && badgeIds.Contains(b.ID)).Select(b => b.Points).ToList().Sum();
        }

        private static OnboardingGameLevel LevelOf(DataContext dc, int userId)
        {
            int points = PointsOf(dc, userId);
            // With levels needing 0, 10 and 25 points, a user with 12 points gets the level
            // needing 10. Null means no level is reached.
            return dc.OnboardingGameLevels.Where(l => l.PointsRequired <= points).OrderByDescending(l => l.PointsRequired).FirstOrDefault();
        }

        /// <summary>The highest level the user's points reach (an empty level when none is reached).</summary>
        public LevelForUser GetCurrentGameLevelForUser(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                OnboardingGameLevel level = LevelOf(dc, userId);
                // When no level is reached, the user gets a level with ID 0 and empty strings
                // instead of null.
                return level == null ? new LevelForUser { GameLevelId = 0, Name = "", ImageSrc = "" } : new LevelForUser { GameLevelId = level.ID, Name = level.Name, ImageSrc = level.ImageSrc };
            }
        }

        public List<BadgeForUser> GetBadgesForUser(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                var owned = dc.OnboardingGameUserBadges.Where(ub => ub.UserID == userId).ToList();
                // Only enabled badges are listed, each marked as held or not, with Liked taken
                // from the user's first row for that badge.
                return dc.OnboardingGameBadges.Where(b => b.IsEnabled).OrderBy(b => b.ID).ToList().Select(b => new BadgeForUser
                {
                    BadgeId = b.ID,
                    Name = b.Name,
                    HowTo = b.HowTo,
                    HasBadge = owned.Any(o => o.BadgeID == b.ID),
                    Liked = owned.Where(o => o.BadgeID == b.ID).Select(o => o.Liked).FirstOrDefault()
                }).ToList();
            }
        }

        /// <summary>Each level (LevelId, Name, Reached, ImageSrc), in order of points.</summary>
        public DataSet GetLevelsForUser(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                int points = PointsOf(dc, userId);
                // Reached is worked out per level from the same point total LevelOf uses, so every
                // level up to the current one is marked true.
                var levels = dc.OnboardingGameLevels.OrderBy(l => l.PointsRequired).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Levels", levels,
                    DataTables.Col<OnboardingGameLevel>("LevelId", l => l.ID), DataTables.Col<OnboardingGameLevel>("Name", l => l.Name),
                    DataTables.Col<OnboardingGameLevel>("Reached", l => l.PointsRequired <= points), DataTables.Col<OnboardingGameLevel>("ImageSrc", l => l.ImageSrc)));
                return ds;
            }
        }

        /// <summary>The other people who hold the badge (FullName).</summary>
        public DataSet GetOtherUsersWithBadge(int userId, int badgeId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The asking user is left out of the names.
                var ids = dc.OnboardingGameUserBadges.Where(ub => ub.BadgeID == badgeId && ub.UserID != userId).Select(ub => ub.UserID).ToList();
                return NamesOf(dc, ids);
            }
        }

        /// <summary>The people whose level is above the given one (FullName).</summary>
        public DataSet GetUsersAboveLevel(int levelId)
        {
            using (DataContext dc = Database.DataContext())
            {
                OnboardingGameLevel level = dc.OnboardingGameLevels.FirstOrDefault(l => l.ID == levelId);
                // An unknown levelId counts as needing 0 points, so the list then shows the users
                // past the lowest level above 0.
                int points = level == null ? 0 : level.PointsRequired;
                // With levels needing 0, 10 and 25 points and levelId naming the 10 level, the
                // next level needs 25, so only users with 25 points or more are listed. With no
                // higher level, the list is empty.
                var next = dc.OnboardingGameLevels.Where(l => l.PointsRequired > points).OrderBy(l => l.PointsRequired).FirstOrDefault();
                var ids = new List<int>();
                if (next != null)
                {
                    // Only users holding at least one badge row are checked, and each check runs
                    // PointsOf, which makes its own two queries.
                    foreach (int userId in dc.OnboardingGameUserBadges.Select(ub => ub.UserID).Distinct().ToList())
                    {
                        if (PointsOf(dc, userId) >= next.PointsRequired)
                        {
                            ids.Add(userId);
                        }
                    }
                }
                return NamesOf(dc, ids);
            }
        }

        private static DataSet NamesOf(DataContext dc, List<int> ids)
        {
            // Disabled users are left out. Trim means a user with no first name gets just the last
            // name.
            var users = dc.DataImportUsers.Where(u => ids.Contains(u.ID) && !u.Disabled).ToList();
            var ds = new DataSet();
            ds.Tables.Add(DataTables.Make("Users", users, DataTables.Col<DataImportUser>("UserID", u => u.ID),
                DataTables.Col<DataImportUser>("FullName", u => ((u.FirstName ?? "") + " " + (u.LastName ?? "")).Trim())));
            return ds;
        }

        /// <summary>
        /// Gives the user the badge (once), when the game is on and has started. When the badge lifts the user to a new
        /// level, the user gets the game's alert.
        /// </summary>
        public void AddUserBadge(int userId, BadgeID badge, DateTime dateAwardedUtc)
        {
            var config = new SystemConfiguration();
            // The check runs before any database work, so a badge dated before the start date, or
            // earned while the game is off, is dropped without a trace.
            if (!config.LearnerOnboardingGameIsEnabled || dateAwardedUtc < config.LearnerOnboardingGameStartDate)
            {
                return;
            }
            using (DataContext dc = Database.DataContext())
            {
                int badgeId = (int)badge;
                // Each badge is given to a user at most once, so a repeat call changes nothing.
                if (dc.OnboardingGameUserBadges.Any(ub => ub.UserID == userId && ub.BadgeID == badgeId))
                {
                    return;
                }
                OnboardingGameLevel before = LevelOf(dc, userId);
                dc.OnboardingGameUserBadges.InsertOnSubmit(new OnboardingGameUserBadge { UserID = userId, BadgeID = badgeId, DateAwarded = dateAwardedUtc });
                // Saving before the second LevelOf makes the new badge count. A disabled badge
                // adds no points, so it never changes the level or raises an alert.
                dc.SubmitChanges();
                OnboardingGameLevel after = LevelOf(dc, userId);
                if (after != null && (before == null || after.ID != before.ID))
                {
                    SetAlert(dc, userId, config, after);
                }
            }
        }

        private static void SetAlert(DataContext dc, int userId, SystemConfiguration config, OnboardingGameLevel level)
        {
            DataImportUser user = dc.DataImportUsers.FirstOrDefault(u => u.ID == userId);
            if (user == null)
            {
                return;
            }
            // {Level} and {FirstName} in the configured message are replaced. A null message gives
            // an empty alert, and a null first name removes its placeholder.
            user.LearningSiteOnboardingGameAlert = (config.LearnerOnboardingGameAlertMessage ?? "").Replace("{Level}", level.Name).Replace("{FirstName}", user.FirstName);
            dc.SubmitChanges();
        }

        public void LikeBadge(int userId, BadgeID badge, bool liked)
        {
            using (DataContext dc = Database.DataContext())
            {
                int badgeId = (int)badge;
                // Liking a badge the user does not hold does nothing.
                OnboardingGameUserBadge row = dc.OnboardingGameUserBadges.FirstOrDefault(ub => ub.UserID == userId && ub.BadgeID == badgeId);
                if (row != null)
                {
                    row.Liked = liked;
                    dc.SubmitChanges();
                }
            }
        }

        /// <summary>Takes the user's badges away (the game starts over for the user).</summary>
        public void ResetForUser(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The badge deletes and the cleared alert are saved together in one SubmitChanges.
                dc.OnboardingGameUserBadges.DeleteAllOnSubmit(dc.OnboardingGameUserBadges.Where(ub => ub.UserID == userId));
                DataImportUser user = dc.DataImportUsers.FirstOrDefault(u => u.ID == userId);
                if (user != null)
                {
                    user.LearningSiteOnboardingGameAlert = "";
                }
                dc.SubmitChanges();
            }
        }

        /// <summary>
        /// Drops the badges earned before the game's start date (of the given users, or of everyone when null), so
        /// that levels count only what was earned since.
        /// </summary>
        public void RecalculateLevelForUsers(List<int> userIds)
        {
            DateTime start = new SystemConfiguration().LearnerOnboardingGameStartDate;
            using (DataContext dc = Database.DataContext())
            {
                // When userIds is null, the filter matches every user's badges from before the
                // start date.
                var early = dc.OnboardingGameUserBadges.Where(ub => ub.DateAwarded < start && (userIds == null || userIds.Contains(ub.UserID)));
                dc.OnboardingGameUserBadges.DeleteAllOnSubmit(early);
                dc.SubmitChanges();
            }
        }
    }
}
