/*
 * Builds, stores and serves the learner homepage: pages, one hero block per page, an ordered list
 * of widgets, and per-page style rows. All of it is read and written through LINQ to SQL data
 * contexts. The constructor first runs the one-off homepage migrations. It then loads the
 * requested or active page's hero, widgets and settings, plus the user's audiences and the
 * catalogue of widget types for the admin editor. Save and the Restore methods write back through
 * SaveHero, SaveWidgets and SavePageSettings, each with its own context and SubmitChanges. The
 * static Get methods feed individual widgets with pages of rows, sized by GetPageSize and offset
 * by GetSkipCount.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using SystemConfiguration = BrasaRa.DataObjects.SystemConfiguration;

namespace BrasaRa.Learner.Models
{
    /// <summary>
    /// The public fields are filled by the constructor, or replaced through an object initializer
    /// as GetDefaultPageLayout does. Every other member is static and needs no instance, so widget
    /// feeds and save calls can run without loading a page.
    /// </summary>
    public class LearnerHomeModel
    {
        // Config object to unify learner home config
        public LearnerHomePageConfig PageConfig;

        // Audiences
        public List<FilterItem> Audiences;

        // Default widget type list
        public List<DefaultWidget> DefaultWidgetData;

        /// <summary>
        /// A pageId of -1, or any ID with no matching page, selects the active page. Every page
        /// lookup here uses First. The constructor therefore throws InvalidOperationException when
        /// no page is active, or when the chosen page has no hero row.
        /// </summary>
        public LearnerHomeModel(int pageId = -1)
        {
            // Get authenticated user
            User user = User.GetCurrentUser(true);

            // Make sure the homepage data has been migrated before it is read
            SystemConfiguration config = new SystemConfiguration();
            // This context serves the migrations and the page lookups below. GetWidgets and
            // GetPageSettings each open their own context.
            DataContext dc = Database.DataContext();
            var culture = System.Globalization.CultureInfo.CurrentCulture;

            // Runs before any read because the lookups below use First. On a database with no
            // pages, migration 1 creates the pages, content rows and style rows they expect.
            EnsureMigrations(config, dc, culture);

            // An unknown ID is reset to -1 rather than failing, so a stale ID falls back to the
            // active page. Example: pageId 99 with no page 99 becomes -1. The reset value is also
            // what GetWidgets and GetPageSettings receive.
            if (pageId != -1)
            {
                bool pageExists = dc.LearningSitePages.Any(p => p.ID == pageId);
                if (!pageExists)
                {
                    pageId = -1;
                }
            }

            // With -1 this picks the first active page, and First throws if there is none.
            // Otherwise the ID is known to exist from the check above.
            var requestedHomepage = (pageId == -1) ? dc.LearningSitePages.First(p => p.Active) : dc.LearningSitePages.First(p => p.ID == pageId);

            // Initialize page config
            PageConfig = new LearnerHomePageConfig()
            {
                PageId = requestedHomepage.ID,
                PageIsActive = requestedHomepage.Active,
                // Initialize hero with DB value
                Hero = dc.LearningSitePageContents.First(c => c.PageID == requestedHomepage.ID && c.Type == "hero").Content,

                // Initialize widget list with DB values
                Widgets = GetWidgets(pageId: pageId),

                // Initialize page styles with DB values
                PageSettings = GetPageSettings(pageId: pageId)
            };

            // Get audiences for the user
            Audiences =
                new Audiences().RetrieveAllForUser(user.ID)
                .Tables[0].Rows.Cast<DataRow>().Select(row => new FilterItem() { Id = row["ID"].ToInt(0), Text = row["Name"].ToString() }).ToList();

            // Format general widget data for admin UI
            DefaultWidgetData = new List<DefaultWidget>()
            {
                new DefaultWidget()
                {
                    // Thirteen entries: every WidgetTypes value except Hero, each paired with a
                    // localized default text. The CustomBody entry takes its text from a resource
                    // key ending in DefaultContent rather than DefaultTitle.
                    Type = WidgetTypes.BestOnDemand,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetBestRatedOnDemandDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.CurrentEvents,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetCurrentEventsDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.FeaturedEvents,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetFeaturedEventsDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.FeaturedOnDemand,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetFeaturedOnDemandDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.FeaturedPlans,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetFeaturedPlansDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.LearningActivity,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetLearningActivityDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.NewCourses,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetNewCoursesDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.NewOnDemand,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetNewOnDemandDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.PlansInProgress,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetPlansProgressDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.TeachingActivity,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetTeachingActivityDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.CustomTitle,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetTextboxTitleDefaultTitle")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.CustomBody,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetTextboxBodyDefaultContent")
                },
                new DefaultWidget()
                {
                    Type = WidgetTypes.TrendingOnDemand,
                    DefaultTitle = DataUtils.GetGlobalResource("WidgetTrendingOnDemandDefaultTitle")
                },
            };
        }

        /// <summary>
        /// Writes the hero, then the widgets, then the settings, each in its own context and
        /// submit. Only SavePageSettings checks the administrator role. A caller who fails that
        /// check gets the exception after the hero and widgets are already committed.
        /// </summary>
        public static void Save(LearnerHomeModel m)
        {
            SaveHero(m.PageConfig.Hero, m.PageConfig.PageId);
            SaveWidgets(m.PageConfig.Widgets, m.PageConfig.PageId);
            SavePageSettings(m.PageConfig.PageSettings, m.PageConfig.PageId);
        }

        public static LearnerHomeModel GetDefaultPageLayout()
        {
            // Callers for whom userIsUSAdministrator is false get a plain Exception before any
            // page is read.
            if (!UserRole.userIsUSAdministrator())
                throw new Exception("Permission Denied");

            // The full constructor runs first and loads the active page. The nested initializer
            // then replaces only Widgets and PageSettings on that PageConfig. PageId, PageIsActive
            // and Hero still describe the active page, while every returned widget has Id 0.
            return new LearnerHomeModel(-1)
            {
                PageConfig =
                {
                    Widgets = GetWidgets(useDefaultLayout: true),
                    PageSettings = GetPageSettings(useDefaultLayout: true)
                }
            };
        }

        // Functions to fetch configuration data
        public static List<Widget> GetWidgets(bool useDefaultLayout = false, int pageId = -1)
        {
            // Resolves the page, then returns its non-hero content rows in Position order as
            // Widget objects. Audiences and sponsors are looked up from the rows' CSV columns.
            DataContext dc = Database.DataContext();

            // -1 means the active page, and First throws if none is active. This lookup runs even
            // when useDefaultLayout overrides the result on the next line.
            if (pageId == -1)
            {
                pageId = dc.LearningSitePages.First(p => p.Active).ID;
            }

            // With useDefaultLayout, the page titled Default Homepage is read instead and the
            // pageId argument is ignored. Migration 1 creates that page as inactive.
            var pageIdToFetch = useDefaultLayout ? dc.LearningSitePages.First(p => p.Title == "Default Homepage").ID : pageId;
            // Id is forced to 0 for default-layout widgets. SaveWidgets then treats each one as
            // new and inserts a copy, instead of matching the default page's own rows by ID and
            // moving them to another page.
            return dc.LearningSitePageContents.Where(c => c.LearningSitePage.ID == pageIdToFetch && c.Type != "hero")
                .OrderBy(c => c.Position)
                .Select(c => new Widget()
                {
                    Id = useDefaultLayout ? 0 : c.ID,
                    Type = c.Type,
                    Title = c.Title,
                    Content = c.Content,
                    Audiences = GetAudiencesFromCSV(c.Audiences),
                    Sponsors = GetSponsorsFromCSV(c.Sponsors)
                })
                .ToList();
        }

        /// <summary>
        /// Reads one page's style rows, title and description into a LearnerHomePageSettings,
        /// creating any of five style rows that are missing. A read can therefore write: the
        /// fallback rows are inserted and submitted before any value is queried.
        /// </summary>
        public static LearnerHomePageSettings GetPageSettings(bool useDefaultLayout = false, int pageId = -1)
        {
            DataContext dc = Database.DataContext();
            // Looked up on every call, so a database without an active page throws here even when
            // a pageId is passed.
            var homePageId = dc.LearningSitePages.First(p => p.Active).ID;
            if (pageId == -1)
            {
                pageId = homePageId;
            }

            // useDefaultLayout takes precedence over any pageId passed in, including -1.
            if (useDefaultLayout)
            {
                pageId = dc.LearningSitePages.First(p => p.Title == "Default Homepage").ID;
            }

            // Throws if pageId names no page. The row also supplies Title and Description for the
            // result.
            var currentPage = dc.LearningSitePages.First(p => p.ID == pageId);

            // Only these five properties get fallback rows. The other seven read below must
            // already exist, as migration 1 writes them, or First throws. Migration 1 never writes
            // ShowLSSideNav or FullWidthHero, so the first call for any page adds them as "true"
            // and "false".
            if (dc.LearningSitePageStyles.FirstOrDefault(s => s.PageID == pageId && s.Property == "AccentBackgroundColor") == null)
                dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle() { PageID = pageId, Property = "AccentBackgroundColor", Value = "#337ab7" });

            if (dc.LearningSitePageStyles.FirstOrDefault(s => s.PageID == pageId && s.Property == "AccentTextColor") == null)
                dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle() { PageID = pageId, Property = "AccentTextColor", Value = "#fff" });

            if (dc.LearningSitePageStyles.FirstOrDefault(s => s.PageID == pageId && s.Property == "AccentLinkColor") == null)
                dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle() { PageID = pageId, Property = "AccentLinkColor", Value = "#337ab7" });

            if (dc.LearningSitePageStyles.FirstOrDefault(s => s.PageID == pageId && s.Property == "ShowLSSideNav") == null)
                dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle() { PageID = pageId, Property = "ShowLSSideNav", Value = "true" });

            if (dc.LearningSitePageStyles.FirstOrDefault(s => s.PageID == pageId && s.Property == "FullWidthHero") == null)
                dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle() { PageID = pageId, Property = "FullWidthHero", Value = "false" });

            // Submitted before the reads, because the First queries below go to the database and
            // would not find rows that are only queued.
            dc.SubmitChanges();

            // Global settings come from system configuration rather than from the page, so they
            // are the same whichever page is read.
            SystemConfiguration config = new SystemConfiguration();

            return new LearnerHomePageSettings()
            {
                // Query page styles
                ChartColor = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "ChartColor").Value,
                TitleAlignment = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleAlignment").Value,
                TitleColor = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleColor").Value,
                TitleOffset = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleOffset").Value,
                TitleSize = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleSize").Value,
                TitleWeight = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleWeight").Value,
                WidgetSpacing = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "WidgetSpacing").Value,
                AccentBackgroundColor = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "AccentBackgroundColor").Value,
                AccentTextColor = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "AccentTextColor").Value,
                AccentLinkColor = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "AccentLinkColor").Value,
                FullWidthHero = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "FullWidthHero").Value.ToBool(false),
                ShowLSSideNav = dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "ShowLSSideNav").Value.ToBool(true),

                // Query page settings
                Title = currentPage.Title,
                Description = currentPage.Description,

                GlobalSettings = new LearnerHomeGlobalSettings()
                {
                    ShowLearningSiteLayoutOptions = config.ShowLearningSiteLayoutOptions,
                    UseCardsInLearningSite = config.useCardsInLearningSite,
                    NumRowsForHomepageCards = config.numRowsForHomepageCards
                }
            };
        }

        /// <summary>
        /// Returns the hero markup of the page titled Default Homepage. Throws if that page or its
        /// hero row is missing.
        /// </summary>
        public static string GetDefaultHero()
        {
            return Database.DataContext().LearningSitePageContents.First(c => c.LearningSitePage.Title == "Default Homepage" && c.Type == "hero").Content;
        }

        // Functions to save configuration data
        public static void SaveWidgets(List<Widget> widgets, int pageId)
        {
            // Makes the page's non-hero content match the list. Rows absent from the list are
            // deleted, listed widgets are updated or inserted, and Position is rewritten to list
            // order starting at 0. The hero row is never touched.
            DataContext dc = Database.DataContext();

            // An Id of 0 marks a new widget, as the insert test below shows. When every widget is
            // new, as RestoreDefaultWidgets passes, no stored row ID is in this list, so the
            // delete removes all non-hero rows of the page.
            var widgetIds = widgets.Select(w => w.Id);

            // Delete widgets associated with the page that are not in the list of IDs we are sending
            dc.LearningSitePageContents
                .DeleteAllOnSubmit(
                    dc.LearningSitePageContents
                        .Where(c => !widgetIds.Contains(c.ID) && c.PageID == pageId && c.Type != "hero")
                );

            // The deletions are committed on their own, before the updates. If a later step fails,
            // those deletions stay in place.
            dc.SubmitChanges();

            int pos = 0;
            foreach (Widget widget in widgets)
            {
                // Matched by ID alone, not by page, so a widget carrying another page's row ID
                // moves that row to this page. No match yields a fresh entity with ID 0.
                var existingWidget = dc.LearningSitePageContents.FirstOrDefault(c => c.ID == widget.Id) ?? new LearningSitePageContent();

                existingWidget.PageID = pageId;
                // Example: three widgets get positions 0, 1 and 2 whatever their old positions
                // were. The hero row keeps its own position.
                existingWidget.Position = pos;
                existingWidget.Content = widget.Content;
                // A null list and an empty list both store an empty string. Otherwise the IDs are
                // joined in list order, so audiences 4 and 9 become "4,9".
                existingWidget.Audiences = widget.Audiences == null ? "" : String.Join(",", widget.Audiences.Select(a => a.Id));
                existingWidget.Sponsors = widget.Sponsors == null ? "" : String.Join(",", widget.Sponsors.Select(a => a.Id));
                existingWidget.Title = widget.Title;
                existingWidget.Type = widget.Type;

                // A fresh entity still has ID 0 and is queued for insert. A fetched entity is
                // already tracked, so its changes go out with the final submit.
                if (existingWidget.ID == 0)
                {
                    dc.LearningSitePageContents.InsertOnSubmit(existingWidget);
                }

                pos++;
            }

            dc.SubmitChanges();
        }

        public static void SavePageSettings(LearnerHomePageSettings pageSettings, int pageId)
        {
            // Checked before anything is read or written. Callers for whom userIsUSAdministrator
            // is false get a plain Exception.
            if (!UserRole.userIsUSAdministrator())
                throw new Exception("Permission Denied");

            SystemConfiguration config = new SystemConfiguration();
            DataContext dc = Database.DataContext();

            // Update page settings
            var currentPage = dc.LearningSitePages.First(p => p.ID == pageId);
            // A null title or description is stored as an empty string. Style values below are
            // copied as given, including nulls.
            currentPage.Title = pageSettings.Title ?? "";
            currentPage.Description = pageSettings.Description ?? "";

            // Update page styles
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "ChartColor").Value = pageSettings.ChartColor;
            // Each First throws if the page lacks that property row. GetPageSettings adds five
            // such rows on demand, and migration 1 writes the rest.
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleAlignment").Value = pageSettings.TitleAlignment;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleColor").Value = pageSettings.TitleColor;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleOffset").Value = pageSettings.TitleOffset;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleSize").Value = pageSettings.TitleSize;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "TitleWeight").Value = pageSettings.TitleWeight;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "WidgetSpacing").Value = pageSettings.WidgetSpacing;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "WidgetSpacing").Value = pageSettings.WidgetSpacing;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "WidgetSpacing").Value = pageSettings.WidgetSpacing;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "AccentBackgroundColor").Value = pageSettings.AccentBackgroundColor;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "AccentTextColor").Value = pageSettings.AccentTextColor;
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "AccentLinkColor").Value = pageSettings.AccentLinkColor;
            // The two booleans are stored in their ToString form, "True" or "False". This differs
            // in case from the "true" and "false" that GetPageSettings seeds.
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "ShowLSSideNav").Value = pageSettings.ShowLSSideNav.ToString();
            dc.LearningSitePageStyles.First(s => s.PageID == pageId && s.Property == "FullWidthHero").Value = pageSettings.FullWidthHero.ToString();

            // Update global config settings
            config.numRowsForHomepageCards = pageSettings.GlobalSettings.NumRowsForHomepageCards;
            // These three values are written through SystemConfiguration properties rather than
            // the page's style rows. GetPageSettings reads them back the same way for every page.
            config.useCardsInLearningSite = pageSettings.GlobalSettings.UseCardsInLearningSite;
            config.ShowLearningSiteLayoutOptions = pageSettings.GlobalSettings.ShowLearningSiteLayoutOptions;

            dc.SubmitChanges();
        }

        public static void SaveHero(string hero, int pageId)
        {
            // Replaces the hero markup of one page. Throws if that page has no hero row.
            DataContext dc = Database.DataContext();

            dc.LearningSitePageContents.First(c => c.PageID == pageId && c.Type == "hero").Content = hero;
            dc.SubmitChanges();
        }

        // Functions to restore default configuration
        public static string RestoreHero(int pageId)
        {
            // Copies the Default Homepage page's hero markup into the given page and returns the
            // copied markup. Throws if either hero row is missing.
            DataContext dc = Database.DataContext();

            var defaultHero = dc.LearningSitePageContents.First(c => c.LearningSitePage.Title == "Default Homepage" && c.Type == "hero").Content;
            dc.LearningSitePageContents.First(c => c.PageID == pageId && c.Type == "hero").Content = defaultHero;
            dc.SubmitChanges();

            return defaultHero;
        }

        /// <summary>
        /// Resets a page's styles to those of the Default Homepage page while keeping the page's
        /// own title and description. SavePageSettings performs the write, including its role
        /// check.
        /// </summary>
        public static LearnerHomePageSettings RestoreDefaultPageSettings(int pageId)
        {
            // Query default page settings
            LearnerHomePageSettings defaultPageSettings = GetPageSettings(true);
            // Read only to keep the page's title and description; its styles are discarded. This
            // read also inserts any missing fallback style rows for the page.
            LearnerHomePageSettings currentPageSettings = GetPageSettings(pageId: pageId);
            // Title and description are carried over. GlobalSettings in both objects come from
            // system configuration, so the save writes back the values just read.
            defaultPageSettings.Title = currentPageSettings.Title;
            defaultPageSettings.Description = currentPageSettings.Description;

            // Restore default values into the database
            SavePageSettings(defaultPageSettings, pageId);

            return defaultPageSettings;
        }

        /// <summary>
        /// Every default widget comes back with Id 0. SaveWidgets therefore deletes all of the
        /// page's non-hero rows and inserts copies of the default page's widgets in their order,
        /// leaving the default page itself unchanged.
        /// </summary>
        public static List<Widget> RestoreDefaultWidgets(int pageId)
        {
            // Fetch default widget configuration
            var defaultWidgetData = GetWidgets(true);

            // Restore default values into the database
            SaveWidgets(defaultWidgetData, pageId);

            return defaultWidgetData;
        }

        // HOMEPAGE HELPERS //

        private static int GetPageSize(int page)
        {
            // Page size for the widget feeds. Without cards it is always 5. With cards, page 1 is
            // one shorter than later pages: for 2 rows, page 1 gets (2-1)*4+3 = 7 and page 2 gets
            // (2-1)*4+4 = 8.
            var config = new SystemConfiguration();
            if (!config.useCardsInLearningSite)
            {
                return 5;
            }

            return (config.numRowsForHomepageCards - 1) * 4 + ((page == 1) ? 3 : 4);
        }

        private static int GetSkipCount(int page, int pageSize)
        {
            // Turns a page number into a count of rows to skip. Without cards it is
            // (page-1)*pageSize. With cards, one is subtracted to allow for the shorter first
            // page. For 2 rows: page 1 skips 0, page 2 skips 8-1 = 7, and page 3 skips 16-1 = 15,
            // exactly the 7 and 7+8 rows already shown.
            var config = new SystemConfiguration();
            if (!config.useCardsInLearningSite)
            {
                return (page - 1) * pageSize;
            }
            var skipCount = ((page - 1) * pageSize) - 1;
            // Only page 1 or a page below 1 gives a negative value here. Example: page 1 gives
            // 0*7-1 = -1, which is clamped to 0.
            if (skipCount < 0)
            {
                skipCount = 0;
            }
            return skipCount;
        }

        /// <summary>
        /// Each widget feed below follows one pattern. It resolves the current user, sizes and
        /// offsets the page, and calls a data-layer retrieve method with both. It then projects the
        /// second table of the returned DataSet into an anonymous object whose data member is a
        /// list.
        /// </summary>
        public static object GetBestOnDemand(int page)
        {
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            // Rounding goes through decimal with AwayFromZero, so a rating of 4.25 shows as 4.3
            // where the default to-even rounding would give 4.2. The star selector receives the
            // unrounded rating as a double.
            return new
            {
                data = new TrainingCourses().RetrieveBestRatedOnDemand(user.ID, page, ps, 0, sc).Tables[1].Rows.Cast<DataRow>().Select(row => new
                {
                    id = row["TrainingCourseID"].ToInt(-1),
                    name = row["Name"].ToString(),
                    reviewCount = row["NumRatings"].ToInt(0),
                    rating = (float)Math.Round((decimal)row["Rating"].ToFloat(0), 1, MidpointRounding.AwayFromZero),
                    ratingStar = TrainingCourseRatings.GetStarImageSelector(row["Rating"].ToDouble(0))
                }).ToList()
            };
        }

        public static object GetFeaturedPlans(int page)
        {
            // Same paging pattern as GetBestOnDemand. Only each plan's ID and name are returned.
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            return new
            {
                data = new TrainingLearningPlans().RetrieveFeaturedPlans(user.ID, page, ps, 0, sc).Tables[1].Rows.Cast<DataRow>().Select(row => new
                {
                    id = row["ID"].ToInt(-1),
                    name = row["Name"].ToString()
                }).ToList()
            };
        }

        /// <summary>
        /// Lists the user's enrolled plans that are not completed, unpaged and sorted by plan name.
        /// Plans whose deadline passed more than 30 days ago are dropped. The retrieve call filters
        /// by the CurrentPeriod resource string, read with the invariant culture so the value does
        /// not change with the user's language.
        /// </summary>
        public static object GetPlanProgress()
        {
            var user = User.GetCurrentUser(true);

            // DaysUntilDeadline floors the days from UtcNow to one second before the stored
            // deadline. A deadline 36 hours away gives 1, and one 2.5 days past gives -3. The
            // final Where keeps -30 and above, and its second clause keeps plans with no deadline,
            // because a null compared with >= is false.
            return new
            {
                data = new TrainingLearningPlans().RetrieveFilteredForUser(user.UserID, null, null, null, DataUtils.GetGlobalResource("CurrentPeriod", System.Globalization.CultureInfo.InvariantCulture), "", 0)
                .Cast<DataRowView>().Where(row =>
                    // IsEnrolled == true and Not Completed
                    row["IsEnrolled"].ToInt(0) == 1 && string.IsNullOrEmpty(row["DateCompleted"].ToString())
                )
                .Select(row => new PlanProgressItem()
                {
                    DateCompleted = row["DateCompleted"] != DBNull.Value ? Convert.ToDateTime(row["DateCompleted"]).ToString("MMM dd, yyyy hh:mm tt") : "",
                    DaysUntilDeadline = row["PeriodDeadlineDate"] != DBNull.Value ? Math.Floor((Convert.ToDateTime(row["PeriodDeadlineDate"]).AddSeconds(-1) - DateTime.UtcNow).TotalDays).ToNullableInt() : null,
                    Deadline = row["PeriodDeadlineDate"] != DBNull.Value ? Convert.ToDateTime(row["PeriodDeadlineDate"]).AddSeconds(-1).ToString("MMM dd, yyyy hh:mm tt") : "",
                    DeadlineLocalized = row["PeriodDeadlineDate"] != DBNull.Value ? DataUtils.GetShortMonthDateTimeString(
                                    TimeZoneUtils.ToLocalTime(
                                        user.ssTimeZone,
                                        TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(row["TimeZoneID"].ToInt(0)), row["PeriodDeadlineDate"].ToDateTime(DateTime.MinValue).AddSeconds(-1))
                                    ),
                                    user.ssTimeZone
                                ) : "",
                    PlanId = row["ID"].ToInt(-1),
                    PlanName = row["Name"].ToString(),
                    Category = row["Category"].ToString(),
                    PercentComplete = row["PercentComplete"] != DBNull.Value ? row["PercentComplete"].ToInt(0) : new TrainingLearningPlanEnrolledUser(row["ID"].ToInt(-1), user.UserID).PercentComplete(DateTime.UtcNow)
                })
                .Where(p => p.DaysUntilDeadline >= -30 || !p.DaysUntilDeadline.HasValue)
                .OrderBy(r => r.PlanName)
                .ToList()
            };
        }

        /// <summary>
        /// Enrolled plans completed within the last 30 days, measured against local DateTime.Now,
        /// oldest completion first. Example: a plan completed 10 days ago is kept, and one
        /// completed 31 days ago is dropped. A DBNull DateCompleted prints as empty and is excluded
        /// before any conversion.
        /// </summary>
        public static object GetCompletedPlanProgress(int page)
        {
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Sorting parses the formatted DateCompleted string back into a date, so precision is
            // to the minute. Skip and Take run in memory on the whole filtered list, using the
            // same size and offset as the server-paged feeds.
            return new
            {
                data = new TrainingLearningPlans().RetrieveFilteredForUser(user.UserID, null, null, null, DataUtils.GetGlobalResource("CurrentPeriod", System.Globalization.CultureInfo.InvariantCulture), "", 0)
                .Cast<DataRowView>().Where(row =>
                    // IsEnrolled == true and completed within the last 30 days
                    row["IsEnrolled"].ToInt(0) == 1 && (!string.IsNullOrEmpty(row["DateCompleted"].ToString()) && Convert.ToDateTime(row["DateCompleted"].ToString()).AddDays(30) > DateTime.Now)
                )
                .Select(row => new PlanProgressItem()
                {
                    DateCompleted = row["DateCompleted"] != DBNull.Value ? Convert.ToDateTime(row["DateCompleted"]).ToString("MMM dd, yyyy hh:mm tt") : "",
                    DaysUntilDeadline = row["PeriodDeadlineDate"] != DBNull.Value ? Math.Floor((Convert.ToDateTime(row["PeriodDeadlineDate"]).AddSeconds(-1) - DateTime.UtcNow).TotalDays).ToNullableInt() : null,
                    Deadline = row["PeriodDeadlineDate"] != DBNull.Value ? Convert.ToDateTime(row["PeriodDeadlineDate"]).AddSeconds(-1).ToString("MMM dd, yyyy hh:mm tt") : "",
                    DeadlineLocalized = row["PeriodDeadlineDate"] != DBNull.Value ? DataUtils.GetShortMonthDateTimeString(
                                    TimeZoneUtils.ToLocalTime(
                                        user.ssTimeZone,
                                        TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(row["TimeZoneID"].ToInt(0)), row["PeriodDeadlineDate"].ToDateTime(DateTime.MinValue).AddSeconds(-1))
                                    ),
                                    user.ssTimeZone
                                ) : "",
                    PlanId = row["ID"].ToInt(-1),
                    PlanName = row["Name"].ToString(),
                    Category = row["Category"].ToString(),
                    PercentComplete = row["PercentComplete"] != DBNull.Value ? row["PercentComplete"].ToInt(0) : new TrainingLearningPlanEnrolledUser(row["ID"].ToInt(-1), user.UserID).PercentComplete(DateTime.UtcNow)
                })
                .OrderBy(r => Convert.ToDateTime(r.DateCompleted))
                .ToList()
                .Skip(GetSkipCount(page, ps))
                .Take(ps)
            };
        }

        /// <summary>
        /// Enrolled plans with a deadline are kept when the deadline is less than 30 days past.
        /// They are also kept when late completion is allowed and the plan is either incomplete or
        /// was completed within the last month. Example: a deadline 40 days ago with late
        /// completion allowed and no completion is kept; without late completion it is dropped.
        /// </summary>
        public static object GetDeadlinePlanProgress(int page)
        {
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Ordered by the displayed deadline parsed back into a date, which is the stored
            // deadline minus one second. Paging is applied in memory after ToList, as in
            // GetCompletedPlanProgress.
            return new
            {
                data = new TrainingLearningPlans().RetrieveFilteredForUser(user.UserID, null, null, null, DataUtils.GetGlobalResource("CurrentPeriod", System.Globalization.CultureInfo.InvariantCulture), "", 0)
                .Cast<DataRowView>().Where(row =>
                    // IsEnrolled == true and has a deadline that is recent or still open for completion
                    row["IsEnrolled"].ToInt(0) == 1 && (!string.IsNullOrEmpty(row["PeriodDeadlineDate"].ToString())
                        && (Convert.ToDateTime(row["PeriodDeadlineDate"]).AddDays(30) > DateTime.Now
                            || (Convert.ToBoolean(row["AllowCompletionAfterDeadline"]) && (row["DateCompleted"] == DBNull.Value || Convert.ToDateTime(row["DateCompleted"]) > DateTime.Now.AddMonths(-1))))
                        )
                )
                .Select(row => new PlanProgressItem()
                {
                    DateCompleted = row["DateCompleted"] != DBNull.Value ? Convert.ToDateTime(row["DateCompleted"]).ToString("MMM dd, yyyy hh:mm tt") : "",
                    DaysUntilDeadline = row["PeriodDeadlineDate"] != DBNull.Value ? Math.Floor((Convert.ToDateTime(row["PeriodDeadlineDate"]).AddSeconds(-1) - DateTime.UtcNow).TotalDays).ToNullableInt() : null,
                    Deadline = row["PeriodDeadlineDate"] != DBNull.Value ? Convert.ToDateTime(row["PeriodDeadlineDate"]).AddSeconds(-1).ToString("MMM dd, yyyy hh:mm tt") : "",
                    DeadlineLocalized = row["PeriodDeadlineDate"] != DBNull.Value ? DataUtils.GetShortMonthDateTimeString(
                                    TimeZoneUtils.ToLocalTime(
                                        user.ssTimeZone,
                                        TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(row["TimeZoneID"].ToInt(0)), row["PeriodDeadlineDate"].ToDateTime(DateTime.MinValue).AddSeconds(-1))
                                    ),
                                    user.ssTimeZone
                                ) : "",
                    PlanId = row["ID"].ToInt(-1),
                    PlanName = row["Name"].ToString(),
                    Category = row["Category"].ToString(),
                    PercentComplete = row["PercentComplete"] != DBNull.Value ? row["PercentComplete"].ToInt(0) : new TrainingLearningPlanEnrolledUser(row["ID"].ToInt(-1), user.UserID).PercentComplete(DateTime.UtcNow)
                })
                .OrderBy(r => Convert.ToDateTime(r.Deadline))
                .ToList()
                .Skip(GetSkipCount(page, ps))
                .Take(ps)
            };
        }

        public static object GetFeaturedOnDemand(int page)
        {
            // The isEnabledLearningSiteResources setting picks the data source. With the course
            // source, isCourse and isVideo are always true and those row columns are never read.
            var config = new SystemConfiguration();
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            DataSet data;
            if (config.isEnabledLearningSiteResources)
            {
                data = new Resources().RetrieveFeatured(user.ID, page, ps, 0, sc);
            }
            else
            {
                data = new TrainingCourses().RetrieveFeaturedOnDemand(user.ID, page, ps, 0, sc);
            }

            return new
            {
                data = data.Tables[1].Rows.Cast<DataRow>().Select(row => new
                {
                    id = row["ID"].ToInt(-1),
                    name = row["Name"].ToString(),
                    isCourse = config.isEnabledLearningSiteResources ? row["isCourse"].ToBool(false) : true,
                    isVideo = config.isEnabledLearningSiteResources ? row["isVideo"].ToBool(false) : true
                }).ToList()
            };
        }

        public static object GetCurrentEvents(int page)
        {
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            // Three projections wrap each row, giving a.a.a.row: they add onlineLocationAllowed,
            // then both (virtual and physical), then onlineOnly (virtual, not physical). The first
            // Where drops online-only events when the user's location is blocked. The second keeps
            // events that are physical, both, or allowed online. An event with neither flag
            // survives only when the location is not blocked.
            return new
            {
                data = new CalendarEvents().RetrieveCurrentForLearner(user.ID, page, ps, 0, sc).Tables[1].Rows.Cast<DataRow>()
                .Select(row => new { row, onlineLocationAllowed = GetAllowedOnline(user.LocationID, row["OnlineNotAllowedLocationIDsCSV"].ToString()) })
                .Select((a) => new { a, both = a.row["VirtualMeetingEnabled"].ToBool(false) && a.row["PhysicalMeetingEnabled"].ToBool(false) })
                .Select(a => new { a, onlineOnly = a.a.row["VirtualMeetingEnabled"].ToBool(false) && !a.a.row["PhysicalMeetingEnabled"].ToBool(false) })
                .Where(a => !a.onlineOnly || a.a.a.onlineLocationAllowed)
                .Where(a => a.a.both || a.a.a.row["PhysicalMeetingEnabled"].ToBool(false) || a.a.a.onlineLocationAllowed)
                .Select(a => new
                {
                    id = a.a.a.row["ID"].ToInt(-1),
                    title = a.a.a.row["Title"].ToString(),
                    startTime = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, Convert.ToDateTime(a.a.a.row["StartTime"]))),
                    courseId = a.a.a.row["CourseID"].ToInt(-1),
                    locationLabel = GetRemoteLocationLabel(user, a.a.a.row["ID"].ToInt(-1), a.a.a.row["ParentID"].ToInt(-1), a.a.a.row["LocationID"].ToInt(-1), a.a.a.row["VirtualMeetingEnabled"].ToBool(false))
                })
                .ToList()
            };
        }

        public static object GetFeaturedEvents(int page)
        {
            // Same paging pattern, but without the location filtering of GetCurrentEvents. Start
            // times are converted into the user's time zone before formatting.
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            return new
            {
                data = new CalendarEvents().RetrieveFeaturedEvents(user.ID, page, ps, 0, sc).Tables[1].Rows.Cast<DataRow>().Select(row => new
                {
                    id = row["ID"].ToInt(-1),
                    title = row["Title"].ToString(),
                    startTime = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, Convert.ToDateTime(row["StartTime"]))),
                    courseId = row["CourseID"].ToInt(-1)
                }).ToList()
            };
        }

        public static object GetLearningActivity(int page)
        {
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            var activities = new List<SharedActivityModel.Activity>();
            // The retrieve call receives the page number, the page size, and, as its last
            // argument, the skip count. The booleans in between are positional flags passed
            // through unchanged.
            DataSet data = new SocialActivities(Activities.LINK_TYPES.MyActivity).RetrieveActivities(
                user.ID,
                true,
                page,
                ps,
                null,
                false,
                -1,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                false,
                sc
            );

            // A null DataSet, or one with no tables, yields an empty list rather than an error.
            if (data != null && data.Tables.Count > 0)
            {
                activities.AddRange(data.Tables[0].Rows.Cast<DataRow>().Select(row => SharedActivityModel.GetLearningActivity(user, row, true)));
                // Rows that the shared model maps to null are removed, so a page can hold fewer
                // than ps items.
                activities.RemoveAll((SharedActivityModel.Activity a) => a == null);
            }

            return new
            {
                data = activities
            };
        }

        public static object GetTeachingActivity(int page)
        {
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            var activities = new List<SharedActivityModel.Activity>();
            // Same shape as GetLearningActivity, with the user's preferred office location passed
            // just before the skip count.
            DataSet data = new TeachingActivities(Activities.LINK_TYPES.MyActivity).RetrieveActivities(
                user.ID,
                true,
                page,
                ps,
                null,
                false,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                user.PreferredOfficeLocationID,
                sc
            );

            if (data != null && data.Tables.Count > 0)
            {
                activities.AddRange(data.Tables[0].Rows.Cast<DataRow>().Select(row => SharedActivityModel.GetTeachingActivity(user, row)));
            }

            return new
            {
                data = activities
            };
        }

        public static object GetNewCourses(int page)
        {
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            // Uses the same retrieve method as GetNewOnDemand's course branch with a different
            // type code string. dateCreated is the raw value, and dateCreatedLocalized is the same
            // value as a short date in the user's time zone.
            return new
            {
                data = new TrainingCourses().RetrieveRecentlyCreated(user.ID, "I", page, ps, 0, sc).Tables[1].Rows.Cast<DataRow>().Select(row => new
                {
                    id = row["ID"].ToInt(-1),
                    name = row["Title"].ToString(),
                    dateCreated = Convert.ToDateTime(row["DateCreated"]),
                    dateCreatedLocalized = DataUtils.GetShortMonthDateString(
                        TimeZoneUtils.ToLocalTime(
                        user.ssTimeZone,
                        Convert.ToDateTime(row["DateCreated"]))
                    ),
                    elearningContent = row["eLearningContent"].ToBool(false),
                    instructorLedContent = row["InstructorLed"].ToBool(false),
                    isAssessment = row["IsAssessment"].ToBool(false)
                }).ToList()
            };
        }

        public static object GetNewOnDemand(int page)
        {
            // Picks resources or courses by isEnabledLearningSiteResources, as GetFeaturedOnDemand
            // does. Here the name is read from the Title column.
            var config = new SystemConfiguration();
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            DataSet data;
            if (config.isEnabledLearningSiteResources)
            {
                data = new Resources().RetrieveRecentlyCreated(user.ID, page, ps, 0, sc);
            }
            else
            {
                data = new TrainingCourses().RetrieveRecentlyCreated(user.ID, "E", page, ps, 0, sc);
            }

            return new
            {
                data = data.Tables[1].Rows.Cast<DataRow>().Select(row => new
                {
                    id = row["ID"].ToInt(-1),
                    name = row["Title"].ToString(),
                    isCourse = config.isEnabledLearningSiteResources ? row["isCourse"].ToBool(false) : true,
                    isVideo = config.isEnabledLearningSiteResources ? row["isVideo"].ToBool(false) : true
                }).ToList()
            };
        }

        public static object GetTrendingOnDemand(int page)
        {
            // Same source switch as GetNewOnDemand, adding each item's view count.
            var config = new SystemConfiguration();
            var user = User.GetCurrentUser(true);

            // Get page size
            var ps = GetPageSize(page);

            // Get skip count
            var sc = GetSkipCount(page, ps);

            DataSet data;
            if (config.isEnabledLearningSiteResources)
            {
                data = new Resources().RetrieveTrending(user.ID, page, ps, 0, sc);
            }
            else
            {
                data = new TrainingCourses().RetrieveTrendingOnDemand(user.ID, page, ps, 0, sc);
            }

            return new
            {
                data = data.Tables[1].Rows.Cast<DataRow>().Select(row => new
                {
                    id = row["ID"].ToInt(-1),
                    name = row["Title"].ToString(),
                    viewCount = row["ViewCount"].ToInt(0),
                    isCourse = config.isEnabledLearningSiteResources ? row["isCourse"].ToBool(false) : true,
                    isVideo = config.isEnabledLearningSiteResources ? row["isVideo"].ToBool(false) : true
                }).ToList()
            };
        }

        // HOMEPAGE HELPERS //

        private static bool GetAllowedOnline(int userLocationID, string locationsNotAllowedCSV)
        {
            // An empty CSV blocks nothing. A DBNull column also reaches here as an empty string,
            // because DBNull's ToString returns one.
            if (locationsNotAllowedCSV.Length == 0) { return true; }

            // Every entry must parse as an integer. A blank or non-numeric entry, such as the one
            // after a trailing comma in "3,7,", makes int.Parse throw FormatException.
            List<int> onlineNotAllowedLocationIDsList = locationsNotAllowedCSV.Split(',').Select(int.Parse).ToList();

            // Example: user location 7 with "3,7" returns false, and with "3,8" returns true.
            if (onlineNotAllowedLocationIDsList.Contains(userLocationID)) { return false; }
            else { return true; }
        }

        public static string GetRemoteLocationLabel(User u, int id, int parentID, int locationID, bool isOnline)
        {
            // Checks run in order. First, an event at the user's location whose parent event is
            // virtual gets "Your local office". Otherwise, a non-online event gets an empty label.
            // For an online event, the child events (ParentID equal to id) decide by their
            // training room's location. None at the user's location gives empty. Some at the
            // user's location and none elsewhere gives "online". Some at the user's location plus
            // others elsewhere gives "Online and other locations". Each call runs up to three
            // queries.
            DataContext dc = Database.DataContext();
            // If the event is local and has a parent event
            if (locationID == u.LocationID && parentID > 0)
            {
                // Online
                if (dc.CalendarEvents.Any(c => c.ID == parentID && c.VirtualMeetingEnabled))
                {
                    return "Your local office";
                }
            }
            // Online check
            if (isOnline)
            {
                // If no local events are setting a location id
                if (!dc.CalendarEvents.Any(c => c.ParentID == id && c.TrainingRoom.CompanyLocationID == u.LocationID))
                {
                    // Take precedence
                    return "";
                }
                // Otherwise if that are no local events that do not match 
                else if (dc.CalendarEvents.Count(c => c.ParentID == id && c.TrainingRoom.CompanyLocationID != u.LocationID) == 0)
                {
                    // If local, it should be included in the above case
                    return "online";
                }
                else
                {
                    // Online and other locations
                    return "Online and other locations";
                }
            }

            return "";
        }

        // Split a csv field and query the audience table to a native object type
        private static List<FilterItem> GetAudiencesFromCSV(string csv)
        {
            // Null or empty input gives an empty list. Entries are compared as strings with each
            // audience ID, so unknown IDs are skipped and duplicates appear once. An entry with a
            // space, such as " 4", matches nothing. Results follow database order, not CSV order.
            if (String.IsNullOrEmpty(csv)) { return new List<FilterItem>(); }

            return Database.DataContext().Audiences.Where(a => csv.Split(',').ToList().Contains(a.ID.ToString())).Select(a => new FilterItem() { Id = a.ID, Text = a.Name }).ToList();
        }

        // Split a csv field and query the department table to a native object type
        private static List<FilterItem> GetSponsorsFromCSV(string csv)
        {
            // Works like GetAudiencesFromCSV, but against departments.
            if (String.IsNullOrEmpty(csv)) { return new List<FilterItem>(); }

            return Database.DataContext().Departments.Where(d => csv.Split(',').ToList().Contains(d.ID.ToString())).Select(d => new FilterItem() { Id = d.ID, Text = d.Name }).ToList();
        }

        /// <summary>
        /// Called on every constructor run, and each migration returns early once its marker row
        /// exists. Order matters. Migration 1 reads the LearnerHomeWidget configuration values and
        /// writes legacy type names such as "Textbox" on the active page. Migration 2 renames those
        /// types and deletes that configuration, so running it first would leave migration 1
        /// nothing to read.
        /// </summary>
        public static void EnsureMigrations(SystemConfiguration config, DataContext dc, System.Globalization.CultureInfo culture)
        {
            // Brasaras which have been upgraded from a product which did not have
            // the learning site will not have a page written. If no page, a page is inserted.
            // we will write the lss widget models following the logic from the previous system config
            HomepageMigration1(config, dc, culture);

            // Migration 2 updates widget types from old naming convention to
            // a lowercased hyphenated form which needed to be standardized going forth.
            HomepageMigration2(dc);
        }

        private static void HomepageMigration1(SystemConfiguration config, DataContext dc, System.Globalization.CultureInfo culture)
        {
            // If any page exists, the homepage needs no setup. The marker row is recorded if
            // absent and the method returns, so later calls stop at the marker check.
            if (dc.LearningSitePages.Any())
            {
                // If the Migration has already ran
                if (dc.SystemMigrations.Any(m => m.ID == "2022-02-11 Homepage Migration 1"))
                {
                    return;
                }

                // Even though a page exists, this migration has not ran, we assume this system had
                // the default LMS setup, we insert the migration to pass forward
                dc.SystemMigrations.InsertOnSubmit(new SystemMigration()
                {
                    Completed = true,
                    Date = DateTime.Now,
                    ID = "2022-02-11 Homepage Migration 1"
                });

                // ...and return since we don't need to set up the page
                dc.SubmitChanges();

                return;
            }

            // A database without pages gets two. This inactive template, titled Default Homepage,
            // is found by title in GetWidgets, GetPageSettings, GetDefaultHero and RestoreHero. An
            // active page built from the current configuration is created further down.
            var defaultPage = new LearningSitePage()
            {
                Active = false,
                DateModified = DateTime.UtcNow,
                Description = "The Default LearningSite homepage.",
                Title = "Default Homepage"
            };
            dc.LearningSitePages.InsertOnSubmit(defaultPage);
            // Submitted at once so the generated ID is set on defaultPage before the content and
            // style rows reference it.
            dc.SubmitChanges();

            // Get the widgets to convert from system configuration
            List<string> widgetNames = config.GetDefaultSystemConfigurationValue("LearnerHomeWidgets").Split(',').ToList();

            // Now map the widgets onto the new data structure
            dc.LearningSitePageContents.InsertOnSubmit(new LearningSitePageContent()
            {
                PageID = defaultPage.ID,
                Content = "<span style=\"float:left; margin-top:65px; margin-left:5px; font-size:26pt\">\r\n\tEvery Hero has to Start Somewhere</span>\r\n\r\n<img src=\"images/hero.png\" style=\"margin-top:20px\" />",
                DataSource = "hero",
                Title = "hero",
                Type = "hero",
                Position = -1
            });

            // Loop the existing widgets, translate them into the for
            int pos = 0;
            // PlansProgress was not previously in the list of widgets to convert, its safe to assume previously added the default testing
            // content so we modify the widget list to include it (it was located after FeaturedPlans in the previous code)
            widgetNames.Insert(1, "PlansProgress");
            // Split always returns at least one element, so inserting PlansProgress at index 1
            // never goes out of range. With "A,B" the order becomes A, PlansProgress, B, at
            // positions 0 to 2. The hero row above uses position -1, which keeps it ahead of every
            // widget.
            foreach (string widget in widgetNames)
            {
                // These correspond to the system constants for WidgetTypes
                string type;
                // Legacy names map to WidgetTypes constants, and both trending names share one
                // type. Any other name, including the Textbox entries, becomes "custom".
                switch (widget)
                {
                    case "BestRatedVideos":
                        type = WidgetTypes.BestOnDemand;
                        break;
                    case "FeaturedPlans":
                        type = WidgetTypes.FeaturedPlans;
                        break;
                    case "PlansProgress":
                        type = WidgetTypes.PlansInProgress;
                        break;
                    case "LearningActivities":
                        type = WidgetTypes.LearningActivity;
                        break;
                    case "FeaturedEvents":
                        type = WidgetTypes.FeaturedEvents;
                        break;
                    case "NewVideos":
                        type = WidgetTypes.NewOnDemand;
                        break;
                    case "CurrentEvents":
                        type = WidgetTypes.CurrentEvents;
                        break;
                    case "TrendingVideos":
                    case "TrendingResources":
                        type = WidgetTypes.TrendingOnDemand;
                        break;
                    case "NewCourses":
                        type = WidgetTypes.NewCourses;
                        break;
                    case "TeachingActivity":
                        type = WidgetTypes.TeachingActivity;
                        break;
                    case "FeaturedVideos":
                        type = WidgetTypes.FeaturedOnDemand;
                        break;
                    default:
                        type = "custom";
                        break;
                }

                // Title takes the culture-specific configured value when it is not null, and
                // otherwise the default value. Content falls back to an empty string.
                var existing = new LearnerHomeModel.Widget()
                {
                    Type = type,
                    Title = config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Title", culture) ?? config.GetDefaultSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Title"),
                    Content = config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Content", culture) ?? "",
                    Sponsors = LearnerHomeModel.GetSponsorsFromCSV(config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Sponsors", culture)),
                    Audiences = LearnerHomeModel.GetAudiencesFromCSV(config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Audiences", culture))
                };
                // There was a special case for the textboxes
                if (widget == "Textbox0")
                {
                    // Textbox0 on the template page takes every field from the default values,
                    // overriding what the culture-specific lookup above returned.
                    existing.Title = config.GetDefaultSystemConfigurationValue("LearnerHomeWidget_Textbox0_Title") ?? "";
                    existing.Content = config.GetDefaultSystemConfigurationValue("LearnerHomeWidget_Textbox0_Content") ?? "";
                    existing.Sponsors = LearnerHomeModel.GetSponsorsFromCSV(config.GetDefaultSystemConfigurationValue("LearnerHomeWidget_Textbox0_Sponsors"));
                    existing.Audiences = LearnerHomeModel.GetAudiencesFromCSV(config.GetDefaultSystemConfigurationValue("LearnerHomeWidget_Textbox0_Audiences"));
                }
                if (widget == "PlansProgress")
                {
                    // The inserted PlansProgress entry always gets this fixed title, whatever the
                    // configuration lookup returned.
                    existing.Title = "Plans in Progress";
                }

                // Sponsors and Audiences are rebuilt from the looked-up lists, so configured IDs
                // that match no department or audience are dropped here.
                dc.LearningSitePageContents.InsertOnSubmit(new LearningSitePageContent()
                {
                    PageID = defaultPage.ID,
                    Title = existing.Title,
                    Type = existing.Type,
                    Content = existing.Content,
                    Position = pos,
                    Sponsors = String.Join(",", existing.Sponsors.Select(w => w.Id)),
                    Audiences = String.Join(",", existing.Audiences.Select(w => w.Id))
                });

                pos++;
            }

            // Ten style rows are written for the template from these literal values. ShowLSSideNav
            // and FullWidthHero are not among them; GetPageSettings adds them on first read.
            var defaultPageSettings = new LearnerHomePageSettings()
            {
                TitleWeight = "normal",
                TitleSize = "18px",
                TitleAlignment = "left",
                TitleOffset = "0px",
                TitleColor = "#333333",
                WidgetSpacing = "10px",
                ChartColor = "#d9edf7",

                AccentBackgroundColor = "#337ab7",
                AccentLinkColor = "#337ab7",
                AccentTextColor = "#fff",
            };

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "TitleWeight",
                Value = defaultPageSettings.TitleWeight
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "TitleSize",
                Value = defaultPageSettings.TitleSize
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "TitleAlignment",
                Value = defaultPageSettings.TitleAlignment
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "TitleOffset",
                Value = defaultPageSettings.TitleOffset
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "TitleColor",
                Value = defaultPageSettings.TitleColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "WidgetSpacing",
                Value = defaultPageSettings.WidgetSpacing
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "ChartColor",
                Value = defaultPageSettings.ChartColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "AccentBackgroundColor",
                Value = defaultPageSettings.AccentBackgroundColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "AccentLinkColor",
                Value = defaultPageSettings.AccentLinkColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultPage.ID,
                Property = "AccentTextColor",
                Value = defaultPageSettings.AccentTextColor
            });

            // Template content and styles are committed before the active page is created.
            dc.SubmitChanges();

            // Insert a new Page
            var defaultHomepage = new LearningSitePage()
            {
                Active = true,
                DateModified = DateTime.UtcNow,
                Description = "",
                Title = "Page 1"
            };
            dc.LearningSitePages.InsertOnSubmit(defaultHomepage);
            // Submitted so that defaultHomepage.ID exists for the hero and widget rows below. The
            // hero markup comes from the LearningSiteHero setting.
            dc.SubmitChanges();

            // Get the widgets to convert from system configuration
            List<string> pageWidgets = config.GetSystemConfigurationValue("LearnerHomeWidgets", culture).Split(',').ToList();

            // Now map the widgets onto the new data structure
            dc.LearningSitePageContents.InsertOnSubmit(new LearningSitePageContent()
            {
                PageID = defaultHomepage.ID,
                Content = config.LearningSiteHero,
                DataSource = "hero",
                Title = "hero",
                Type = "hero",
                Position = -1
            });

            // Loop the existing widgets, translate them into the for
            pos = 0;
            // The active page keeps the configured names as its types, with any Textbox name
            // collapsed to "Textbox". It does not add PlansProgress, and it maps nothing to
            // WidgetTypes. Migration 2 renames these legacy types afterwards.
            foreach (string widget in pageWidgets)
            {
                var existing = new LearnerHomeModel.Widget()
                {
                    Type = (widget.StartsWith("Textbox")) ? "Textbox" : widget,
                    Title = config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Title", culture) ?? config.GetDefaultSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Title"),
                    Content = config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Content", culture) ?? "",
                    Sponsors = LearnerHomeModel.GetSponsorsFromCSV(config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Sponsors", culture)),
                    Audiences = LearnerHomeModel.GetAudiencesFromCSV(config.GetSystemConfigurationValue("LearnerHomeWidget_" + widget + "_Audiences", culture))
                };
                if (widget == "PlansProgress")
                {
                    existing.Title = "Plans in Progress";
                }
                dc.LearningSitePageContents.InsertOnSubmit(new LearningSitePageContent()
                {
                    PageID = defaultHomepage.ID,
                    Title = existing.Title,
                    Type = existing.Type,
                    Content = existing.Content,
                    Position = pos,
                    Sponsors = String.Join(",", existing.Sponsors.Select(w => w.Id)),
                    Audiences = String.Join(",", existing.Audiences.Select(w => w.Id))
                });

                pos++;
            }

            // Seven styles come from the current configuration, while the three accent colours
            // below reuse the template's literal values.
            var homepageDefaultPageSettings = new LearnerHomePageSettings()
            {
                TitleWeight = config.LearnerHomeWidgetTitleWeight,
                TitleSize = config.LearnerHomeWidgetTitleSize,
                TitleAlignment = config.LearnerHomeWidgetTitleAlignment,
                TitleOffset = config.LearnerHomeWidgetTitleOffset,
                TitleColor = config.LearnerHomeWidgetTitleColor,

                WidgetSpacing = config.LearnerHomeWidgetSpacing,
                ChartColor = config.LearnerHomeWidgetChartColor,
            };

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "TitleWeight",
                Value = homepageDefaultPageSettings.TitleWeight
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "TitleSize",
                Value = homepageDefaultPageSettings.TitleSize
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "TitleAlignment",
                Value = homepageDefaultPageSettings.TitleAlignment
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "TitleOffset",
                Value = homepageDefaultPageSettings.TitleOffset
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "TitleColor",
                Value = homepageDefaultPageSettings.TitleColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "WidgetSpacing",
                Value = homepageDefaultPageSettings.WidgetSpacing
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "ChartColor",
                Value = homepageDefaultPageSettings.ChartColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "AccentBackgroundColor",
                Value = defaultPageSettings.AccentBackgroundColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "AccentLinkColor",
                Value = defaultPageSettings.AccentLinkColor
            });

            dc.LearningSitePageStyles.InsertOnSubmit(new LearningSitePageStyle()
            {
                PageID = defaultHomepage.ID,
                Property = "AccentTextColor",
                Value = defaultPageSettings.AccentTextColor
            });

            dc.SubmitChanges();

            // Register migration
            dc.SystemMigrations.InsertOnSubmit(new SystemMigration()
            {
                Completed = true,
                Date = DateTime.Now,
                ID = "2022-02-11 Homepage Migration 1"
            });

            dc.SubmitChanges();
        }

        private static void HomepageMigration2(DataContext dc)
        {
            // Runs once, guarded by its own marker row. Each loop renames one legacy type to its
            // hyphenated form. The changes are only tracked until the single SubmitChanges at the
            // end, which also carries the deletions and the marker.
            if (dc.SystemMigrations.Any(m => m.ID == "2022-04-01 Homepage Migration 2 - Widget Types and Sysconfig removal"))
            {
                return;
            }

            // Textbox becomes "custom" and TrendingResources becomes "trending-resources", and
            // neither is a WidgetTypes constant. Every other target string matches one of the
            // constants.
            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "Textbox"))
            {
                c.Type = "custom";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "PlansProgress"))
            {
                c.Type = "plans-in-progress";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "NewVideos"))
            {
                c.Type = "new-on-demand";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "NewCourses"))
            {
                c.Type = "new-courses";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "FeaturedEvents"))
            {
                c.Type = "featured-events";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "CurrentEvents"))
            {
                c.Type = "current-events";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "FeaturedVideos"))
            {
                c.Type = "featured-on-demand";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "BestRatedVideos"))
            {
                c.Type = "best-rated-on-demand";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "TrendingVideos"))
            {
                c.Type = "trending-on-demand";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "TrendingResources"))
            {
                c.Type = "trending-resources";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "FeaturedPlans"))
            {
                c.Type = "featured-plans";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "LearningActivities"))
            {
                c.Type = "learning-activity";
            }

            foreach (var c in dc.LearningSitePageContents.Where(c => c.Type == "TeachingActivity"))
            {
                c.Type = "teaching-activity";
            }

            // Contains matches any configuration name with that substring, not only the per-widget
            // keys built from "LearnerHomeWidget_".
            dc.SystemConfigurations.DeleteAllOnSubmit(dc.SystemConfigurations.Where(sc => sc.Name.Contains("LearnerHomeWidget")));

            // Register migration
            dc.SystemMigrations.InsertOnSubmit(new SystemMigration()
            {
                Completed = true,
                Date = DateTime.Now,
                ID = "2022-04-01 Homepage Migration 2 - Widget Types and Sysconfig removal"
            });

            dc.SubmitChanges();
        }

        // INNER CLASSES FOR OBJECTS //

        public class LearnerHomePageSettings
        {
            /// <summary>
            /// Title and Description are stored on the page row itself. Every property below them
            /// is one LearningSitePageStyle row keyed by its property name.
            /// </summary>
            public string Title;
            public string Description;

            // Style properties
            public string TitleWeight;
            /// <summary>
            /// Style values are kept as the stored strings, such as "18px" or "left", and nothing
            /// here checks them.
            /// </summary>
            public string TitleSize;
            public string TitleAlignment;
            public string TitleOffset;
            public string TitleColor;
            public string WidgetSpacing;
            public string ChartColor;
            public string AccentBackgroundColor;
            public string AccentTextColor;
            public string AccentLinkColor;
            /// <summary>
            /// Both flags are stored as text in the style table and converted by GetPageSettings on
            /// read and SavePageSettings on write.
            /// </summary>
            public bool ShowLSSideNav;
            public bool FullWidthHero;

            // Global config values that are part of this model for admin ui
            public LearnerHomeGlobalSettings GlobalSettings;
        }

        public class LearnerHomeGlobalSettings
        {
            /// <summary>
            /// Used by GetPageSize as the row count when cards are on. With 1 row, page 1 holds 3
            /// items and later pages 4.
            /// </summary>
            public int NumRowsForHomepageCards;
            /// <summary>
            /// Switches GetPageSize and GetSkipCount between fixed pages of 5 and the card-based
            /// sizes.
            /// </summary>
            public bool UseCardsInLearningSite;
            /// <summary>
            /// Like the other two fields, read from and written to system configuration, so it is
            /// shared by every page.
            /// </summary>
            public bool ShowLearningSiteLayoutOptions;
        }

        public class Widget
        {
            /// <summary>
            /// 0 marks a widget without a stored row. SaveWidgets inserts such widgets, and
            /// GetWidgets returns 0 for every default-layout widget.
            /// </summary>
            public int Id;
            /// <summary>
            /// One of the WidgetTypes strings, or a value such as "custom" written by the
            /// migrations.
            /// </summary>
            public string Type;
            public string Title;
            public string Content;
            /// <summary>
            /// Stored as comma-separated IDs; a null list is saved as an empty string.
            /// </summary>
            public List<FilterItem> Audiences;
            public List<FilterItem> Sponsors;
        }

        public class LearnerHomePageConfig
        {
            /// <summary>
            /// The page actually loaded, which differs from the requested one when the requested ID
            /// did not exist.
            /// </summary>
            public int PageId;
            public bool PageIsActive;
            public LearnerHomePageSettings PageSettings;

            /// <summary>
            /// Raw hero markup from the page's hero content row, saved back unchanged by SaveHero.
            /// </summary>
            public string Hero;
            /// <summary>
            /// Non-hero widgets in Position order; their list order becomes the new positions on
            /// save.
            /// </summary>
            public List<Widget> Widgets;
        }

        public class DefaultWidget
        {
            /// <summary>
            /// For CustomBody this holds default body text rather than a title.
            /// </summary>
            public string DefaultTitle;
            public string Type;
        }

        // Class for Plans In Progress
        public class PlanProgressItem
        {
            public int PlanId;
            public string PlanName;
            public string Category;
            /// <summary>
            /// Taken from the row when present, otherwise computed for the user at UtcNow.
            /// </summary>
            public int PercentComplete;

            /// <summary>
            /// Null when the plan has no deadline, and negative once the deadline has passed.
            /// </summary>
            public int? DaysUntilDeadline;
            /// <summary>
            /// The stored deadline minus one second, formatted without time zone conversion.
            /// DeadlineLocalized is the same moment converted from the plan's time zone into the
            /// user's.
            /// </summary>
            public string Deadline;
            public string DeadlineLocalized;
            /// <summary>
            /// Empty when the plan has no completion date.
            /// </summary>
            public string DateCompleted;
        }

        public class WidgetTypes
        {
            /// <summary>
            /// These strings are stored in the content Type column. Hero is excluded from
            /// GetWidgets and from DefaultWidgetData.
            /// </summary>
            public static readonly string Hero = "hero";
            public static readonly string CustomTitle = "custom-title";
            public static readonly string CustomBody = "custom-body";
            public static readonly string BestOnDemand = "best-rated-on-demand";
            public static readonly string FeaturedOnDemand = "featured-on-demand";
            public static readonly string FeaturedPlans = "featured-plans";
            public static readonly string PlansInProgress = "plans-in-progress";
            public static readonly string LearningActivity = "learning-activity";
            public static readonly string FeaturedEvents = "featured-events";
            public static readonly string NewOnDemand = "new-on-demand";
            public static readonly string CurrentEvents = "current-events";
            public static readonly string TrendingOnDemand = "trending-on-demand";
            public static readonly string NewCourses = "new-courses";
            public static readonly string TeachingActivity = "teaching-activity";
        }
    }
}
