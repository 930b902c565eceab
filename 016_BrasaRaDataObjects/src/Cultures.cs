using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public class Cultures
    {
        /// <summary>The cultures the site is translated into (all of them, or the enabled ones), ordered by name.</summary>
        public static List<Cultures_RetrieveAllResult> GetLocalizedCultures(bool includeDisabled, bool includeNotLocalized)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                return dc.Cultures.Where(c => (includeDisabled || c.IsEnabled) && (includeNotLocalized || c.IsLocalized)).OrderBy(c => c.Name).ToList();
            }
        }
    }
}
