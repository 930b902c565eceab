/*
 * Turns the legacy manager filter lists into FilterItems for the filter dropdowns: depth choices
 * depend on the current user, while location choices are the same for everyone.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager.Models
{
    /// <summary>The manager app's filter lists of whose learners to show (depth) and where (location).</summary>
    public static class ManagerFilters
    {
        public static List<FilterItem> GetDepthFilterItems()
        {
            return LegacyManagerAppModel.GetDepthFilterItems(User.CurrentUserID).Select(f => new FilterItem { Id = f.id, Text = f.name }).ToList();
        }

        public static List<FilterItem> GetLocationFilterItems()
        {
            return LegacyManagerAppModel.GetLocationFilterItems().Select(f => new FilterItem { Id = f.id, Text = f.name }).ToList();
        }
    }
}
