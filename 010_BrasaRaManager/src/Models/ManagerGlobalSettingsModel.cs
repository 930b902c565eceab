/*
 * Holds the manager site's navigation bar colours and a search setting. Save copies each of the
 * five fields onto the matching property of a new SystemConfiguration and does nothing after those
 * assignments, so any storing happens in the property setters.
 */
using System.Web;
using BrasaRa.DataObjects;

namespace BrasaRa.Manager.Models
{
    public class ManagerGlobalSettingsModel
    {
        public string NavBarBackgroundColor;
        public string NavBarHighlightColor;
        public string NavBarTextColor;
        public string NavBarTextHighlightColor;
        public bool OptimizeSearchResultOverSearchPerformance;

        public void Save()
        {
            SystemConfiguration configuration = new SystemConfiguration();

            configuration.ManagerNavBarBackgroundColor = NavBarBackgroundColor;
            configuration.ManagerNavBarHighlightColor = NavBarHighlightColor;
            configuration.ManagerNavBarTextColor = NavBarTextColor;
            configuration.ManagerNavBarTextHighlightColor = NavBarTextHighlightColor;
            configuration.ManagerSite_OptimizeSearchResultOverSearchPerformance = OptimizeSearchResultOverSearchPerformance;
        }
    }
}
