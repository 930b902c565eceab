/*
 * Serves the people chooser: lists its search fields, turns role, audience and e-mail lists into
 * comma-separated IDs, offers a field's values for type-ahead, and runs the search. Filter text
 * that reaches DataFrameworkUsers.PeopleSearch goes to PeopleSearchQuery.Run. Run matches each
 * filter against fixed patterns and rebuilds it as a PostgreSQL condition over the users (alias u)
 * left-joined to locations (alias cl), binding every value on one shared NpgsqlCommand. Both the
 * type-ahead lookup and the filter parser use PeopleSearchCriteria.TextFields to accept a text
 * field and find its column. Each result is a DataSet holding one named table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BrasaRa.DataObjects.Entities;
using Npgsql;

namespace BrasaRa.DataObjects
{
    /// <summary>The fields the people search offers (the people chooser's search criteria).</summary>
    public class PeopleSearchCriteria
    {
        /// <summary>Search field → the users' column (alias u; locations cl) it reads, for the plain text fields.</summary>
        internal static readonly Dictionary<string, string> TextFields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Users.LastName", "u.\"LastName\"" },
            { "Users.FirstName", "u.\"FirstName\"" },
            { "Users.EMail", "u.\"EMail\"" },
            { "Users.JobTitle", "u.\"JobTitle\"" },
            { "Users.Company", "u.\"Company\"" },
            { "Users.Section", "u.\"Section\"" },
            { "Users.Department", "u.\"Department\"" },
            { "Users.NetworkAlias", "u.\"NetworkAlias\"" },
            { "Users.ExternalID", "u.\"ExternalID\"" },
            { "CompanyLocations.Name", "coalesce(cl.\"Name\", '')" }
        };

        /// <summary>
        /// Pairs of field name and the global resource key of its display name; this order is the
        /// order of the rows RetrieveAll returns. The ten names also in TextFields take quoted text
        /// values. Manager, role, audience and bar jurisdiction filters arrive as ID lists and are
        /// parsed by PeopleSearchQuery's ID pattern instead.
        /// </summary>
        private static readonly string[][] Fields =
        {
            new[] { "Users.LastName", "LastName" }, new[] { "Users.FirstName", "FirstName" }, new[] { "Users.EMail", "EMail" },
            new[] { "Users.JobTitle", "JobTitle" }, new[] { "Users.Company", "Company" }, new[] { "CompanyLocations.Name", "Location" },
            new[] { "Users.Section", "Section" }, new[] { "Users.Department", "Department" }, new[] { "Users.NetworkAlias", "NetworkAlias" },
            new[] { "Users.ExternalID", "ExternalID" }, new[] { "UserManager.ManagerUserID", "Manager" }, new[] { "Roles.Name", "Role" },
            new[] { "Audiences.ID", "Audience" }, new[] { "UserBarAssociations.RegulatoryAgencyID", "BarJurisdiction" }
        };

        /// <summary>The fields (FieldName, DisplayName).</summary>
        public DataSet RetrieveAll()
        {
            var table = new DataTable("PeopleSearchCriteria");
            table.Columns.Add("FieldName", typeof(string));
            table.Columns.Add("DisplayName", typeof(string));
            foreach (string[] field in Fields)
            {
                // The display name is looked up on each call with the pair's second element as the
                // resource key, while the field name stays the fixed key that callers send back in
                // their filters.
                table.Rows.Add(field[0], DataUtils.GetGlobalResource(field[1]));
            }
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }
    }

    /// <summary>The site's roles as a list with IDs (a role's ID is its place in UserRole.RoleNames).</summary>
    public class Roles
    {
        /// <summary>The IDs (comma separated) of the roles named in the list (names separated by the separator), in that order.</summary>
        public string GetIDListFromNameList(string nameList, string separator)
        {
            // Each name is trimmed and matched case-insensitively against UserRole.RoleNames, and
            // its index there is the ID. Unknown names give -1 and are dropped. Distinct keeps the
            // first occurrence, so a role named twice yields its ID once, in the place it was
            // first mentioned. A null or empty list gives an empty string.
            var ids = (nameList ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim())
                .Select(n => Array.FindIndex(UserRole.RoleNames, r => string.Equals(r, n, StringComparison.OrdinalIgnoreCase))).Where(i => i >= 0).Distinct();
            return string.Join(",", ids.Select(i => i.ToString(CultureInfo.InvariantCulture)));
        }
    }

    public partial class Audiences
    {
        /// <summary>The IDs (comma separated) of the audiences named in the list (names separated by the separator).</summary>
        public string GetIDListFromNameList(string nameList, string separator)
        {
            // Names are trimmed and lower-cased for comparison, and entries left blank after
            // trimming are dropped.
            var names = (nameList ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim().ToLower()).Where(n => n.Length > 0).ToList();
            using (DataContext dc = Database.DataContext())
            {
                // All audiences are loaded (ID and name only) and matched in memory. A name shared
                // by several audiences contributes every one of their IDs, a name with no audience
                // adds nothing, and an empty list returns an empty string.
                var audiences = dc.Audiences.Select(a => new { a.ID, a.Name }).ToList();
                var ids = names.SelectMany(n => audiences.Where(a => (a.Name ?? string.Empty).ToLower() == n).Select(a => a.ID)).Distinct();
                return string.Join(",", ids.Select(i => i.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// Brings the memberships of the audiences (IDs, comma separated) up to date before a search reads them. An audience
        /// here holds its members as rows of UserAudiences; the rows of users no longer in the users table are dropped.
        /// </summary>
        public void UpdateMembershipsForAudienceList(string audienceIdList)
        {
            // IntList skips unparseable IDs. An empty list matches no rows, so nothing is deleted.
            var ids = PeopleSearchQuery.IntList(audienceIdList);
            using (DataContext dc = Database.DataContext())
            {
                // Picks the membership rows of the listed audiences whose user ID no longer exists
                // in DataImportUsers. Only those rows are deleted; rows of other audiences are
                // untouched.
                var stale = (from ua in dc.UserAudiences
                             where ids.Contains(ua.AudienceID) && !dc.DataImportUsers.Any(u => u.ID == ua.UserID)
                             select ua).ToList();
                dc.UserAudiences.DeleteAllOnSubmit(stale);
                dc.SubmitChanges();
            }
        }
    }

    public partial class DataFrameworkUsers
    {
        /// <summary>The users of the list (IDs, comma separated): ID, NameAndEmail ("Last, First [e-mail]"), by name.</summary>
        public DataSet RetrieveForIDList(string idList)
        {
            // An ID with no matching user produces no row. A duplicated ID does not repeat a user,
            // because the query filters the users rather than walking the list.
            var ids = PeopleSearchQuery.IntList(idList);
            var table = new DataTable("Users");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("NameAndEmail", typeof(string));
            using (DataContext dc = Database.DataContext())
            {
                foreach (var u in dc.DataImportUsers.Where(u => ids.Contains(u.ID)).OrderBy(u => u.LastName).ThenBy(u => u.FirstName)
                    .Select(u => new { u.ID, u.LastName, u.FirstName, u.EMail }).ToList())
                {
                    // NameAndEmail uses the same Label format as the search results' UserLabel
                    // column, so both show a person the same way.
                    table.Rows.Add(u.ID, PeopleSearchQuery.Label(u.LastName, u.FirstName, u.EMail));
                }
            }
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }

        /// <summary>The IDs (comma separated) of the users with the e-mail addresses of the list (comma separated).</summary>
        public string GetIDListFromEmailList(string emailList)
        {
            // Addresses are lower-cased here and in the query, so matching ignores case. When no
            // address is left after trimming, the database is not queried at all.
            var emails = (emailList ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim().ToLower()).Where(e => e.Length > 0).ToList();
            if (emails.Count == 0)
            {
                return string.Empty;
            }
            using (DataContext dc = Database.DataContext())
            {
                // The IDs come back in ascending ID order, not in the order of the input list.
                // Addresses with no user are simply missing.
                var ids = dc.DataImportUsers.Where(u => emails.Contains(u.EMail.ToLower())).OrderBy(u => u.ID).Select(u => u.ID).ToList();
                return string.Join(",", ids.Select(i => i.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// The people search: the users who meet every filter (filters 0–9: "Field [NOT] IN(...)" terms of the chooser;
        /// filter 10: the hire-date condition, " AND Users.DateHired ..."), of the status asked for, less the exclusions,
        /// plus the additions (IDs, comma separated). Table 0: ID, LastName, FirstName, EMail, WorkPhone, UserLabel, Disabled,
        /// by name. countOnly gives one row with Count; idsOnly only the ID column.
        /// </summary>
        public DataSet PeopleSearch(string[] filters, string exclusionIDs, string additionIDs, bool includeDisabled, bool includeEnabled, bool countOnly, bool idsOnly)
        {
            // Pure delegation: parsing, status filtering, exclusions and additions all happen in
            // PeopleSearchQuery.Run.
            return PeopleSearchQuery.Run(filters, exclusionIDs, additionIDs, includeDisabled, includeEnabled, countOnly, idsOnly);
        }
    }

    public partial class Users
    {
        /// <summary>
        /// The values of one search field that contain the text typed (the people chooser's search terms), rows
        /// startingRowNumber..endingRowNumber (from 1), in the column SearchTerm; of users of the status asked for.
        /// </summary>
        public DataSet RetrieveSearchTerms(string searchTerms, string searchText, int startingRowNumber, int endingRowNumber, bool includeDisabled, bool includeEnabled)
        {
            // The typed text is lower-cased once here and later matched as a substring of each
            // lower-cased value. Empty text keeps every value.
            string text = (searchText ?? string.Empty).Trim().ToLower();
            List<string> values;
            using (DataContext dc = Database.DataContext())
            {
                // Status filter: with both flags true all users pass, with only includeDisabled
                // only disabled users pass, with only includeEnabled only enabled users pass, and
                // with both false none do. It applies to the manager, location and text-field
                // branches. Audience, role and jurisdiction values are listed without regard to
                // users.
                IQueryable<DataImportUser> users = dc.DataImportUsers.Where(u => (includeDisabled || !u.Disabled) && (includeEnabled || u.Disabled));
                switch (searchTerms)
                {
                    case "Audiences.ID":
                        values = dc.Audiences.Select(a => a.Name).Where(n => n != null).ToList();
                        break;
                    case "Roles.Name":
                        values = UserRole.RoleNames.ToList();
                        break;
                    case "UserManager.ManagerUserID":
                        // Lists the managers of the users that passed the status filter, each
                        // formatted with Label so the value matches how the chooser shows a
                        // person.
                        values = (from m in dc.DataImportUsers
                                  where users.Any(u => u.DirectManagerID == m.ID)
                                  select new { m.LastName, m.FirstName, m.EMail }).ToList()
                                  .Select(m => PeopleSearchQuery.Label(m.LastName, m.FirstName, m.EMail)).ToList();
                        break;
                    case "UserBarAssociations.RegulatoryAgencyID":
                        values = dc.RegulatoryAgencyCredits.Select(c => c.Jurisdiction).Where(j => j != null && j != "").ToList();
                        break;
                    case "CompanyLocations.Name":
                        // The left join lets a user without a location still yield a value, the
                        // empty string. The null-to-empty step after loading covers locations
                        // whose name is null.
                        values = (from u in users
                                  join l in dc.CompanyLocations on u.LocationID equals l.ID into located
                                  from l in located.DefaultIfEmpty()
                                  select l == null ? "" : l.Name).ToList().Select(n => n ?? string.Empty).ToList();
                        break;
                    default:
                        // Any other field must be one of the plain text fields, so an unknown name
                        // is refused before any column is read. CompanyLocations.Name is in
                        // TextFields too, but its case above catches it first.
                        if (!PeopleSearchCriteria.TextFields.ContainsKey(searchTerms ?? string.Empty))
                        {
                            throw new ArgumentException("Not a people search field: " + searchTerms, "searchTerms");
                        }
                        values = PeopleSearchQuery.UserColumnValues(users, searchTerms);
                        break;
                }
            }

            var table = new DataTable("SearchTerms");
            table.Columns.Add("SearchTerm", typeof(string));
            // Row numbers count from 1, and a start of 0 or less is treated as 1. Example: rows 11
            // to 20 give skip 10 and take 20 − 10 = 10. An end below the start takes nothing.
            int skip = Math.Max(startingRowNumber, 1) - 1;
            // Duplicates are removed ignoring case, keeping the first spelling met. The remaining
            // values are sorted case-insensitively before the page is cut.
            foreach (string value in values.Where(v => text.Length == 0 || (v ?? string.Empty).ToLower().Contains(text)).Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(v => v, StringComparer.OrdinalIgnoreCase).Skip(skip).Take(Math.Max(endingRowNumber - skip, 0)))
            {
                table.Rows.Add(value);
            }
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }
    }

    /// <summary>
    /// Turns the people chooser's filter text into a parameterised query on PostgreSQL. The chooser writes its filters as
    /// SQL Server conditions over a people view (AudienceID, RoleID, ManagerUserID, Users.Column, DATEADD/GETUTCDATE);
    /// each recognised form becomes the same condition here, its values bound as parameters. Other text is refused.
    /// </summary>
    internal static class PeopleSearchQuery
    {
        /// <summary>
        /// Matches an ID-list filter such as "NOT AudienceID IN (3, 7)". Group 1 is the optional
        /// NOT, group 2 the field, and group 3 the digits, minus signs, commas and spaces inside
        /// the parentheses.
        /// </summary>
        private static readonly Regex IdFilter = new Regex(@"^\s*(NOT\s+)?(AudienceID|RoleID|ManagerUserID|UserBarAssociations\.RegulatoryAgencyID)\s+IN\s*\(([-\d,\s]*)\)?\s*$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches a text filter such as "Users.Department NOT IN ('Tax','Audit')". Group 1 is the
        /// field, group 2 the optional NOT, and group 3 everything between the outer parentheses,
        /// which QuotedValue then splits; Singleline lets that text span lines.
        /// </summary>
        private static readonly Regex ValueFilter = new Regex(@"^\s*([A-Za-z]+\.[A-Za-z]+)\s+(NOT\s+)?IN\s*\((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Matches one single-quoted SQL literal; a doubled quote inside stays part of the value
        /// and is undone later.
        /// </summary>
        private static readonly Regex QuotedValue = new Regex(@"'((?:[^']|'')*)'");
        /// <summary>
        /// Matches the relative form "AND Users.DateHired &gt;= DATEADD(day, -30, CAST(GETUTCDATE()
        /// AS DATE))". Group 1 is the day count, which may carry a sign, a second minus and spaces.
        /// </summary>
        private static readonly Regex HiredWithinDays = new Regex(@"^\s*AND\s+Users\.DateHired\s*>=\s*DATEADD\(\s*day\s*,\s*(-?\s*-?[\d.]+)\s*,\s*CAST\(\s*GETUTCDATE\(\)\s+AS\s+DATE\s*\)\s*\)\s*$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches a fixed hire-date bound, &gt;= or &lt;, against a quoted date. Group 1 is the
        /// operator and group 2 the date text.
        /// </summary>
        private static readonly Regex HiredOnDate = new Regex(@"^\s*AND\s+Users\.DateHired\s*(>=|<)\s*'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Splits on commas and semicolons and keeps every part that parses as an invariant-culture
        /// integer; other parts are skipped without error, and duplicates are kept. Example: "3,
        /// x;5" gives [3, 5], and null gives an empty list.
        /// </summary>
        internal static List<int> IntList(string list)
        {
            var ids = new List<int>();
            foreach (string part in (list ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        /// <summary>
        /// string.Format writes null arguments as empty text, so a user without an e-mail shows as
        /// "Last, First []".
        /// </summary>
        internal static string Label(string lastName, string firstName, string email)
        {
            return string.Format("{0}, {1} [{2}]", lastName, firstName, email);
        }

        /// <summary>
        /// The field is compared in lower case. Callers check it against TextFields first, so the
        /// default branch is reached by Users.ExternalID. Each branch selects one column of the
        /// already filtered users and drops nulls inside the query.
        /// </summary>
        internal static List<string> UserColumnValues(IQueryable<DataImportUser> users, string field)
        {
            switch (field.ToLowerInvariant())
            {
                case "users.lastname": return users.Select(u => u.LastName).Where(v => v != null).ToList();
                case "users.firstname": return users.Select(u => u.FirstName).Where(v => v != null).ToList();
                case "users.email": return users.Select(u => u.EMail).Where(v => v != null).ToList();
                case "users.jobtitle": return users.Select(u => u.JobTitle).Where(v => v != null).ToList();
                case "users.company": return users.Select(u => u.Company).Where(v => v != null).ToList();
                case "users.section": return users.Select(u => u.Section).Where(v => v != null).ToList();
                case "users.department": return users.Select(u => u.Department).Where(v => v != null).ToList();
                case "users.networkalias": return users.Select(u => u.NetworkAlias).Where(v => v != null).ToList();
                default: return users.Select(u => u.ExternalID).Where(v => v != null).ToList();
            }
        }

        internal static DataSet Run(string[] filters, string exclusionIDs, string additionIDs, bool includeDisabled, bool includeEnabled, bool countOnly, bool idsOnly)
        {
            using (var command = new NpgsqlCommand())
            {
                // Every condition is later wrapped in its own parentheses and joined with AND, so
                // a NOT or OR inside one condition cannot spread to another.
                var conditions = new List<string>();
                filters = filters ?? new string[0];
                // Filters are positional: index 10 is always the hire-date filter and every other
                // index is a field filter. Blank entries are skipped. Any other unrecognised text
                // throws ArgumentException, and then no query runs.
                for (int i = 0; i < filters.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(filters[i]))
                    {
                        conditions.Add(i == 10 ? HireDateCondition(filters[i], command) : Condition(filters[i], command));
                    }
                }
                // If both flags are false, both conditions are added, which no row can meet, so
                // only the additions come back.
                if (!includeDisabled)
                {
                    conditions.Add("NOT u.\"Disabled\"");
                }
                if (!includeEnabled)
                {
                    conditions.Add("u.\"Disabled\"");
                }
                // Exclusions sit inside the ANDed block, while the additions are ORed outside it.
                // An added ID therefore appears even when the filters, the status flags or the
                // exclusion list would drop it. An empty list binds an empty integer array, for
                // which ANY is false.
                conditions.Add("NOT (u.\"ID\" = ANY(@excluded))");
                command.Parameters.AddWithValue("excluded", IntList(exclusionIDs).ToArray());
                command.Parameters.AddWithValue("added", IntList(additionIDs).ToArray());
                // Only column names, fixed SQL and generated parameter names are joined into the
                // text; values taken from the filters are bound as parameters. ID is the last sort
                // key, so people with the same name keep a fixed order.
                command.CommandText = "SELECT u.\"ID\", u.\"LastName\", u.\"FirstName\", u.\"EMail\", u.\"WorkPhone\", u.\"Disabled\" FROM \"DataImportUsers\" u "
                    + "LEFT JOIN \"CompanyLocations\" cl ON cl.\"ID\" = u.\"LocationID\" WHERE (" + string.Join(" AND ", conditions.Select(c => "(" + c + ")"))
                    + ") OR u.\"ID\" = ANY(@added) ORDER BY u.\"LastName\", u.\"FirstName\", u.\"ID\"";

                var table = new DataTable("People");
                table.Columns.Add("ID", typeof(int));
                // With idsOnly the table keeps a single ID column; otherwise the columns follow
                // the table 0 layout described on PeopleSearch.
                if (!idsOnly)
                {
                    foreach (string column in new[] { "LastName", "FirstName", "EMail", "WorkPhone", "UserLabel" })
                    {
                        table.Columns.Add(column, typeof(string));
                    }
                    table.Columns.Add("Disabled", typeof(bool));
                }
                using (var connection = new NpgsqlConnection(Database.GetVelreVioConnectionString()))
                {
                    connection.Open();
                    command.Connection = connection;
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Null names and e-mail become empty text before they are stored and
                            // used to build UserLabel.
                            string last = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            string first = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                            string email = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                            if (idsOnly)
                            {
                                table.Rows.Add(reader.GetInt32(0));
                            }
                            else
                            {
                                table.Rows.Add(reader.GetInt32(0), last, first, email, reader.IsDBNull(4) ? string.Empty : reader.GetString(4), Label(last, first, email), reader.GetBoolean(5));
                            }
                        }
                    }
                }

                var data = new DataSet();
                // countOnly still reads every matching row and reports how many were read; its
                // table replaces the people table, so it takes precedence over idsOnly.
                if (countOnly)
                {
                    var count = new DataTable("Count");
                    count.Columns.Add("Count", typeof(int));
                    count.Rows.Add(table.Rows.Count);
                    data.Tables.Add(count);
                }
                else
                {
                    data.Tables.Add(table);
                }
                return data;
            }
        }

        private static string Condition(string filter, NpgsqlCommand command)
        {
            // Each name is built from the number of parameters already on the command, read before
            // this filter adds its own. Every branch adds at least one parameter, so names never
            // repeat. Example: a role filter that comes first gets f0 and adds f0r and f0, so the
            // next filter gets f2.
            string name = "f" + command.Parameters.Count;
            Match ids = IdFilter.Match(filter);
            if (ids.Success)
            {
                // The NOT prefix negates the whole rebuilt condition, so NOT AudienceID IN (...)
                // keeps users who are in none of the listed audiences.
                string not = ids.Groups[1].Success ? "NOT " : string.Empty;
                List<int> list = IntList(ids.Groups[3].Value);
                string condition;
                switch (ids.Groups[2].Value.ToLowerInvariant())
                {
                    case "audienceid":
                        // Audience membership is read from the stored UserAudiences rows.
                        condition = "EXISTS (SELECT 1 FROM \"UserAudiences\" ua WHERE ua.\"UserID\" = u.\"ID\" AND ua.\"AudienceID\" = ANY(@" + name + "))";
                        break;
                    case "roleid":
                        // every user holds the role "User"; the others are stored memberships
                        list = list.Where(id => id >= 0 && id < UserRole.RoleNames.Length).ToList();
                        command.Parameters.AddWithValue(name + "r", list.Select(id => UserRole.RoleNames[id].ToLower()).ToArray());
                        // When the list holds the role named "User", the condition is prefixed
                        // with TRUE OR, so every user matches; under NOT, no user does.
                        condition = (list.Any(id => UserRole.RoleNames[id] == "User") ? "TRUE OR " : string.Empty)
                            + "EXISTS (SELECT 1 FROM \"UserRoleMemberships\" rm WHERE rm.\"UserID\" = u.\"ID\" AND lower(rm.\"RoleName\") = ANY(@" + name + "r))";
                        break;
                    case "manageruserid":
                        // Users with no manager compare as -1, so they match only if -1 is in the
                        // list.
                        condition = "coalesce(u.\"DirectManagerID\", -1) = ANY(@" + name + ")";
                        break;
                    default:
                        // The default case is UserBarAssociations.RegulatoryAgencyID, the only
                        // field the pattern has left; it keeps users with a bar association for
                        // any listed ID.
                        condition = "EXISTS (SELECT 1 FROM \"UserBarAssociations\" ba WHERE ba.\"UserID\" = u.\"ID\" AND ba.\"RegulatoryAgencyID\" = ANY(@" + name + "))";
                        break;
                }
                command.Parameters.AddWithValue(name, list.ToArray());
                return not + "(" + condition + ")";
            }

            Match values = ValueFilter.Match(filter);
            string column;
            // The field must be a key of TextFields, and the SQL column text comes from that map,
            // not from the filter.
            if (values.Success && PeopleSearchCriteria.TextFields.TryGetValue(values.Groups[1].Value, out column))
            {
                // Each quoted value has doubled quotes undone and is trimmed and lower-cased. The
                // column side is lower-cased too, with null read as empty, so matching is
                // whole-value and ignores case. Example: ('Tax', ' Audit Team ') binds ["tax",
                // "audit team"].
                var list = QuotedValue.Matches(values.Groups[3].Value).Cast<Match>().Select(m => m.Groups[1].Value.Replace("''", "'").Trim().ToLower()).ToArray();
                command.Parameters.AddWithValue(name, list);
                return (values.Groups[2].Success ? "NOT " : string.Empty) + "(lower(coalesce(" + column + ", '')) = ANY(@" + name + "))";
            }
            throw new ArgumentException("Not a people search filter: " + filter, "filters");
        }

        private static string HireDateCondition(string filter, NpgsqlCommand command)
        {
            string name = "f" + command.Parameters.Count;
            Match days = HiredWithinDays.Match(filter);
            if (days.Success)
            {
                // Spaces are removed and a doubled minus is cancelled before parsing, then the
                // value is rounded to whole days. Example: "- -30" becomes "--30" and then "30",
                // and "-7.6" becomes -8.
                double offset = double.Parse(days.Groups[1].Value.Replace(" ", string.Empty).Replace("--", string.Empty), CultureInfo.InvariantCulture);
                command.Parameters.AddWithValue(name, (int)Math.Round(offset));
                // Adding an integer to a PostgreSQL date moves it by that many days, which gives
                // the same result as DATEADD on today's UTC date.
                return "u.\"DateHired\" >= (now() AT TIME ZONE 'UTC')::date + @" + name;
            }
            Match date = HiredOnDate.Match(filter);
            DateTime on;
            // The date text is parsed with the invariant culture after doubled quotes are undone.
            // The operator comes from the match, which allows only >= or <.
            if (date.Success && DateTime.TryParse(date.Groups[2].Value.Replace("''", "'"), CultureInfo.InvariantCulture, DateTimeStyles.None, out on))
            {
                command.Parameters.AddWithValue(name, on);
                return "u.\"DateHired\" " + date.Groups[1].Value + " @" + name;
            }
            throw new ArgumentException("Not a hire date filter: " + filter, "filters");
        }
    }
}
