/*
 * Imports user records into the Users table, one batch at a time, and reports a result for each
 * record. StartImport writes a log row and returns its ID. ImportUsersDetailedResults may then be
 * called for any number of batches, and FinishImport closes the run with that ID. Each record is
 * matched on the chosen identifier and saved through its own data context. Between calls the
 * instance keeps the IDs of matched or added users and every result, so one UserImport instance
 * must carry the whole run. Only a Trusted instance also syncs the user's manager, assistants and
 * cc lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.WebServices
{
    /// <summary>Which results of an import are mailed to the given address.</summary>
    public enum NotificationLevel
    {
        None,
        /// <summary>
        /// FinishImport filters the mailed results by level: Errors sends Error records, Warnings
        /// adds records with warning text, All sends every result and None sends no mail.
        /// </summary>
        Errors,
        Warnings,
        All
    }

    /// <summary>
    /// Imports users: each record is matched on the chosen identifier field, then added, updated or disabled.
    /// A run is StartImport, ImportUsersDetailedResults (any number of times), FinishImport.
    /// </summary>
    public class UserImport
    {
        /// <summary>A trusted source (the SDK, the HR feed) may also change who manages and assists whom.</summary>
        public enum TrustLevels
        {
            /// <summary>
            /// Only a Trusted instance runs the manager, assistant and cc sync in ImportUser; an
            /// Untrusted one leaves those links alone.
            /// </summary>
            Trusted,
            Untrusted
        }

        /// <summary>
        /// ImportUser picks Added, then Disabled, then Updated, then Unchanged, taking the first
        /// that applies; Error is set when ImportUser throws.
        /// </summary>
        public enum ImportStatus
        {
            Added,
            Updated,
            Unchanged,
            Disabled,
            Error
        }

        public class UserImportResult
        {
            /// <summary>The record's identifier value.</summary>
            public string ID;
            public ImportStatus Status;
            public string Message;
            public string WarningMessage;
            /// <summary>
            /// An Error result has no warning text, because WarningMessage is set only at the end
            /// of a successful ImportUser. A success with no warnings gets an empty string, so this
            /// is false.
            /// </summary>
            public bool HasWarnings { get { return !string.IsNullOrEmpty(WarningMessage); } }
            public bool HasErrors { get { return Status == ImportStatus.Error; } }
        }

        public class ResultsSummary
        {
            public int ProcessedCount;
            public int AddCount;
            public int UpdateCount;
            public int DisableCount;
            public int ErrorCount;
            public int WarningCount;
        }

        private readonly TrustLevels _trustLevel;
        /// <summary>
        /// Holds the ID of each user matched or added in any batch of this run. FinishImport uses
        /// it to pick the users to disable.
        /// </summary>
        private readonly HashSet<int> _importedUserIds = new HashSet<int>();
        /// <summary>
        /// Holds the results of every batch, plus the entries FinishImport adds for users it
        /// disables. The summary and the mail are built from this list.
        /// </summary>
        private readonly List<UserImportResult> _results = new List<UserImportResult>();

        public UserImport(TrustLevels trustLevel)
        {
            _trustLevel = trustLevel;
        }

        /// <summary>
        /// Inserts the log row with a UTC start time and returns the ID generated on SubmitChanges.
        /// FinishImport later loads that row with Single, so an ID not made here makes it throw.
        /// </summary>
        public int StartImport(string source, string userName)
        {
            using (DataContext dc = Database.DataContext())
            {
                var log = new UserImportLog { Source = source, StartedBy = userName, DateStarted = DateTime.UtcNow };
                dc.UserImportLogs.InsertOnSubmit(log);
                dc.SubmitChanges();
                return log.ID;
            }
        }

        /// <summary>
        /// Records are handled one by one, and an exception becomes an Error result carrying the
        /// exception message, so one bad record does not stop the batch. Each record is submitted
        /// in its own context, so records before a failure stay saved.
        /// </summary>
        public List<UserImportResult> ImportUsersDetailedResults(List<UserImportModel> users, UserIdentifierField identifierField, int importLogId, string userName)
        {
            var results = new List<UserImportResult>();
            foreach (UserImportModel model in users)
            {
                string id = Identifier(model, identifierField);
                var result = new UserImportResult { ID = id };
                try
                {
                    ImportUser(model, identifierField, id, result);
                }
                catch (Exception ex)
                {
                    result.Status = ImportStatus.Error;
                    result.Message = ex.Message;
                }
                results.Add(result);
            }
            // Appending to the run-wide list lets FinishImport count all batches, not just the
            // last one.
            _results.AddRange(results);
            return results;
        }

        /// <summary>Ends the run; with disableUsersNotImported, every enabled user this run did not name is disabled.</summary>
        public void FinishImport(int importLogId, bool disableUsersNotImported, NotificationLevel notificationLevel, string notificationEmail, string userName)
        {
            using (DataContext dc = Database.DataContext())
            {
                // A user whose record failed before its ID was recorded is absent from
                // _importedUserIds, so that user is disabled here as well. Users with ID 1 or
                // lower are never touched. The enabled users are loaded with ToList first, because
                // the in-memory set cannot go into the database query.
                if (disableUsersNotImported)
                {
                    foreach (DataImportUser user in dc.Users.Where(u => u.ID > 1 && !u.Disabled).ToList().Where(u => !_importedUserIds.Contains(u.ID)))
                    {
                        user.Disabled = true;
                        // These entries always use the network alias as their ID, whatever
                        // identifier field the batches used.
                        _results.Add(new UserImportResult { ID = user.NetworkAlias, Status = ImportStatus.Disabled, Message = "Not in the import." });
                    }
                }
                // The summary is built after the disabled entries are added, so they count as
                // processed and disabled. For example, 10 records giving 3 added, 2 updated and 5
                // unchanged, plus 4 users not imported, give "14 processed, 3 added, 2 updated, 4
                // disabled, 0 errors, 0 warnings".
                ResultsSummary summary = GetResultsSummary(_results, notificationLevel);
                UserImportLog log = dc.UserImportLogs.Single(l => l.ID == importLogId);
                log.DateFinished = DateTime.UtcNow;
                log.Summary = string.Format("{0} processed, {1} added, {2} updated, {3} disabled, {4} errors, {5} warnings",
                    summary.ProcessedCount, summary.AddCount, summary.UpdateCount, summary.DisableCount, summary.ErrorCount, summary.WarningCount);
                // One SubmitChanges saves the disabled flags and the finished log row together.
                dc.SubmitChanges();

                var reported = _results.Where(r => notificationLevel == NotificationLevel.All
                    || (notificationLevel == NotificationLevel.Warnings && (r.HasErrors || r.HasWarnings))
                    || (notificationLevel == NotificationLevel.Errors && r.HasErrors)).ToList();
                // Mail goes only when the level is not None and an address is given; the subject
                // repeats the summary.
                if (notificationLevel != NotificationLevel.None && !string.IsNullOrEmpty(notificationEmail))
                {
                    // Each reported result becomes a line "ID: Status Message WarningMessage", and
                    // the warning text keeps its embedded "<br/>" separators.
                    new Email().Send(null, notificationEmail, "User import: " + log.Summary,
                        log.Summary + "\n\n" + string.Join("\n", reported.Select(r => r.ID + ": " + r.Status + " " + r.Message + " " + r.WarningMessage)));
                }
            }
        }

        public ResultsSummary GetResultsSummary(List<UserImportResult> results, NotificationLevel notificationLevel)
        {
            return new ResultsSummary
            {
                ProcessedCount = results.Count,
                AddCount = results.Count(r => r.Status == ImportStatus.Added),
                UpdateCount = results.Count(r => r.Status == ImportStatus.Updated),
                DisableCount = results.Count(r => r.Status == ImportStatus.Disabled),
                ErrorCount = results.Count(r => r.HasErrors),
                WarningCount = results.Count(r => r.HasWarnings)
            };
        }

        /// <summary>
        /// Any field other than NetworkAlias, Email and ExternalID uses the object GUID as text, or
        /// null when the record has none, which ImportUser then rejects.
        /// </summary>
        private static string Identifier(UserImportModel model, UserIdentifierField field)
        {
            switch (field)
            {
                case UserIdentifierField.NetworkAlias: return model.NetworkAlias;
                case UserIdentifierField.Email: return model.Email;
                case UserIdentifierField.ExternalID: return model.ExternalId;
                default: return model.ObjectGuid == null ? null : model.ObjectGuid.ToString();
            }
        }

        private void ImportUser(UserImportModel model, UserIdentifierField field, string id, UserImportResult result)
        {
            // A blank identifier throws, and ImportUsersDetailedResults turns that into an Error
            // result.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new Exception("The record has no " + field + ".");
            }
            using (DataContext dc = Database.DataContext())
            {
                DataImportUser user;
                switch (field)
                {
                    // Alias and e-mail are matched case-insensitively through ToLower; the
                    // external ID is matched exactly, and the default branch compares GUIDs. The
                    // first match wins.
                    case UserIdentifierField.NetworkAlias: user = dc.Users.FirstOrDefault(u => u.NetworkAlias.ToLower() == id.ToLower()); break;
                    case UserIdentifierField.Email: user = dc.Users.FirstOrDefault(u => u.EMail.ToLower() == id.ToLower()); break;
                    case UserIdentifierField.ExternalID: user = dc.Users.FirstOrDefault(u => u.ExternalID == id); break;
                    default: user = dc.Users.FirstOrDefault(u => u.ActiveDirectoryObjectGuid == model.ObjectGuid); break;
                }

                bool added = user == null;
                if (added)
                {
                    // A new user needs one of these because the network alias falls back to the
                    // e-mail when the record has no alias.
                    if (string.IsNullOrWhiteSpace(model.NetworkAlias) && string.IsNullOrWhiteSpace(model.Email))
                    {
                        throw new Exception("A new user needs a network alias or an e-mail address.");
                    }
                    user = new DataImportUser { LocationID = -9999, PreferredOfficeLocationID = -9999, IsEmployee = true };
                    dc.Users.InsertOnSubmit(user);
                }
                // The flag is taken before the record is applied, so the status can tell a user
                // disabled by this record from one who was already disabled.
                bool wasDisabled = user.Disabled;
                bool changed = false;
                var warnings = new List<string>();

                // A null value means "leave as is", so a record cannot blank a field. A value is
                // written only when it differs by exact string comparison, so a change of case
                // alone counts as a change. An existing user whose record has no alias keeps the
                // current one.
                Action<string, Func<DataImportUser, string>, Action<DataImportUser, string>> set = (value, get, put) =>
                {
                    if (value != null && value != get(user))
                    {
                        put(user, value);
                        changed = true;
                    }
                };
                set(model.NetworkAlias ?? (added ? model.Email : null), u => u.NetworkAlias, (u, v) => u.NetworkAlias = v);
                set(model.Email, u => u.EMail, (u, v) => u.EMail = v);
                set(model.FirstName, u => u.FirstName, (u, v) => u.FirstName = v);
                set(model.LastName, u => u.LastName, (u, v) => u.LastName = v);
                set(model.Company, u => u.Company, (u, v) => u.Company = v);
                set(model.OfficeLocation, u => u.Location, (u, v) => u.Location = v);
                set(model.Section, u => u.Section, (u, v) => u.Section = v);
                set(model.Department, u => u.Department, (u, v) => u.Department = v);
                set(model.JobTitle, u => u.JobTitle, (u, v) => u.JobTitle = v);
                set(model.WorkPhone, u => u.WorkPhone, (u, v) => u.WorkPhone = v);
                set(model.CellPhone, u => u.CellPhone, (u, v) => u.CellPhone = v);
                set(model.AlternatePhone, u => u.AlternatePhone, (u, v) => u.AlternatePhone = v);
                set(model.HomePhone, u => u.HomePhone, (u, v) => u.HomePhone = v);
                set(model.PagerPhone, u => u.PagerPhone, (u, v) => u.PagerPhone = v);
                set(model.PagerEmail, u => u.PagerEmail, (u, v) => u.PagerEmail = v);
                set(model.ExternalId, u => u.ExternalID, (u, v) => u.ExternalID = v);
                set(model.Notes, u => u.Notes, (u, v) => u.Notes = v);
                set(model.ProfileImageUrl, u => u.ProfileImageUrl, (u, v) => u.ProfileImageUrl = v);
                set(model.Custom[0], u => u.CustomFieldValue1, (u, v) => u.CustomFieldValue1 = v);
                set(model.Custom[1], u => u.CustomFieldValue2, (u, v) => u.CustomFieldValue2 = v);
                set(model.Custom[2], u => u.CustomFieldValue3, (u, v) => u.CustomFieldValue3 = v);
                set(model.Custom[3], u => u.CustomFieldValue4, (u, v) => u.CustomFieldValue4 = v);
                set(model.Custom[4], u => u.CustomFieldValue5, (u, v) => u.CustomFieldValue5 = v);
                set(model.Custom[5], u => u.CustomFieldValue6, (u, v) => u.CustomFieldValue6 = v);
                set(model.Custom[6], u => u.CustomFieldValue7, (u, v) => u.CustomFieldValue7 = v);
                set(model.Custom[7], u => u.CustomFieldValue8, (u, v) => u.CustomFieldValue8 = v);
                set(model.Custom[8], u => u.CustomFieldValue9, (u, v) => u.CustomFieldValue9 = v);
                set(model.Custom[9], u => u.CustomFieldValue10, (u, v) => u.CustomFieldValue10 = v);
                // The GUID and hire date follow the same rule: they are applied only when the
                // record has a value that differs.
                if (model.ObjectGuid != null && model.ObjectGuid != user.ActiveDirectoryObjectGuid)
                {
                    user.ActiveDirectoryObjectGuid = model.ObjectGuid;
                    changed = true;
                }
                if (model.DateHired != null && model.DateHired != user.DateHired)
                {
                    user.DateHired = model.DateHired;
                    changed = true;
                }
                // Unlike the fields above, the disabled flag always comes from the record, so a
                // record can disable or re-enable an existing user.
                if (model.IsAccountDisabled != user.Disabled)
                {
                    user.Disabled = model.IsAccountDisabled;
                    changed = true;
                }
                // This submit has to come first: it gives a new user its ID before the manager and
                // people links refer to user.ID.
                dc.SubmitChanges();

                if (_trustLevel == TrustLevels.Trusted)
                {
                    if (!string.IsNullOrWhiteSpace(model.Manager))
                    {
                        // An unknown manager only adds a warning; the record still succeeds and
                        // the current manager is kept.
                        DataImportUser manager = FindByAlias(dc, model.Manager);
                        if (manager == null)
                        {
                            warnings.Add("Manager '" + model.Manager + "' was not found.");
                        }
                        else if (user.DirectManagerID != manager.ID)
                        {
                            user.DirectManagerID = manager.ID;
                            changed = true;
                        }
                    }
                    // Each list loads the user's current linked IDs before any change, and
                    // SetPeople queues the inserts and deletes that the submit below saves.
                    changed |= SetPeople(dc, user.ID, model.Assistants, warnings, "Assistant", dc.UserAssistants.Where(a => a.UserID == user.ID).Select(a => a.AssistantUserID).ToList(),
                        add => dc.UserAssistants.InsertOnSubmit(new UserAssistant { UserID = user.ID, AssistantUserID = add }),
                        remove => dc.UserAssistants.DeleteAllOnSubmit(dc.UserAssistants.Where(a => a.UserID == user.ID && a.AssistantUserID == remove)));
                    changed |= SetPeople(dc, user.ID, model.PlanReminderCcs, warnings, "Plan reminder cc", dc.UserPlanReminderCcs.Where(a => a.UserID == user.ID).Select(a => a.CcUserID).ToList(),
                        add => dc.UserPlanReminderCcs.InsertOnSubmit(new UserPlanReminderCc { UserID = user.ID, CcUserID = add }),
                        remove => dc.UserPlanReminderCcs.DeleteAllOnSubmit(dc.UserPlanReminderCcs.Where(a => a.UserID == user.ID && a.CcUserID == remove)));
                    changed |= SetPeople(dc, user.ID, model.CertificateCcs, warnings, "Certificate cc", dc.UserCertificateCcs.Where(a => a.UserID == user.ID).Select(a => a.CcUserID).ToList(),
                        add => dc.UserCertificateCcs.InsertOnSubmit(new UserCertificateCc { UserID = user.ID, CcUserID = add }),
                        remove => dc.UserCertificateCcs.DeleteAllOnSubmit(dc.UserCertificateCcs.Where(a => a.UserID == user.ID && a.CcUserID == remove)));
                    dc.SubmitChanges();
                }

                // The ID is recorded only when the import succeeded, so FinishImport spares this
                // user.
                _importedUserIds.Add(user.ID);
                // A new user is always Added, even if the record disables it. For an existing
                // enabled user whose record sets IsAccountDisabled, the status is Disabled rather
                // than Updated, although changed is true.
                result.Status = added ? ImportStatus.Added : (!wasDisabled && user.Disabled) ? ImportStatus.Disabled : changed ? ImportStatus.Updated : ImportStatus.Unchanged;
                result.Message = added ? "User added." : result.Status == ImportStatus.Disabled ? "User disabled." : changed ? "User updated." : "No changes.";
                // Each warning is prefixed with "\r\t<br/>".
                result.WarningMessage = string.Concat(warnings.Select(w => "\r\t<br/>" + w));
            }
        }

        private static DataImportUser FindByAlias(DataContext dc, string alias)
        {
            // The alias is trimmed and lowercased and compared against lowercased network aliases;
            // the first match is returned.
            string lower = alias.Trim().ToLower();
            return dc.Users.FirstOrDefault(u => u.NetworkAlias.ToLower() == lower);
        }

        /// <summary>Makes the user's linked people the ones named (comma-separated network aliases); null leaves them as they are.</summary>
        private static bool SetPeople(DataContext dc, int userId, string aliases, List<string> warnings, string what, List<int> current, Action<int> add, Action<int> remove)
        {
            // Null leaves the links untouched, but an empty string is different: it leaves wanted
            // empty, so every current link is removed.
            if (aliases == null)
            {
                return false;
            }
            var wanted = new List<int>();
            // Aliases may be split by commas or semicolons, and blank entries are dropped.
            foreach (string alias in aliases.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0))
            {
                DataImportUser person = FindByAlias(dc, alias);
                // An unknown alias adds a warning naming the list, and a person linked to
                // themselves or named twice is skipped.
                if (person == null)
                {
                    warnings.Add(what + " '" + alias + "' was not found.");
                }
                else if (person.ID != userId && !wanted.Contains(person.ID))
                {
                    wanted.Add(person.ID);
                }
            }
            // The add and remove actions only queue changes, and the caller submits them.
            foreach (int id in wanted.Except(current))
            {
                add(id);
            }
            foreach (int id in current.Except(wanted))
            {
                remove(id);
            }
            // For example, current links {5, 7} and aliases that resolve to 7 and 9 add 9, remove
            // 5 and return true; matching sets return false.
            return wanted.Except(current).Any() || current.Except(wanted).Any();
        }
    }
}
