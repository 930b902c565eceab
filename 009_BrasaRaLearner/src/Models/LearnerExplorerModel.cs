/*
 * Builds the filter data for a learner's explorer page: an order of tile groups taken from system
 * configuration, plus four lists of id and name pairs (sponsors, regulators, audiences and tags)
 * referenced for the current user. The constructor loads each list for the current user and passes
 * it through one shared search filter, so an empty or whitespace search keeps every item. Each
 * loader maps its source rows to IdNamePair, giving -1 to ToInt as the fallback for the ID.
 */
using System.Collections.Generic;
using System.Linq;
using NinjaNye.SearchExtensions;
using BrasaRa.DataObjects;

namespace BrasaRa.Learner.Models
{
    public class LearnerExplorerModel
    {
        public string[] TileOrder;
        public List<IdNamePair> Sponsors;
        public List<IdNamePair> Regulators;
        public List<IdNamePair> Audiences;
        public List<IdNamePair> Tags;

        public LearnerExplorerModel(string searchText = "")
        {
            TileOrder = GetTileOrder();
            Sponsors = ApplySearch(searchText, GetSponsors());
            Regulators = ApplySearch(searchText, GetRegulators());
            Audiences = ApplySearch(searchText, GetAudiences());
            Tags = ApplySearch(searchText, GetTags());
        }

        /// <summary>
        /// Both configuration values are underscore-separated names. With default "A_B_C" and
        /// stored "C_A", B is missing from the stored order, so the default is returned; with
        /// stored "C_B_A" the stored order is used. The check runs one way only, so extra names in
        /// the stored order that the default lacks are kept.
        /// </summary>
        private string[] GetTileOrder()
        {
            var configuration = new SystemConfiguration();
            var defaultTileOrder = configuration.ExplorerTileGroupOrder_Default.Split('_');

            var tileOrder = configuration.ExplorerTileGroupOrder.Split('_');

            // The tile order retrieved from the database may not include newly added tile groups... in such a case return the default order
            if (defaultTileOrder.Except(tileOrder).Any())
            {
                return defaultTileOrder;
            }

            return tileOrder;
        }

        private static IEnumerable<IdNamePair> GetAudiences()
        {
            return
                DataObjects.Audiences.GetReferencedAudiencesForLearner(User.CurrentUserID, false).Cast<DataObjects.Entities.Audiences_GetReferencedForLearnerResult>()
                    .Select(t => new IdNamePair
                    {
                        Id = ExtensionMethods.ToInt(t.ID, -1),
                        Name = t.Name
                    });
        }

        private static IEnumerable<IdNamePair> GetSponsors()
        {
            return
                Departments.GetReferencedDepartmentsForLearner(User.CurrentUserID, false).Cast<DataObjects.Entities.Departments_GetReferencedForLearnerResult>()
                    .Select(t => new IdNamePair
                    {
                        Id = ExtensionMethods.ToInt(t.ID, -1),
                        Name = t.Name
                    });
        }

        private static IEnumerable<IdNamePair> GetRegulators()
        {
            // Regulators come from the first table of a DataSet and are read through the ID and
            // Name columns by name, while the other loaders cast typed result rows.
            var creditToRegulatorIntersect = new RegulatoryAgencyCredits();
            return
                creditToRegulatorIntersect.GetReferencedCreditsForLearner(User.CurrentUserID, false, true).Tables[0].Rows.Cast
                    <System.Data.DataRow>()
                    .Select(row => new IdNamePair
                    {
                        Id = ExtensionMethods.ToInt(row["ID"], -1),
                        Name = row["Name"].ToString()
                    });
        }

        private static IEnumerable<IdNamePair> GetTags()
        {
            return
                DataObjects.Tags.GetReferencedTagsForLearner(User.CurrentUserID, false).Cast<DataObjects.Entities.Tags_GetReferencedForLearnerResult>()
                    .Select(t => new IdNamePair
                    {
                        Id = ExtensionMethods.ToInt(t.ID, -1),
                        Name = t.Name
                    });
        }

        /// <summary>
        /// With search "Fire Safety", the text is lower-cased and split on spaces into "fire" and
        /// "safety", and an item is kept only if its lower-cased Name contains both terms.
        /// </summary>
        private static List<IdNamePair> ApplySearch(string searchText, IEnumerable<IdNamePair> data)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return data.ToList();
            }
            return data.Search(item => item.Name.ToLower()).ContainingAll(searchText.ToLower().Split(' ')).ToList();
        }

        public class IdNamePair
        {
            public int Id;
            public string Name;
        }
    }
}
