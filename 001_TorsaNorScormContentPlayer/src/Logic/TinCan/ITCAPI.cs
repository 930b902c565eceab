using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Versioned learning-statement API covering statements, documents, activities and actors.
    /// </summary>
    public interface ITCAPI
    {
        #region TCAPI Methods

        /// <summary>
        /// Result: An About object containing lrs_uuid and Matching Version
        /// </summary>
        AboutDocument About(TCAPIContext ctx);

        /// <summary>
        /// Parameter: statements - Array of statement objects
        /// Result: An array of statement id strings
        /// </summary>
        string[] StoreStatements(TCAPIContext ctx, Statement[] statements);

        /// <summary>
        /// Like above but with attached files added
        /// </summary>
        string[] StoreStatements(TCAPIContext ctx, Statement[] statements, MultipartInputStream attachments);

        /// <summary>
        /// Same as above but allows one to specify duplicate attachment SHA2 hashes
        /// </summary>
        string[] StoreStatements(TCAPIContext ctx, Statement[] statements, MultipartInputStream attachments, HashSet<string> duplicateAttachmentSha2s);

        /// <summary>
        /// Parameters:
        /// 		limit - number of roots to return, perform a "further" query to get the rest of the result of the original query
        /// 		since  - get all statements since this source date(inclusive)
        /// 		until  - get all statements until this source date(exclusive)
        /// 		actor  - agent or group object representing actor to filter on
        /// 		verb   - filter statements where actor has this verb
        ///		objectActivityId - filter statements where the target is a Course, Module, Meeting, Performance
        ///     objectAgent - filter statements where the target is an Agent, Group
        ///		objectComponentId - filter statements where the target is a Question, Objective, Interaction that is from the given root ancestor
        /// 		(activityId/agent exist in the object or exist in the object's component
        ///     context - uuid of context document
        /// 		tag    -  comma-delimited list of names
        /// 		latestOnly - true or false, defaults to true. If false will return all results. This is mainly to be used by the lrs to find root level statements
        ///         lastStatementIdReturned - id of last statement returned
        /// Result: JSON container of an array of statement objects. Array is wrapped in a JSON container so we can add more content if needed.
        /// </summary>
        StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject);

        /// <summary>
        /// Fetches a tin can document
        /// </summary>
        /// <param name="documentContext">Description of type of document being sought</param>
        /// <param name="documentId">Unique identifier of the document</param>
        /// <returns>Document sought, if found</returns>
        Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId);

        /// <summary>
        /// Fetches list of document ids mathinng the criteria provided
        /// </summary>
        /// <param name="documentContext">list of documents</param>
        /// <param name="since">last updated since</param>
        string[] GetDocumentIds(TCAPIContext ctx, DocumentContext documentContext, NullableDateTime since);

        /// <summary>
        /// Saves a Document
        /// </summary>
        /// <param name="ctx">Context information related to the call</param>
        /// <param name="document">document to save</param>
        /// <param name="updateTag">Tag from last availability. Set to null if doc is not already exists</param>
        /// <param name="mustNotExist">Require not exists when true</param>
        void SaveDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist);

        /// <summary>
        /// Deletes a document if it exists.  Does not error if it doesn't exist.
        /// </summary>
        void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId);

        /// <summary>
        /// Deletes all the documents within a given context.  Does nothing if there are no documents.
        /// </summary>
        void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext);

        /// <summary>
        /// Merges a Document
        /// </summary>
        /// <param name="ctx">Context information related to the call</param>
        /// <param name="document">document to save</param>
        /// <param name="updateTag">Tag from last availability. Set to null if doc is not already exists</param>
        /// <param name="mustNotExist">Require not exists when true</param>
        void MergeDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist);

        /// <summary>
        /// Calls the TinCanActivity objects resolve() method
        /// Parameter: activityId - the activity ID of an existing activity
        /// Result: object containing the definition of the activity
        /// </summary>
        TinCanActivity GetActivity(string activityId);

        /// <summary>
        /// Calls the TinCanActivity.load method for each element of the activityIds parameter
        /// Parameters: activityIds - the activity IDs of existing activities
        /// Result: object containing the definition of the activities
        /// </summary>
        IDictionary<string, TinCanActivity> GetActivities(ICollection<string> activityIds);

        /// <summary>
        /// Fetches an actor from the DB.  Returns null when no actor with the specified id can be found
        /// </summary>
        Person GetActor(TCAPIContext ctx, Actor actor);

        /// <summary>
        /// When isCanonical is true, the given activity definitions are stored as the canonical
        /// ones.
        /// </summary>
        void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities, bool isCanonical);

        /// <summary>
        /// Perform an extended query action
        /// </summary>
        /// <param name="actionParams">parameters used by the underlying query in a map/dictionary form</param>
        object PerformExtendedAction(TCAPIContext ctx, System.Collections.IDictionary actionParams);

        /// <summary>
        /// Returns the underlying ITCAPIStorage instance for direct access to the communication facilities
        /// of the current API instance
        /// </summary>
        /// <returns>the storage facility related to this ITCAPI instance</returns>
        ITCAPIStorage GetStorageFacilities();

        #endregion
    }
}
