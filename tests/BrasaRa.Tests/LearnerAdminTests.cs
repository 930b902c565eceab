/*
 * Covers the learning-site administration controller. An administrator saves site settings and a
 * sponsor colour, and these are read back through SystemConfiguration and Department. The same
 * save from a plain user must throw. The default logos are then copied from the site's source
 * images into place, and the controller restores them into the data folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels.Select2;
using BrasaRa.Learner.API;
using BrasaRa.Learner.Models;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class LearnerAdminTests
    {
        public LearnerAdminTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void AdminSavesTheLearningSiteSettingsAndSponsorColours()
        {
            int departmentId;
            using (var dc = Database.DataContext())
            {
                var department = new DepartmentRow { Name = "Risk", ColorCode = "#000000" };
                dc.Departments.InsertOnSubmit(department);
                dc.SubmitChanges();
                departmentId = department.ID;
            }
            // The third argument gives Alma the administrator role. A plain user's Save at the end
            // of the test must throw.
            Signed.In(Signed.NewUser("Alma", null, "US Administrator"));
            var model = new LearnerAdminController().Get();
            Assert.Contains(model.Departments, d => d.Id == departmentId);

            var save = new LearnerAdminModel.SaveModel
            {
                FirstDayOfYearMonth = 7,
                FirstDayOfYearDay = 1,
                LearningSiteName = "Academy",
                ShowCourses = true,
                NavBarBackgroundColor = "#123456",
                CustomLinks = new List<DataObjects.SharedModels.CustomLink> { new DataObjects.SharedModels.CustomLink { Label = "Help", URL = "https://help.example.test", OpenInNewTab = true } },
                Departments = new List<Option> { new Option { Id = departmentId, Color = "#ff0000" } }
            };
            new LearnerAdminController().Save(save);

            var config = new SystemConfiguration();
            Assert.Equal("Academy", config.LearningSiteName);
            Assert.Equal("#123456", config.LearnerNavBarBackgroundColor);
            // FirstDayOfYearMonth 7 with day 1 puts FirstDayOfYear in July.
            Assert.Equal(7, config.FirstDayOfYear.Month);
            // The first custom link's URL comes back as the header's first link.
            Assert.Equal("https://help.example.test", config.LearningSiteHrefForHeaderLink1);
            // The department's colour changes from #000000 to the #ff0000 sent in the save model.
            Assert.Equal("#ff0000", Department.Get(departmentId).ColorCode);

            Signed.In(Signed.NewUser("Bert"));
            Assert.Throws<System.Exception>(() => new LearnerAdminController().Save(save));
        }

        [Fact]
        public void AdminRestoresTheDefaultLogos()
        {
            Signed.In(Signed.NewUser("Lola", null, "US Administrator"));
            // the tests' folder stands for the site's: it gets the site's own images
            var site = new DirectoryInfo(Paths.ApplicationFolder());
            // Walks up from the tests' folder to the first ancestor that contains the 013_BrasaRa
            // folder, where the site's source images sit.
            while (!Directory.Exists(Path.Combine(site.FullName, "013_BrasaRa")))
            {
                site = site.Parent;
            }
            string images = Directory.CreateDirectory(Path.Combine(Paths.ApplicationFolder(), "shared", "images")).FullName;
            foreach (int id in new[] { 1, 2 })
            {
                string name = "DefaultLogo" + id + ".png";
                // Overwrite is true, so the copy succeeds over files left by a previous run.
                File.Copy(Path.Combine(site.FullName, "013_BrasaRa", "src", "shared", "images", name), Path.Combine(images, name), true);
                // RestoreDefaultLogo returns a URL ending in the logo's path under
                // /Data/Default/Logos, and the file must then exist in the data default logos
                // folder.
                Assert.EndsWith("/Data/Default/Logos/" + name, new LearnerAdminController().RestoreDefaultLogo(id));
                Assert.True(File.Exists(Path.Combine(Paths.DataDefaultLogosFolder(), name)));
            }
            // Logo 2 was restored last, and its file name becomes the configured second logo.
            Assert.Equal("DefaultLogo2.png", new SystemConfiguration().LearningCenterLogo2);
        }
    }
}
