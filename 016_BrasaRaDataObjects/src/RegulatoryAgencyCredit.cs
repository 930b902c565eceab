using System.Linq;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// A regulatory agency or one of its credits, read by ID: agencies (RegulatoryAgencies) and credits
    /// (RegulatoryAgencyCredits) take their IDs from one sequence (Migrations: "Regulatory agency and credit IDs"), so an
    /// ID names one or the other. An agency has AgencyID 0.
    /// </summary>
    public class RegulatoryAgencyCredit
    {
        public int ID { get; set; }
        public int AgencyID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                RegulatoryAgencyCreditRow credit = dc.RegulatoryAgencyCredits.FirstOrDefault(c => c.ID == id);
                if (credit != null)
                {
                    ID = credit.ID;
                    AgencyID = credit.AgencyID;
                    Name = credit.Name;
                    Description = credit.Description;
                    return true;
                }
                RegulatoryAgencyRow agency = dc.RegulatoryAgencies.FirstOrDefault(a => a.ID == id);
                if (agency != null)
                {
                    ID = agency.ID;
                    AgencyID = 0;
                    Name = agency.Name;
                    Description = agency.Description;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Makes agencies and credits draw their IDs from one sequence, started after the highest ID either table has.
        /// </summary>
        internal static void ShareIdSequence(DataContext dc)
        {
            dc.Db.Database.ExecuteSqlRaw("CREATE SEQUENCE IF NOT EXISTS \"RegulatoryAgencyCreditIDs\"");
            foreach (string table in new[] { "RegulatoryAgencies", "RegulatoryAgencyCredits" })
            {
                dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"" + table + "\" ALTER COLUMN \"ID\" DROP IDENTITY IF EXISTS");
                dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"" + table + "\" ALTER COLUMN \"ID\" SET DEFAULT nextval('\"RegulatoryAgencyCreditIDs\"')");
            }
            dc.Db.Database.ExecuteSqlRaw("SELECT setval('\"RegulatoryAgencyCreditIDs\"', GREATEST((SELECT COALESCE(MAX(\"ID\"), 0) FROM \"RegulatoryAgencies\"), (SELECT COALESCE(MAX(\"ID\"), 0) FROM \"RegulatoryAgencyCredits\"), 1))");
        }
    }
}
