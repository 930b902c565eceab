using System.Collections.Generic;

namespace BrasaRa.DataObjects.Legacy
{
    /// <summary>The manager app's start data: the site's settings and the signed-in manager, sent to the app as its globals.</summary>
    public partial class LegacyManagerAppModel
    {
        public class Filter
        {
            public int id { get; set; }
            public string name { get; set; }
            public string filterType { get; set; }
        }

        public class ManagerGlobals
        {
            public int UserID;
            public string FullName;
            public string SelfServiceCenterName;
            public bool HideManagerSiteLink;
            public string NavBarBackgroundColor;
            public string NavBarHighlightColor;
            public string NavBarTextColor;
            public string NavBarTextHighlightColor;
            public bool IsAdministrator;
        }

        public ManagerGlobals Globals { get; set; }

        /// <summary>The manager whose people the page shows (the signed-in one, or one an administrator acts for).</summary>
        public int SelectedImpersonateManagerFilterValue;
        /// <summary>Whose people: -3 direct reports, -1 everyone down the chain, else an audience.</summary>
        public int SelectedDepthOfInterestFilterValue;
        public int SelectedLocationFilterValue;

        public LegacyManagerAppModel()
        {
            var config = new SystemConfiguration();
            User user = User.GetCurrentUser(true);
            Globals = new ManagerGlobals
            {
                UserID = user.ID,
                FullName = user.FullName,
                SelfServiceCenterName = config.SelfServiceCenterName,
                HideManagerSiteLink = config.HideManagerSiteLink,
                NavBarBackgroundColor = config.ManagerNavBarBackgroundColor,
                NavBarHighlightColor = config.ManagerNavBarHighlightColor,
                NavBarTextColor = config.ManagerNavBarTextColor,
                NavBarTextHighlightColor = config.ManagerNavBarTextHighlightColor,
                IsAdministrator = UserRole.userIsAdministrator()
            };
        }
    }
}
