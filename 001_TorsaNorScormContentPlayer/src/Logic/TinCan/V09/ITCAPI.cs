using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    /// <summary>
    /// 0.9 form of the API; unlike the current one, GetDocumentIds and GetActor take no context.
    /// </summary>
    public interface ITCAPI
    {
        /// <summary>
        /// Parameter: statements - Array of statement objects
        /// Result: An array of statement id strings
        /// </summary>
        /// <param name="ctx">Full context of request</param>
        /// <param name="statements">Statements to store</param>
        string[] StoreStatements(TCAPIContext ctx, Statement[] statements);

        /// <summary>
        /// Takes an array of statement id strings and returns an array
        /// of full statement objects
        /// </summary>
        /// <param name="ctx">Full context of request</param>
        /// <param name="statementIds">Array of ids to fetch</param>
        /// <returns>Array of full statement objects requested</returns>
        Statement[] GetStatements(TCAPIContext ctx, string[] statementIds);

        /// <summary>
        /// Returns an list of statements based on the query object passed in
        /// </summary>
        /// <param name="ctx">Full context of request</param>
        /// <param name="queryObject">Query helper object</param>
        /// <returns>List of statements that match the query object</returns>
        StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject);

        /// <summary>
        /// Fetches a tin can document
        /// </summary>
        /// <param name="ctx">Full context of request</param>
        /// <param name="documentContext">Description of type of document being sought</param>
        /// <param name="documentId">Unique identifier of the document</param>
        /// <returns>Document sought, if found</returns>
        Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId);

        /// <summary>
        /// Fetches list of document ids mathinng the criteria provided
        /// </summary>
        string[] GetDocumentIds(DocumentContext documentContext, NullableDateTime since);

        /// <summary>
        /// Saves a Document
        /// </summary>
        /// <param name="ctx">Context information related to the call</param>
        /// <param name="document">Document to save</param>
        /// <param name="updateTag">Tag from last availability. Set to null if doc is not already exists</param>
        /// <param name="mustNotExist">Require not exists when true</param>
        void SaveDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist);

        /// <summary>
        /// Deletes a document if it exists.  Does not error if not there.
        /// </summary>
        void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId);

        /// <summary>
        /// Deletes all whtever documents exist in the passed in context
        /// </summary>
        void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext);

        /// <summary>
        /// Looks up one activity by id.
        /// </summary>
        TinCanActivity GetActivity(string activityId);

        IDictionary<string, TinCanActivity> GetActivities(ICollection<string> activityIds);

        /// <summary>
        /// 0.9 returns an Actor where the current API returns a Person.
        /// </summary>
        Actor GetActor(Actor actor);

        /// <summary>
        /// Stores activities with no canonical flag.
        /// </summary>
        void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities); // store an array of Course(Activity) objects

        ITCAPIStorage GetStorageFacilities();

    }
}
