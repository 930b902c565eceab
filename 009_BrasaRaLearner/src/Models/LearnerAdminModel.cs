/*
 * Reads and writes the learning-site administration settings. Get copies values from a new
 * SystemConfiguration into a LearnerAdminModel and splits the first day of the year into month and
 * day. The nested SaveModel carries those fields plus navigation labels, visibility flags,
 * colours, names and custom links, and its Save writes them back after an administrator check. The
 * logo methods manage two logo slots: SaveLogo takes the single file uploaded with the current
 * request, RestoreDefaultLogo copies a bundled default image, and DeleteLogo clears a slot's
 * filename. SaveLogo reports rejected uploads as a JSON string with an Error key, and success as a
 * JSON string with an OK key holding the logo URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ImageResizer;
using Newtonsoft.Json.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.DataObjects.SharedModels.Select2;

namespace BrasaRa.Learner.Models
{
    public class LearnerAdminModel
    {
        /// <summary>
        /// Department select options; Save reads each option's Id and Color back to recolour the
        /// matching department.
        /// </summary>
        public List<Option> Departments;
        /// <summary>
        /// Month and day of the configured first day of the year; the year is not kept here, and
        /// Save supplies the current year.
        /// </summary>
        public int FirstDayOfYearMonth;
        public int FirstDayOfYearDay;
        public bool ShowAchievementsCreditTab;
        public bool OptimizeSearchResultOverSearchPerformance;
        public bool AllowAssistants;
        public bool AllowInlineResources;

        /// <summary>
        /// Builds the model from a fresh SystemConfiguration and the department list; reading makes
        /// no permission check.
        /// </summary>
        public static LearnerAdminModel Get()
        {
            SystemConfiguration system = new SystemConfiguration();
            return new LearnerAdminModel
            {
                Departments = global::BrasaRa.DataObjects.Departments.RetrieveAllAsSelectOptions(true),
                ShowAchievementsCreditTab = system.ShowAchievementsCreditTab,
                OptimizeSearchResultOverSearchPerformance = system.LearningSite_OptimizeSearchResultOverSearchPerformance,
                AllowAssistants = system.AllowAssistants,
                AllowInlineResources = system.AllowInlineResources,
                FirstDayOfYearDay = system.FirstDayOfYear.Day,
                FirstDayOfYearMonth = system.FirstDayOfYear.Month
            };
        }

        /// <summary>
        /// Posted form of the admin settings: it inherits the readable fields and adds the
        /// navigation and branding fields that only Save writes.
        /// </summary>
        public class SaveModel : LearnerAdminModel
        {
            public string OnDemandLabel;
            public string VideosLabel;
            public string LiveEventsLabel;
            public string PlansLabel;
            public string CoursesLabel;
            public string ExplorerLabel;
            public bool ShowOnDemand;
            public bool ShowVideos;
            public bool ShowEvents;
            public bool ShowPlans;
            public bool ShowCourses;
            public bool ShowExplorer;
            public bool ShowNewPlan;
            public bool HideManagerSiteLink;
            public string NavBarBackgroundColor;
            public string NavBarHighlightColor;
            public string NavBarTextColor;
            public string NavBarTextHighlightColor;
            public string LearningSiteName;
            public string LabelForDepartment;
            public string LabelForDepartments;
            public List<CustomLink> CustomLinks;
            
            /// <summary>
            /// Only US administrators may save. Settings are written by assigning
            /// SystemConfiguration properties one at a time, then the custom links, then the
            /// department colours; no separate save call follows the assignments.
            /// </summary>
            public void Save()
            {
                if (!UserRole.userIsUSAdministrator())
                    throw new Exception("Permission Denied");

                SystemConfiguration system = new SystemConfiguration();
                // Rebuilds the date in the current year, so 29 February posted in a non-leap year
                // makes the DateTime constructor throw before any setting below is assigned.
                system.FirstDayOfYear = new DateTime(DateTime.Now.Year, FirstDayOfYearMonth, FirstDayOfYearDay);
                system.ShowAchievementsCreditTab = ShowAchievementsCreditTab;
                system.LearningSite_OptimizeSearchResultOverSearchPerformance = OptimizeSearchResultOverSearchPerformance;
                system.AllowAssistants = AllowAssistants;
                system.AllowInlineResources = AllowInlineResources;
                system.LearningSiteNavLink_LabelForOnDemand = OnDemandLabel;
                system.LearningSiteNavLink_LabelForVideos = VideosLabel;
                system.LearningSiteNavLink_LabelForLiveEvents = LiveEventsLabel;
                system.LearningSiteNavLink_LabelForPlans = PlansLabel;
                system.LearningSiteNavLink_LabelForCourses = CoursesLabel;
                system.LearningSiteNavLink_LabelForExplorer = ExplorerLabel;
                system.ShowOnDemandLinkInLearningSite = ShowOnDemand;
                system.ShowVideosLinkInLearningSite = ShowVideos;
                system.ShowEventsLinkInLearningSite = ShowEvents;
                system.ShowPlansLinkInLearningSite = ShowPlans;
                system.ShowCoursesLinkInLearningSite = ShowCourses;
                system.ShowExplorerLinkInLearningSite = ShowExplorer;
                system.ShowNewPlanLinkInLearningSiteNavbar = ShowNewPlan;
                system.HideManagerSiteLink = HideManagerSiteLink;
                system.LearnerNavBarBackgroundColor = NavBarBackgroundColor;
                system.LearnerNavBarHighlightColor = NavBarHighlightColor;
                system.LearnerNavBarTextColor = NavBarTextColor;
                system.LearnerNavBarTextHighlightColor = NavBarTextHighlightColor;
                system.LearningSiteName = LearningSiteName;
                system.LabelForDepartment = LabelForDepartment;
                system.LabelForDepartments = LabelForDepartments;
                
                // Custom links are written through their own SystemConfiguration instance inside
                // SaveCustomLinks.
                SaveCustomLinks(CustomLinks);
                
                // Each posted option loads its department by Id, replaces only ColorCode and saves
                // it, so there is one save per department.
                foreach (var option in Departments)
                {
                    Department department = DataObjects.Department.Get(option.Id);
                    department.ColorCode = option.Color;
                    department.Save();
                }
            }

            /// <summary>
            /// Stores exactly five header-link slots, numbered 1 to 5 in the setting keys.
            /// </summary>
            static void SaveCustomLinks(List<CustomLink> links)
            {
                // Drops entries whose label and URL are both blank, so the remaining links close
                // up: posted [A, blank, B] becomes [A, B].
                links = links
                    .Where(l => !string.IsNullOrWhiteSpace(l.Label) || !string.IsNullOrWhiteSpace(l.URL))
                    .ToList();

                SystemConfiguration system = new SystemConfiguration();
                
                // Slots past the remaining count get a new CustomLink, so with [A, B] slots 3 to 5
                // are overwritten with empty label and URL; a sixth or later link is not written.
                for (int i = 1; i <= 5; i++)
                {
                    CustomLink link = i > links.Count ? new CustomLink() : links[i - 1];

                    // A null label or URL is stored as an empty string; the text values use the
                    // configured culture, while the new-tab flag uses the invariant culture.
                    system.SetSystemConfigurationValue($"LearningSiteLabelForHeaderLink{i}", link.Label ?? "", system.Culture);
                    system.SetSystemConfigurationValue($"LearningSiteHrefForHeaderLink{i}", link.URL ?? "", system.Culture);
                    system.SetSystemConfigurationValue($"OpenLearningSiteHeaderLink{i}InNewTab", link.OpenInNewTab, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        #region Logo

        /// <summary>
        /// Copies DefaultLogo{logoId}.png from the application's shared images into the data logos
        /// folder and overwrites any file of that name; for example, logoId 2 copies
        /// DefaultLogo2.png. For ids 1 and 2 it sets the slot's filename and clears its style;
        /// other ids still copy the file but set nothing. Returns the public URL of the copied
        /// file.
        /// </summary>
        public static string RestoreDefaultLogo(int logoId)
        {
            SystemConfiguration system = new SystemConfiguration();
            string filename = $"DefaultLogo{logoId}.png";
            string sourcePath = Paths.ApplicationFolder() + "\\shared\\images\\" + filename;
            string newPath = Paths.DataDefaultLogosFolder() + "\\" + filename;
            System.IO.File.Copy(sourcePath, newPath, true);
            switch (logoId)
            {
                case 1:
                    system.LearningCenterLogo1 = filename;
                    system.LearningCenterLogo1Style = "";
                    break;
                case 2:
                    system.LearningCenterLogo2 = filename;
                    system.LearningCenterLogo2Style = "";
                    break;
            }

            return Paths.DataDefaultLogosUrl() + filename;
        }
    
        /// <summary>
        /// Clears the filename for slot 1 or 2 and leaves the image file and the style setting
        /// untouched; any other id throws.
        /// </summary>
        public static void DeleteLogo(int logoId)
        {
            SystemConfiguration system = new SystemConfiguration();

            switch (logoId)
            {
                case 1:
                    system.LearningCenterLogo1 = "";
                    break;
                case 2:
                    system.LearningCenterLogo2 = "";
                    break;
                default:
                    throw new System.Exception("Invalid Logo Id");
            }
        }

        /// <summary>
        /// Requires an administrator. Exactly one uploaded file is accepted. Zero or several files,
        /// a name without a dot, or an extension outside jpg, jpeg, bmp, gif and png each return a
        /// JSON Error instead of throwing.
        /// </summary>
        public static string SaveLogo(int logoId, string style)
        {
            if (!UserRole.userIsAdministrator())
                throw new System.Exception("Permission denied");

            if (HttpContext.Current.Request.Files.Count == 0)
                return JObject.FromObject(new {Error = "File not found."}).ToString();

            if (HttpContext.Current.Request.Files.Count > 1)
                return JObject.FromObject(new {Error = "Try uploading one file at a time."}).ToString();

            var uploadedFile = HttpContext.Current.Request.Files[0];

            if (uploadedFile == null)
                throw new System.Exception("Upload not found while saving logo");

            string filename = uploadedFile.FileName;
            if (!filename.Contains("."))
                return JObject.FromObject(new {Error = "Uploaded files must have a file extension."}).ToString();

            // The extension is everything from the last dot, lower-cased: 'Brand.Logo.PNG' gives
            // '.png'.
            string ext = filename.Substring(filename.LastIndexOf(".", System.StringComparison.Ordinal)).ToLower();
            if (!new List<string>() {".jpg", ".jpeg", ".bmp", ".gif", ".png"}.Contains(ext))
                return JObject.FromObject(new {Error = "Unsupported file type"}).ToString();

            if (!System.IO.Directory.Exists(Paths.DataDefaultLogosFolder()))
            {
                System.IO.Directory.CreateDirectory(Paths.DataDefaultLogosFolder());
            }

            // Keeping only the text after the last slash or backslash turns 'C:\pics\logo.png'
            // into 'logo.png', so the file is placed directly in the logos folder.
            if (filename.Contains("\\") || filename.Contains("/"))
            {
                filename = filename.Substring(filename.LastIndexOfAny(new[] {'\\', '/'}) + 1);
            }

            string pictureFullPath = System.IO.Path.Combine(Paths.DataDefaultLogosFolder(), filename);

            // A file of the same name is replaced, so two slots uploading the same name end up
            // sharing one image.
            if (System.IO.File.Exists(pictureFullPath))
                System.IO.File.Delete(pictureFullPath);

            uploadedFile.SaveAs(pictureFullPath);

            try
            {
                // Shrinks the image in place to fit within 500 by 500 pixels; if resizing throws,
                // the file stays as uploaded and saving continues.
                ImageResizer.ImageBuilder.Current.Build(pictureFullPath, pictureFullPath,
                    new ResizeSettings("maxwidth=500;maxheight=500"));
            }
            catch (Exception)
            {
            }

            SystemConfiguration system = new SystemConfiguration();
            // The slot is chosen only after the file is written, so an invalid logoId throws but
            // leaves the saved file in the folder.
            switch (logoId)
            {
                case 1:
                    system.LearningCenterLogo1 = filename;
                    system.LearningCenterLogo1Style = style;
                    break;
                case 2:
                    system.LearningCenterLogo2 = filename;
                    system.LearningCenterLogo2Style = style;
                    break;
                default:
                    throw new Exception("Invalid logoId parameter");
            }

            return JObject.FromObject(new {OK = Paths.DataDefaultLogosUrl() + filename}).ToString();
        }

        #endregion
    }
}
