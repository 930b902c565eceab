/*
 * Holds the current user's language, time zone and office location together with the choices
 * offered for each. Populate fills them from the signed-in user and the lookup lists, and Save
 * writes them back to that user.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>The settings every user keeps (language, time zone, office), which the learner and manager settings build on.</summary>
    public class BaseUserSettingsModel
    {
        public string preferredLanguage;
        public int timeZoneId;
        public int preferredOfficeLocationId;
        public List<FilterItem<string>> languages;
        public List<FilterItem> locations;

        protected virtual void Populate()
        {
            User u = User.GetCurrentUser(true);
            preferredLanguage = u.PreferredLanguage;
            timeZoneId = u.TimeZoneID;
            preferredOfficeLocationId = u.PreferredOfficeLocationID;
            languages = Cultures.GetLocalizedCultures(false, false).Select(c => new FilterItem<string> { Id = c.LocaleID, Text = c.Name }).ToList();
            // A location without an ID is offered with Id 0.
            locations = CompanyLocations.RetrieveAll(false, false).Select(l => new FilterItem { Id = l.ID ?? 0, Text = l.Name }).ToList();
        }

        public virtual void Save()
        {
            User u = User.GetCurrentUser(true);
            // An empty language keeps the user's current one, while the time zone and office are
            // always overwritten.
            if (!string.IsNullOrEmpty(preferredLanguage))
            {
                u.PreferredLanguage = preferredLanguage;
            }
            u.TimeZoneID = timeZoneId;
            u.PreferredOfficeLocationID = preferredOfficeLocationId;
            u.Save();
        }
    }
}
