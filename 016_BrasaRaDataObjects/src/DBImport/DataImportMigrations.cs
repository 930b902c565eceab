using System.Linq;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.DBImport
{
    internal static class DataImportMigrations
    {
        /// <summary>
        /// The jurisdiction of each credit (the people search's bar association field), and the role map rows of the people
        /// chooser (the managers who pick people for audiences, plans and rosters) and of the course attachment router (any user).
        /// </summary>
        internal static void JurisdictionsAndPageRoles(DataContext dc)
        {
            dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"RegulatoryAgencyCredits\" ADD COLUMN IF NOT EXISTS \"Jurisdiction\" text");
            var rows = new[] { "US Audience Manager", "US Learning Plan Manager", "US Scheduler", "Training" }.Select(role => new PageRole { Page = "~/peoplechooser.aspx", RoleName = role })
                .Concat(new[] { new PageRole { Page = "~/trainingcourseattachmentrouter.aspx", RoleName = "User" } });
            foreach (PageRole row in rows)
            {
                if (!dc.PageRoles.Any(r => r.Page == row.Page && r.RoleName == row.RoleName))
                {
                    dc.PageRoles.InsertOnSubmit(row);
                }
            }
        }
    }
}
