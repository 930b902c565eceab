using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    /// <summary>
    /// Implements the statement and storage APIs by handing each call to the storage component that
    /// owns that area.
    /// </summary>
    public class ComponentImplementation : ITCAPIStorage, ITCAPI
    {

        /// <summary>
        /// Order matters: statement, document and extended action storage all depend on
        /// ActivityStorage, and statement storage also depends on AttachmentStorage, so both must
        /// be built first.
        /// </summary>
        public ComponentImplementation( TinCanFacilities tcFacilities, ExternalConfiguration cfg)
        {
            ActivityStorage = new ActivityStorage(tcFacilities);
            // The configured byte limit decides how large an attachment AttachmentStorage accepts
            // for the database.
            AttachmentStorage = new AttachmentStorage(tcFacilities, cfg.Settings.XapiMaxSizeForDatabaseInBytes);
            StatementStorage = StatementStorage.Create(tcFacilities, ActivityStorage, AttachmentStorage);
            DocumentStorage = new DocumentStorage(tcFacilities, ActivityStorage);
            ExtendedActionsHelper = new ExtendedActionsHelper(tcFacilities, ActivityStorage);
        }

        public StatementStorage StatementStorage { get; protected set; }
        public ActivityStorage ActivityStorage { get; protected set; }
        public DocumentStorage DocumentStorage { get; protected set; }
        public AttachmentStorage AttachmentStorage { get; protected set; }
        public ExtendedActionsHelper ExtendedActionsHelper { get; protected set; }

        public ITCAPIStorage GetStorageFacilities()
        {
            // Always returns null, even though this class itself implements ITCAPIStorage.
            return null;
        }

        #region implements ITCAPI

        public AboutDocument About(TCAPIContext context)
        {
            // The context is passed through unchanged to the integration hook that supplies the
            // about extensions.
            TCAPIContext finalizedContext = context;

            return new AboutDocument
            {
                Version = TinCanVersionHelper.StringValues(TinCanVersionHelper.Versions),
                Extensions = Integration.Implementation.TinCanGetAboutExtensions(finalizedContext)
            };
        }

        #endregion

        public ContinueInformation GetContinueInformation(string continueToken)
        {
            // Continue tokens for paged statement queries are owned entirely by StatementStorage.
            return StatementStorage.GetContinueInformation(continueToken);
        }

        public void SaveContinueInformation(ContinueInformation continueInfo)
        {
            StatementStorage.SaveContinueInformation(continueInfo);
        }

        #region implements ItincanStorage

        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject, string lastStatementIdReturned)
        {
            return StatementStorage.GetStatements(ctx, queryObject, lastStatementIdReturned);
        }

        public string[] GetExistingStatementIds(TCAPIContext ctx, string[] statementIds)
        {
            // The context is not used here. Existence is checked without applying any policy.
            return StatementStorage.GetExistingStatementIds(statementIds);
        }

        public void VoidStatements(TCAPIContext ctx, string[] statementIds)
        {
            // Voids with null as the second argument. The context is not passed on.
            StatementStorage.VoidStatements(statementIds, null);
        }


        /// <summary>
        /// Stores the principle json document representing a statement into the tincan db
        /// and adds an attachment if one is passed in.
        /// 
        /// This version allows calling with no attachments
        /// </summary>
        /// <param name="statements"></param>
        /// <returns>Array of statementIds of stored statements</returns>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements)
        {
            // A null attachment stream means the statements carry no attachment parts.
            return StoreStatements(ctx, statements, null);
        }

        /// <summary>
        /// Stores the principle json document representing a statement into the tincan db
        /// and adds an attachment if one is passed in.
        /// </summary>
        /// <param name="statements"></param>
        /// <param name="attachments"></param>
        /// <returns>Array of statementIds of stored statements</returns>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements, MultipartInputStream attachments)
        {
            return StatementStorage.StoreStatements(ctx, statements, attachments);
        }

        /// <summary>
        /// Stores the principle json document representing a statement into the tincan db
        /// and adds an attachment if one is passed in.
        /// 
        /// This version also allows optionally providing a set which will store the sha2 for any attachment
        /// that is already stored in the db if this method determines it's a duplicate (and not store it again)
        /// </summary>
        /// <param name="statements"></param>
        /// <param name="attachments">MultipartInputStream of attachments</param>
        /// <returns>Array of statementIds of stored statements</returns>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements, MultipartInputStream attachments, HashSet<string> duplicateAttachmentSha2s)
        {
            // Sha2 values of attachments already stored are added to the caller's set rather than
            // stored again.
            return StatementStorage.StoreStatements(ctx, statements, attachments, duplicateAttachmentSha2s);
        }

        /// <summary>
        /// The constructed Statement objects are assumed to have their ids and
        /// (authority ids?) normalized to be canonical.
        /// <param name="ctx">Used to apply LRS policy functions on returned results</param>
        /// <param name="statements"></param>
        /// </summary>
        /// <returns>Statement array of statement objects </returns>
        public Statement[] GetStatements(TCAPIContext ctx, string[] statementIds)
        {
            // The context is not passed on, so no policy is applied to these results here.
            return StatementStorage.GetStatements(statementIds);
        }

        /// <summary>
        /// <param name="ctx">Used to apply LRS policy functions on returned results</param>
        /// Returns the statements that match the query.
        /// Sets the moreAvailable url for TinCan.  We do not set the consistentThrough field. 
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject)
        {
            return StatementStorage.GetStatements(ctx, queryObject);
        }

        public Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId)
        {
            return DocumentStorage.GetDocument(ctx, documentContext, documentId);
        }

        public string[] GetDocumentIds(TCAPIContext ctx, DocumentContext documentContext, NullableDateTime since)
        {
            return DocumentStorage.GetDocumentIds(ctx, documentContext, since);
        }

        public void SaveDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist)
        {
            DocumentStorage.SaveDocument(ctx, document, updateTag, mustNotExist);
        }

        public void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId)
        {
            DocumentStorage.DeleteDocument(ctx, documentContext, documentId);
        }

        public void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext)
        {
            DocumentStorage.DeleteDocuments(ctx, documentContext);
        }

        public void MergeDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist)
        {
            DocumentStorage.MergeDocument(ctx, document, updateTag, mustNotExist);
        }

        /// <summary>
        /// Given an activityId get the current version of the activity in the
        /// activity table.
        /// </summary>
        /// <param name="activityId"></param>
        /// <returns></returns>
        public TinCanActivity GetActivity(string activityId)
        {
            return ActivityStorage.GetActivity(activityId);
        }

        /// <summary>
        /// BatchGetActivityRequests
        /// </summary>
        /// <param name="activityIds"></param>
        /// <returns>Dictionary of activity Ids and activities</returns>
        public IDictionary<string, TinCanActivity> GetActivities(ICollection<string> activityIds)
        {
            // Copied into a Set, so duplicate activity ids are looked up once.
            return ActivityStorage.GetActivities(new Set<string>(activityIds));
        }

        public Person GetActor(TCAPIContext ctx, Actor actor)
        {
            // Resolved by the integration layer and not by actor storage, so the result is a
            // Person built there.
            return Integration.Implementation.TinCanGetPerson(ctx, actor);
        }

        /// <summary>
        /// Stores the set of activities into their tables using normalized ids.
        ///
        /// Optionally, the caller may wish to indicate whether this whole set of activities
        /// is indicative of a canonical representation of the activity. This is currently used
        /// to support the SCORM Ids service for the Logi Registry. If a go method is called
        /// and id service values are populated, but is *not* canonical, they are stripped in order
        /// to avoid polluting the ids service data.
        /// 
        /// If a whole set of activities has a isCanonical set to false, but the map does hold a Canonical
        /// activity, the call will succeed.
        /// 
        /// If a whole set of activities has an isCanonical set to true, but there are no canonical activites in the map,
        /// the call will fail.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="activities"></param>
        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities, bool isCanonical)
        {
            // The isCanonical rule is enforced inside ActivityStorage.
            ActivityStorage.StoreActivities(ctx, activities, isCanonical);
        }

        /// <summary>
        /// <param name="actionParams">A list of name/value pairs, e.g. requestParameters</param>
        /// <returns>The appropriate action result as a JSON serializable object</returns>
        /// </summary>
        public object PerformExtendedAction(TCAPIContext ctx, IDictionary actionParams)
        {
            return ExtendedActionsHelper.PerformExtendedAction(ctx, actionParams);
        }

        public InputStream GetAttachment(string attachmentKey)
        {
            return AttachmentStorage.GetInputStream(attachmentKey);
        }

        public void SetAttachment(string attachmentKey, InputStream inStream)
        {
            // Copies the stream contents under the key. Reading the stream to its end is left to
            // AttachmentStorage.
            AttachmentStorage.CopyStream(attachmentKey, inStream);
        }

        public void MoveAttachment(string key1, string key2)
        {
            // Moves the attachment stored under key1 to key2.
            AttachmentStorage.Move(key1, key2);
        }

        public void DeleteAttachment(string attachmentKey)
        {
            AttachmentStorage.Delete(attachmentKey);
        }

        public bool AttachmentExists(string attachmentKey)
        {
            return AttachmentStorage.Exists(attachmentKey);
        }

        /// <summary>
        /// Provider Methods
        /// </summary>
        /// <returns></returns>
        public ActivityProvider[] GetAllActivityProviders()
        {
            return ActivityStorage.GetActivityProviders();
        }

        public ActivityProvider GetActivityProvider(string key)
        {
            return ActivityStorage.GetActivityProvider(key);
        }

        public void SaveActivityProviders(ActivityProvider[] providers)
        {
            ActivityStorage.SaveActivityProviders(providers);
        }

        public void DeleteActivityProviders(string[] providerIds)
        {
            ActivityStorage.DeleteActivityProviders(providerIds);
        }

        public void DeleteActivityProviderPermissions(string[] providerIds)
        {
            ActivityStorage.DeleteActivityProviderPermissions(providerIds);
        }

        public IDictionary<string, IList<string>> GetActivityProviderIds(string[] activityIds)
        {
            return ActivityStorage.GetActivityProviderIds(activityIds);
        }

        public IDictionary<string, IList<string>> GetProvidedActivityIds(string[] providerIds)
        {
            return ActivityStorage.GetProvidedActivityIds(providerIds);
        }

        public IDictionary<string, TinCanPermissions> GetActivityProviderPermissions(string[] providerIds)
        {
            return ActivityStorage.GetActivityProviderPermissions(providerIds);
        }

        public void SaveActivityProviderPermissions(IDictionary<string, TinCanPermissions> permissionsMap)
        {
            ActivityStorage.SaveActivityProviderPermissions(permissionsMap);
        }

        public void AssociateActivities(IDictionary<string, IList<string>> providerMap)
        {
            ActivityStorage.AssociateActivities(providerMap);
        }

        public void DisassociateActivities(IDictionary<string, IList<string>> providerMap)
        {
            ActivityStorage.DisassociateActivities(providerMap);
        }

        #endregion
    }
}
