/*
 * Caches the signed-in user's preferences in the base class's string-keyed indexer, loading each
 * one lazily from the User data object and writing changes back through it. Every property follows
 * one pattern: a null entry means not loaded yet, so the getter fetches the value once through
 * User.Preferences or User.Get and stores it. Later reads come from that cache until a setter
 * replaces the entry. Most members find the user through UserId(), but the SAML properties read
 * the id from the "CurrentUser_UserID" entry instead. ssTimeZone builds on TimeZoneID and reloads
 * its SSTimeZone whenever that id changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.WebComponents
{
    public class UserSessionCurrentUserPreferences : BaseUserSession
    {
        /// <summary>
        /// Last SSTimeZone loaded by ssTimeZone. It is held per instance rather than in the
        /// indexer, and its Id is compared against TimeZoneID to detect a stale zone.
        /// </summary>
        protected SSTimeZone _ssTimeZone;

        /// <summary>
        /// Builds a fresh UserSession on every call and returns its current user's Id, so each
        /// preference read or write looks up the user again.
        /// </summary>
        private static int UserId()
        {
            return new UserSession().currentUser.Id;
        }

        public object TrainingCourseFiltersMRU
        {
            get
            {
                // A null entry means not loaded. A cached "" from the catch below is non-null and
                // stops further lookups, but if Preferences returns null the entry stays null and
                // the next read queries again.
                if (this["CurrentUser_Preferences_TrainingCourseFiltersMRU"] == null)
                {
                    try
                    {
                        var user = new User();

                        this["CurrentUser_Preferences_TrainingCourseFiltersMRU"] = user.Preferences(UserId(), "TrainingCourseFiltersMRU");

                    }
                    catch
                    {
                        // Any failure reading the preference is cached as "", so the failing
                        // lookup is not repeated while the cache lives.
                        this["CurrentUser_Preferences_TrainingCourseFiltersMRU"] = "";
                    }
                }
                return this["CurrentUser_Preferences_TrainingCourseFiltersMRU"];
            }
            set
            {
                var user = new User();

                // Persists first, passing the value's string form to the three-argument overload,
                // then updates the cache; a null value throws at ToString before either step.
                user.Preferences(UserId(), "TrainingCourseFiltersMRU", value.ToString());

                this["CurrentUser_Preferences_TrainingCourseFiltersMRU"] = value;
            }
        }

        public object PreferredOfficeLocation
        {
            get
            {
                if (this["CurrentUser_Preferences_PreferredOfficeLocation"] == null)
                {
                    // Comes from the user record's Location rather than from a named preference;
                    // exceptions from User.Get are not caught here.
                    var user = User.Get(UserId(), true);

                    this["CurrentUser_Preferences_PreferredOfficeLocation"] = user.Location;
                }
                return this["CurrentUser_Preferences_PreferredOfficeLocation"];
            }
            set
            {
                var user = User.Get(UserId(), true);
                // Writes only when the loaded record's LocationID is -9999. For any other
                // LocationID the setter leaves both the record and the cache unchanged, so the
                // next get still returns the earlier location.
                if (user.LocationID == -9999)
                {
                    user.Location = value.ToString();
                    user.LocationSetByUser = true;

                    this["CurrentUser_Preferences_PreferredOfficeLocation"] = value;
                }
            }
        }

        public object InstructorSitePreferredOfficeLocation
        {
            get
            {
                if (this["CurrentUser_Preferences_InstructorSitePreferredOfficeLocation"] == null)
                {
                    var user = new User();
                    try
                    {
                        // Convert.ToString turns a null preference into "", so a missing
                        // preference and an empty one both fall through to the user record's
                        // Location below.
                        this["CurrentUser_Preferences_InstructorSitePreferredOfficeLocation"] = Convert.ToString(user.Preferences(UserId(), "InstructorSitePreferredOfficeLocation"));

                        if (this["CurrentUser_Preferences_InstructorSitePreferredOfficeLocation"].ToString() == "")
                        {
                            user = User.Get(UserId(), true);

                            this["CurrentUser_Preferences_InstructorSitePreferredOfficeLocation"] = user.Location;
                        }
                    }
                    catch
                    {
                        // If reading the preference throws, the same Location fallback is used; an
                        // exception from User.Get here propagates to the caller.
                        user = User.Get(UserId(), true);

                        this["CurrentUser_Preferences_InstructorSitePreferredOfficeLocation"] = user.Location;
                    }
                }
                return this["CurrentUser_Preferences_InstructorSitePreferredOfficeLocation"];
            }

            set
            {
                var user = new User();
                user.Preferences(UserId(), "InstructorSitePreferredOfficeLocation", value.ToString());
                this["CurrentUser_Preferences_InstructorSitePreferredOfficeLocation"] = value;
            }
        }

        public object PreferredLanguage
        {
            get
            {
                if (this["CurrentUser_Preferences_PreferredLanguage"] == null)
                {
                    // The number of localized cultures decides the source: with more than one, the
                    // user record is read; with one or none, the value is fixed without a user
                    // lookup.
                    List<Cultures_RetrieveAllResult> localizedCultures = Cultures.GetLocalizedCultures(false, false);

                    if (localizedCultures.Count > 1)
                    {
                        try
                        {
                            var user = User.Get(UserId(), true);

                            this["CurrentUser_Preferences_PreferredLanguage"] = user.PreferredLanguage;

                        }
                        catch
                        {
                            this["CurrentUser_Preferences_PreferredLanguage"] = "";
                        }
                    }
                    else
                    {
                        // Example: a single culture whose LocaleID is "en-US" caches "en-US" for
                        // everyone, while an empty list caches "".
                        this["CurrentUser_Preferences_PreferredLanguage"] = (localizedCultures.Count == 0 ? "" : localizedCultures.First().LocaleID);
                    }
                }
                return this["CurrentUser_Preferences_PreferredLanguage"];
            }
            set
            {
                var user = new User();
                // The setter writes the preference named PreferredLanguage, while the getter reads
                // the user record's PreferredLanguage property; the cache is updated in both
                // cases.
                user.Preferences(UserId(), "PreferredLanguage", value.ToString());

                this["CurrentUser_Preferences_PreferredLanguage"] = value;
            }
        }

        public SSTimeZone ssTimeZone
        {
            get
            {
				// Reloads when nothing is loaded or when TimeZoneID, converted with ToInt(0),
				// differs from the loaded zone's Id. For example, after TimeZoneID changes from 5
				// to 7, the next read sees 7 != 5 and fetches zone 7.
				if (_ssTimeZone == null || TimeZoneID.ToInt(0) != _ssTimeZone.Id)
				{
					_ssTimeZone = SSTimeZone.Get(TimeZoneID.ToInt(0));
				}

                return _ssTimeZone;
            }
        }

        public object TimeZoneID
        {
            get
            {
                if (this["CurrentUser_Preferences_TimeZoneID"] == null)
                {
                    var user = new User();
                    try
                    {
                        // Convert.ToInt32 throws on non-numeric text, so "" raises FormatException
                        // and control goes to the user record fallback. A null preference converts
                        // to 0 and is cached as 0 with no fallback.
                        this["CurrentUser_Preferences_TimeZoneID"] = Convert.ToInt32(user.Preferences(UserId(), "TimeZoneID"));

                    }
                    catch
                    {
                        user = User.Get(UserId(),true);

                        // The fallback comes from the user record's TimeZoneID; an exception from
                        // User.Get propagates.
                        this["CurrentUser_Preferences_TimeZoneID"] = user.TimeZoneID;
                    }
                }

                return this["CurrentUser_Preferences_TimeZoneID"];
            }
            set
            {
                var user = new User();
                user.Preferences(UserId(), "TimeZoneID", value.ToString());
                // Changing this entry also makes the next ssTimeZone read reload its zone.
                this["CurrentUser_Preferences_TimeZoneID"] = value;
            }
        }

        public object SignInSheetTemplateChoice
        {
            get
            {
                // Same lazy pattern as TrainingCourseFiltersMRU. The cache key and the stored
                // preference name carry a TrainingEvent prefix that the property name lacks.
                if (this["CurrentUser_Preferences_TrainingEventSignInSheetTemplateChoice"] == null)
                {
                    var user = new User();

                    try
                    {
                        this["CurrentUser_Preferences_TrainingEventSignInSheetTemplateChoice"] = user.Preferences(UserId(), "TrainingEventSignInSheetTemplateChoice");
                    }
                    catch
                    {
                        this["CurrentUser_Preferences_TrainingEventSignInSheetTemplateChoice"] = "";
                    }
                }
                return this["CurrentUser_Preferences_TrainingEventSignInSheetTemplateChoice"];
            }
            set
            {
                var user = new User();

                user.Preferences(UserId(), "TrainingEventSignInSheetTemplateChoice", value.ToString());

                this["CurrentUser_Preferences_TrainingEventSignInSheetTemplateChoice"] = value;
            }
        }

        public object SignInSheetTemplate
        {
            get
            {
                if (this["CurrentUser_Preferences_TrainingEventSignInSheetTemplate"] == null)
                {
                    var user = new User();

                    try
                    {
                        this["CurrentUser_Preferences_TrainingEventSignInSheetTemplate"] = user.Preferences(UserId(), "TrainingEventSignInSheetTemplate");
                    }
                    catch
                    {
                        this["CurrentUser_Preferences_TrainingEventSignInSheetTemplate"] = "";
                    }
                }
                return this["CurrentUser_Preferences_TrainingEventSignInSheetTemplate"];
            }
            set
            {
                var user = new User();

                user.Preferences(UserId(), "TrainingEventSignInSheetTemplate", value.ToString());

                this["CurrentUser_Preferences_TrainingEventSignInSheetTemplate"] = value;
            }
        }

        public bool SamlAuthenticated
        {
            get
            {
                if (this["CurrentUser_Preferences_SamlAuthenticated"] == null)
                {
                    var user = new User();

                    try
                    {
                        // Unlike the other properties, the user id comes from the
                        // "CurrentUser_UserID" entry rather than UserId(); if that entry is null,
                        // Convert.ToInt32 yields 0. The stored preference name repeats the full
                        // cache key.
                        this["CurrentUser_Preferences_SamlAuthenticated"] = user.Preferences(Convert.ToInt32(this["CurrentUser_UserID"]), "CurrentUser_Preferences_SamlAuthenticated");
                    }
                    catch
                    {
                        this["CurrentUser_Preferences_SamlAuthenticated"] = false;
                    }
                }

                // The setter stores value.ToString(), so the persisted form is text; ToBool
                // converts whatever is cached, with false passed as its default.
                return this["CurrentUser_Preferences_SamlAuthenticated"].ToBool(false);
            }
            set
            {
                var user = new User();

                user.Preferences(Convert.ToInt32(this["CurrentUser_UserID"]), "CurrentUser_Preferences_SamlAuthenticated", value.ToString());

                this["CurrentUser_Preferences_SamlAuthenticated"] = value;
            }
        }

        public object SamlAttributes
        {
            get
            {
                if (this["CurrentUser_Preferences_SamlAttributes"] == null)
                {
                    var user = new User();

                    try
                    {
                        // Uses the same id source and key naming as SamlAuthenticated; a read
                        // failure is cached as "".
                        this["CurrentUser_Preferences_SamlAttributes"] = user.Preferences(Convert.ToInt32(this["CurrentUser_UserID"]), "CurrentUser_Preferences_SamlAttributes");
                    }
                    catch
                    {
                        this["CurrentUser_Preferences_SamlAttributes"] = "";
                    }
                }
                return this["CurrentUser_Preferences_SamlAttributes"];
            }
            set
            {
                var user = new User();

                user.Preferences(Convert.ToInt32(this["CurrentUser_UserID"]), "CurrentUser_Preferences_SamlAttributes", value.ToString());

                this["CurrentUser_Preferences_SamlAttributes"] = value;
            }
        }

        public string GetReportStickyUnChecked(string reportName)
        {
            // Each report gets its own cache key and preference name built from reportName. For
            // example, "Sales" gives the cache key
            // CurrentUser_Preferences_ReportStickyUnCheckedMRU_Sales and the preference
            // ReportStickyUnCheckedMRU_Sales.
            string ss = "CurrentUser_Preferences_ReportStickyUnCheckedMRU_" + reportName;
            string dbName = "ReportStickyUnCheckedMRU_" + reportName;
            if (this[ss] == null)
            {
                try
                {
                    User user = new User();

                    this[ss] = user.Preferences(UserId(), dbName);

                }
                catch
                {
                    this[ss] = "";
                }
            }
            // The cast requires a string or null. A null preference result is returned as null
            // and, because it stays null in the cache, is fetched again on the next call.
            return (string)this[ss];
        }

        public void SetReportStickyUnChecked(string reportName, string uncheckedFieldNames)
        {
            string ss = "CurrentUser_Preferences_ReportStickyUnCheckedMRU_" + reportName;
            string dbName = "ReportStickyUnCheckedMRU_" + reportName;

            User user = new User();

            // Persists before caching, as the property setters do, so a following
            // GetReportStickyUnChecked for the same report returns uncheckedFieldNames without a
            // lookup.
            user.Preferences(UserId(), dbName, uncheckedFieldNames);
            this[ss] = uncheckedFieldNames;
        }
    }
}
