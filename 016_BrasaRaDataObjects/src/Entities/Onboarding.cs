/*
 * Holds the onboarding game's badge, level and awarded-badge rows, exposes them as DataContext
 * tables, and maps them in the EF Core model. LearningSiteOnboardingGameBadges_Update loads one
 * badge by id, overwrites its name, how-to text and enabled flag, and saves. It returns 1 when a
 * row was updated and 0 when none matched.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A badge of the learning site's onboarding game.</summary>
    public class OnboardingGameBadge
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string HowTo { get; set; }
        public string HowTo_Default { get; set; }
        public bool IsEnabled { get; set; }
        public int Points { get; set; }
    }

    /// <summary>A level of the onboarding game, reached at a number of points.</summary>
    public class OnboardingGameLevel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string ImageSrc { get; set; }
        public int PointsRequired { get; set; }
    }

    public class OnboardingGameUserBadge
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int BadgeID { get; set; }
        public DateTime DateAwarded { get; set; }
        /// <summary>
        /// Nullable, so an awarded badge can be neither liked nor unliked.
        /// </summary>
        public bool? Liked { get; set; }
    }

    public partial class DataContext
    {
        public Table<OnboardingGameBadge> OnboardingGameBadges { get { return GetTable<OnboardingGameBadge>(); } }
        public Table<OnboardingGameLevel> OnboardingGameLevels { get { return GetTable<OnboardingGameLevel>(); } }
        public Table<OnboardingGameUserBadge> OnboardingGameUserBadges { get { return GetTable<OnboardingGameUserBadge>(); } }

        /// <summary>Renames a badge, sets how it is earned and whether it is in play.</summary>
        public int LearningSiteOnboardingGameBadges_Update(int id, string name, string howTo, bool isEnabled)
        {
            // Queries for the first badge with this id; ID is the key, so at most one row matches.
            OnboardingGameBadge badge = OnboardingGameBadges.FirstOrDefault(b => b.ID == id);
            if (badge == null)
            {
                // No matching row: nothing is changed or saved, and the caller gets 0.
                return 0;
            }
            badge.Name = name;
            // HowTo_Default and Points keep their current values.
            badge.HowTo = howTo;
            badge.IsEnabled = isEnabled;
            SubmitChanges();
            return 1;
        }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingOnboarding(ModelBuilder modelBuilder)
        {
            // With ValueGeneratedNever the database does not produce badge and level ids on
            // insert, so code that inserts one must set ID itself. User badges keep the default
            // generated key.
            modelBuilder.Entity<OnboardingGameBadge>().ToTable("OnboardingGameBadges").Property(b => b.ID).ValueGeneratedNever();
            modelBuilder.Entity<OnboardingGameLevel>().ToTable("OnboardingGameLevels").Property(b => b.ID).ValueGeneratedNever();
            modelBuilder.Entity<OnboardingGameUserBadge>().ToTable("OnboardingGameUserBadges");
        }
    }
}
