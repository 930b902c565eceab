using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Storage layer under the API, adding continuation tokens, activity providers, permissions and
    /// attachments.
    /// </summary>
    public interface ITCAPIStorage : ITCAPI
    {
        /// <summary>
        /// Returns ContinueInformation object in DB keys by continue token
        /// </summary>
        /// <param name="continueToken">continuation token</param>
        ContinueInformation GetContinueInformation(string continueToken);

        /// <summary>
        /// Saves continue information to the database keyed by continue token
        /// </summary>
        /// <param name="continueInfo">info to save</param>
        void SaveContinueInformation(ContinueInformation continueInfo);

        /// <summary>
        /// Loads list of statements from the database by the ids given.  These statements will have attachment data.
        /// </summary>
        /// <param name="ctx">Context of request</param>
        /// <param name="statementIds">statementIds of statements to fetch</param>
        /// <returns>Full statements with attachment data</returns>
        Statement[] GetStatements(TCAPIContext ctx, string[] statementIds);

        /// <summary>
        /// Continues a paged query after the last statement id already returned.
        /// </summary>
        StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject, string lastStatementIdReturned);

        /// <summary>
        /// Returns the subset of the given ids that already exist, so duplicates can be found
        /// before storing.
        /// </summary>
        string[] GetExistingStatementIds(TCAPIContext ctx, string[] statementIds);

        ActivityProvider GetActivityProvider(string key);

        ActivityProvider[] GetAllActivityProviders();

        void SaveActivityProviders(ActivityProvider[] providers);

        void DeleteActivityProviders(string[] providerIds);

        void DeleteActivityProviderPermissions(string[] providerIds);

        /// <summary>
        /// Maps each activity id to the ids of the providers associated with it.
        /// </summary>
        IDictionary<string, IList<string>> GetActivityProviderIds(string[] activityIds);

        /// <summary>
        /// Maps each provider id to the activity ids it provides.
        /// </summary>
        IDictionary<string, IList<string>> GetProvidedActivityIds(string[] providerIds);

        /// <summary>
        /// Permissions for each given provider id, keyed by that id.
        /// </summary>
        IDictionary<string, TinCanPermissions> GetActivityProviderPermissions(string[] providerIds);

        void SaveActivityProviderPermissions(IDictionary<string, TinCanPermissions> permissionsMap);

        /// <summary>
        /// Maps are keyed by provider id, each holding activity ids.
        /// </summary>
        void AssociateActivities(IDictionary<string, IList<string>> providerMap);

        void DisassociateActivities(IDictionary<string, IList<string>> providerMap);

        /// <summary>
        /// Loads file attachment from the database based on a string key
        /// </summary>
        InputStream GetAttachment(string attachmentKey);

        /// <summary>
        /// Saves a file attachment to the database based on a string key
        /// </summary>
        void SetAttachment(string attachmentKey, InputStream inStream);

        /// <summary>
        /// Moves a file attachment to the database based on a nint key
        /// </summary>
        void MoveAttachment(string key1, string key2);

        /// <summary>
        /// Deletes an attachment from the DB. Does not fail if not found.
        /// </summary>
        void DeleteAttachment(string attachmentKey);

        /// <summary>
        /// Returns whether an attachment exists
        /// </summary>
        bool AttachmentExists(string attachmentKey);

    }

}
