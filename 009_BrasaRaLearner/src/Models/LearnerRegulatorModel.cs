/*
 * Loads one regulatory agency for the learner view. The constructor retrieves the agency's id,
 * name and description, then keeps only those credits referenced for the current user whose
 * AgencyID equals the requested id. Each kept credit reads its IsEligibleToAward flag through a
 * separate data-context query.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects;

namespace BrasaRa.Learner.Models
{
    public class LearnerRegulatorModel
    {
        public int Id;
        public string Name;
        public string Description;
        public List<Credit> Credits;

        public LearnerRegulatorModel(int Id)
        {
            var regulator = new RegulatoryAgencyCredit();
            regulator.Retrieve(Id);
            // The stored Id comes from the retrieved record, but the credits are filtered by the
            // constructor argument.
            this.Id = regulator.ID;
            Name = regulator.Name;
            Description = regulator.Description;
            Credits = GetCredits(Id);
        }

        private static List<Credit> GetCredits(int Id)
        {
            var user = User.GetCurrentUser();
            var credits = new RegulatoryAgencyCredits();
            var results = credits.GetReferencedCreditsForLearner(user.ID);
            var dc = Database.DataContext();

            return results.Tables[0].Rows.Cast<DataRow>().
                Where(row => row["AgencyID"].ToInt() == Id).
                Select(row => new Credit
                {
                    ID = row["ID"].ToInt(),
                    Name = row["CreditName"].ToString(),
                    IsEligibleToAward = dc.RegulatoryAgencyCredits.First(c => c.ID == row["ID"].ToInt()).IsEligibleToAward
                }).ToList();

        }

        public class Credit
        {
            public int ID;
            public string Name;
            public bool IsEligibleToAward;
        }
    }
}
