/*
 * Provides SDK endpoints to export users, import users in bulk, and issue OAuth2 tokens. Export
 * reads enabled users with ID above 1 from the data context and flattens each into an SDK model.
 * Impersonator and CC user aliases are joined into sorted comma-separated lists. Import maps the
 * requested identifier field name to an enum and converts the posted models into import models. It
 * then runs a start, import, finish sequence on one trusted UserImport instance, with all three
 * calls sharing the import log ID, and repackages the detailed results and their summary,
 * reformatting warning text. Token hands its credentials to OAuth2 with the SDK service type.
 */
using Microsoft.Web.Http;
using BrasaRa.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using WebApiThrottle;
using BrasaRa.DataObjects.OAuth2;

namespace BrasaRa.SDK
{
    public partial class SdkDefaultController : ApiController
    {
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/users/export")]
        public List<UserImportModelForSdk> Export()
        {
            // Users with ID 1 or lower and disabled users are skipped, so the Disabled value
            // written out is false for every exported row. The manager column takes only the first
            // UserManagers entry's alias. Each alias list is sorted before joining, so aliases "b"
            // and "a" export as "a, b".
            return Database.DataContext().Users
                .Where(u => u.ID > 1 && !u.Disabled)
                .Select(u => new UserImportModelForSdk(
                    u.ActiveDirectoryObjectGuid,
                    u.NetworkAlias,
                    u.EMail,
                    u.FirstName,
                    u.LastName,
                    u.Company,
                    u.Location,
                    u.Section,
                    u.Department,
                    u.JobTitle,
                    u.WorkPhone,
                    u.CellPhone,
                    u.AlternatePhone,
                    u.HomePhone,
                    u.PagerPhone,
                    u.PagerEmail,
                    u.UserManagers.First().User.NetworkAlias,
                    u.ExternalID,
                    u.Notes,
                    u.Disabled,
                    u.ProfileImageUrl,
                    u.CustomFieldValue1,
                    u.CustomFieldValue2,
                    u.CustomFieldValue3,
                    u.CustomFieldValue4,
                    u.CustomFieldValue5,
                    u.CustomFieldValue6,
                    u.CustomFieldValue7,
                    u.CustomFieldValue8,
                    u.CustomFieldValue9,
                    u.CustomFieldValue10,
                    u.DateHired,
                    string.Join(", ", u.Impersonators.Select(i => i.User.NetworkAlias).OrderBy(e => e)),
                    string.Join(", ", u.PlanReminderCcUsers.Select(i => i.User.NetworkAlias).OrderBy(e => e)),
                    string.Join(", ", u.CertificateCcUsers.Select(i => i.User.NetworkAlias).OrderBy(e => e))
                )).ToList();
        }

        [HttpPost]
        [Route("sdk/v{version:apiVersion}/users/import")]
        public ImportResult Import(ImportModel m)
        {
            UserIdentifierField identifierField;
            // Lowercasing makes the match case-insensitive, so "Email", "EMAIL" and "email" all
            // select UserIdentifierField.Email.
            switch (m.IdentifierField.ToLower())
            {
                case "networkalias"     : identifierField = UserIdentifierField.NetworkAlias; break;
                case "email"            : identifierField = UserIdentifierField.Email;        break;
                case "externalid"       : identifierField = UserIdentifierField.ExternalID;   break;
                case "objectguid"       : identifierField = UserIdentifierField.ObjectGuid;   break;
                // An unrecognized name stops the request here, before any conversion or import
                // work starts.
                default                 : throw new Exception("Invalid IdentifierField value '" + m.IdentifierField + "'; expected 'NetworkAlias', 'Email', 'ExternalId', or 'ObjectGuid'");
            }
            // The constructor is positional, so this argument order must match UserImportModel's
            // parameter order exactly. The null byte array means no image bytes are sent, and the
            // profile image travels only as a URL.
            var usersForImport = m.Users.Select(u => new UserImportModel(
                u.ObjectGuid,
                u.NetworkAlias,
                u.Email,
                u.FirstName,
                u.LastName,
                u.Company,
                u.OfficeLocation,
                u.Section,
                u.Department,
                u.JobTitle,
                u.WorkPhone,
                u.CellPhone,
                u.AlternatePhone,
                u.HomePhone,
                u.PagerPhone,
                u.PagerEmail,
                u.Manager,
                u.ExternalId,
                u.Notes,
                u.IsAccountDisabled,
                (byte[])null,
                u.ProfileImageUrl,
                u.Custom1,
                u.Custom2,
                u.Custom3,
                u.Custom4,
                u.Custom5,
                u.Custom6,
                u.Custom7,
                u.Custom8,
                u.Custom9,
                u.Custom10,
                u.DateHired,
                null,
                u.Assistants,
                u.PlanReminderCcs,
                u.CertificateCcs
            )).ToList();

            // StartImport returns the log ID that the import and finish calls both need, so these
            // three calls must run in this order on the same instance.
            var userImports = new WebServices.UserImport(WebServices.UserImport.TrustLevels.Trusted);
            var importLogId = userImports.StartImport("SDK", "n/a");
            var results = userImports.ImportUsersDetailedResults(usersForImport, identifierField, importLogId, "n/a");
            userImports.FinishImport(importLogId, false, WebServices.NotificationLevel.None, "", "n/a");
            // The summary is computed from the same detailed results list that also fills Details
            // below, so the counts and the rows describe one run.
            var resultsSummary = userImports.GetResultsSummary(results, WebServices.NotificationLevel.None);

            // Each detailed result becomes one Details entry, with its ID and Status turned into
            // strings.
            var o = new ImportResult
            {
                Processed = resultsSummary.ProcessedCount,
                Added     = resultsSummary.AddCount,
                Disabled  = resultsSummary.DisableCount,
                Errors    = resultsSummary.ErrorCount,
                Updates   = resultsSummary.UpdateCount,
                Warnings  = resultsSummary.WarningCount,
                Details   = results.Select(r => new ImportResultDetail
                {
                    Identifier     = r.ID.ToString(),
                    Status         = r.Status.ToString(),
                    Message        = r.Message,
                    WarningMessage = r.WarningMessage,
                    HasWarning     = r.HasWarnings,
                    HasError       = r.HasErrors,
                }).ToList()
            };
            o.Details.ForEach(d =>
            {
                // Rows with no warning text are left untouched.
                if (d.WarningMessage.IsNullOrEmpty())
                    return;
                // For example, "\r\t<br/>first\r\t<br/>second" becomes "\nWARNING first\nWARNING
                // second". The check below then drops the leading newline, giving "WARNING
                // first\nWARNING second".
                d.WarningMessage = d.WarningMessage.Replace("\r\t<br/>", "\nWARNING ");
                if (d.WarningMessage.StartsWith("\n"))
                    d.WarningMessage = d.WarningMessage.Substring(1);
            });
            return o;
        }

        [HttpGet]
        [Route("sdk/v{version:apiVersion}/token")]
        public TokenData Token(Guid client_id, Guid client_secret)
        {
            // On a GET, Web API binds both Guids from the query string by default.
            return DataObjects.OAuth2.OAuth2.Token(client_id, client_secret, ServiceTypes.SDK);
        }

        /// <summary>
        /// Request body for Import. Users has the same type that Export returns.
        /// </summary>
        public class ImportModel
        {
            /// <summary>
            /// Must be NetworkAlias, Email, ExternalId or ObjectGuid, in any letter case.
            /// </summary>
            public string IdentifierField { get; set; }
            public List<UserImportModelForSdk> Users { get; set; }
        }

        /// <summary>
        /// Response for Import. The six counts come straight from the results summary.
        /// </summary>
        public class ImportResult
        {
            public int Processed { get; set; }
            public int Added     { get; set; }
            public int Disabled  { get; set; }
            public int Errors    { get; set; }
            public int Updates   { get; set; }
            public int Warnings  { get; set; }
            public List<ImportResultDetail> Details { get; set; }
        }
        /// <summary>
        /// One entry per detailed import result. WarningMessage holds the reformatted text built in
        /// Import.
        /// </summary>
        public class ImportResultDetail
        {
            public string Identifier     { get; set; }
            public string Status         { get; set; }
            public string Message        { get; set; }
            public string WarningMessage { get; set; }
            public bool   HasWarning     { get; set; }
            public bool   HasError       { get; set; }
        }
    }
}
