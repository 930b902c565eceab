/*
 * Pages through the audiences for the audience pickers, matching names that contain the typed text
 * regardless of case.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels.Select2;

namespace BrasaRa.Learner.Models
{
    /// <summary>The audiences offered by the audience pickers: those whose name holds the typed text, 20 to a page.</summary>
    public class LearnerAudiencesModel
    {
        private const int PageSize = 20;

        public static List<Option> Select2Search(Search search)
        {
            // A null search or term matches every audience, and a page below 1 becomes 1. For
            // example, " Sales " with page 3 searches "sales" and skips 40 names before taking 20,
            // in name order.
            string term = (search == null || search.Term == null) ? "" : search.Term.Trim().ToLower();
            int page = (search == null || search.Page < 1) ? 1 : search.Page;
            using (DataContext dc = Database.DataContext())
            {
                return dc.Audiences
                    .Where(a => term == "" || a.Name.ToLower().Contains(term))
                    .OrderBy(a => a.Name)
                    .Skip((page - 1) * PageSize)
                    .Take(PageSize)
                    .Select(a => new Option { Id = a.ID, Text = a.Name })
                    .ToList();
            }
        }
    }
}
