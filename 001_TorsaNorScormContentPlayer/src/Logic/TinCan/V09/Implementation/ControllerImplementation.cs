using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Implementation {

    public class ControllerImplementation : ITCAPI {

        //Logger reference
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ControllerImplementation));

        private ITCAPIStorage storage;
        public ITCAPIStorage Storage {
            get { return storage; }
        }

        public ControllerImplementation(ITCAPIStorage storage) {
            this.storage = storage;
        }

        /// <summary>
        /// Get the TCAPIStorage object this controller was inialized with
        /// </summary>
        public ITCAPIStorage GetStorageFacilities() {
            return storage;
        }

        /// <summary>
        /// Default query limit on Statement APIs to be used if it is not specified in Configuration Entry
        /// </summary>
        private static int DEFAULT_MAX_STATEMENTS_QUERY_LIMIT = 500;

        /// <summary>
        /// Cached value of how many results can be returned from a multi-Statement query
        /// </summary>
        private static int maxQueryLimit = -1;

        /// <summary>
        /// Gets the maximum number of statements that can be returned from a GET Statements request without
        /// use of the ContinueToken.
        /// </summary>
        /// <returns>The maximum number of statements that can be returned from a single query</returns>
        protected int GetMaxQueryLimit() {
            // The limit is read once and cached in a static field shared by all instances, so a
            // changed setting is only seen after a restart. -1 marks "not loaded yet".
            if (maxQueryLimit == -1) {
                ///Get configuration option for TinCanMaxQueryLimit if it is set
                string maxQueryLimitStr = Integration.Implementation.GetConfigurationSetting("TinCanMaxQueryLimit", "");

                ///If the configuration setting is not found, then set the maxQueryLimit to the default value
                if (String.IsNullOrEmpty(maxQueryLimitStr)) {
                    // An empty or absent setting falls back to 500.
                    maxQueryLimit = DEFAULT_MAX_STATEMENTS_QUERY_LIMIT;
                } else {
                    ///else set the max query limit to what is configured
                    maxQueryLimit = int.Parse(maxQueryLimitStr);
                }
            }

            return maxQueryLimit;
        }

        #region Statement methods
        /// <summary>
        /// Store an array of Statements into storage
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="statements">Array of Statements to store</param>
        /// <returns>Array of GUIDs generated for the Statements stored</returns>
        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements) {
            //Do central check to see if these statements can be uploaded
            AllowStatementResult authCheckResult = Integration.Implementation.TinCanAllowStatements(ctx.UpConvert(), Statement.UpConvert(statements));
            // Past this check authCheckResult.Value is always true, so __Authoritative in the loop
            // depends only on whether the asserter has an Authority.
            if (!authCheckResult.Value) {
                throw new ForbiddenException(authCheckResult.Reason);
            }

            //perform the actual storage logic on the statements
            statements = RemoveDuplicates(ctx, statements);

            //Get existing statement to check for duplicate ids
            IDictionary<string, Statement> existingStatements = GetExistingStatementsById(ctx, statements);

            // Duplicates within the batch are already gone (first occurrence kept) and ids already
            // in storage are known. Statements with no id get a new GUID only in the loop below,
            // so generated ids are never looked up in storage.
            ArrayList statementsToStore = new ArrayList();
            ArrayList voidingStatements = new ArrayList();

            // Do processing of statements:
            //      Assign values to properties that may not have been set
            //      Set statement timestamps to match in case they don't match
            //      Validates statement objects
            // Do special processing of data for certain verbs
            StatementWritePermissions statementWritePermissions = ctx.Asserter.Permissions.StatementWrite;
            for (int statementIndex = 0; statementIndex < statements.Length; statementIndex++) {
                // Statements are changed in place (Id, Authority, Stored, Timestamp), so the
                // caller's objects see these values. Authority is replaced by the asserter's
                // unless the asserter has ALL write permissions and the statement already carries
                // one.
                Statement statement = statements[statementIndex];

                //Generate an identifier for the statement if one didn't come through
                if (String.IsNullOrEmpty(statement.Id)) { statement.Id = Guid.NewGuid().ToString(); }

                //set the authority for a statement if it does not come with an authority
                //also, forecfully change the Statement's Authority to that of the Agent's if the Agent
                //doesn't have ALL Statement Write Permissions.
                if (statement.Authority == null || statementWritePermissions != StatementWritePermissions.ALL) { statement.Authority = ctx.Asserter.Authority; }

                //set if this statement should be considered authoritative
                statement.__Authoritative = ctx.Asserter.Authority != null && authCheckResult.Value;

                // A statement whose id already exists in storage is skipped silently: it is not
                // validated, stored or voided, and its id is not in the returned array. Timestamp,
                // when absent, takes the same instant as Stored.
                if (!existingStatements.ContainsKey(statement.Id) || existingStatements[statement.Id] == null) {

                    //set local stored time to the current time
                    statement.Stored = new NullableDateTime(DateTime.UtcNow);

                    //Check to see if a timestamp was set (not required) and set to same as the stored time
                    //("If not included the time of the event being the same as the stored timestamp is implied")
                    if (statement.Timestamp == null) { statement.Timestamp = new NullableDateTime(statement.Stored.Value); }

                    //throws exception if statement is invalid
                    statement.Validate();

                    //check and see if this statement has a special verb, and if so do special processing
                    //this involves adding the extensions to the statement that alter the behavior of the statement
                    //in various storage APIs - these extensions SHOULD NOT be passed to the client
                    statement.HandleSpecialVerbs();

                    //Do security check of multiple actor identities if setting is configured as such in Implementation
                    if (statement.Actor.__InverseFunctionalProperties.Count > 1 && !Integration.Implementation.TinCanAllowMultipleSimultaneousActorIds(ctx.UpConvert())) {
                        throw new ForbiddenException("Due to security issues regarding identity and privacy, actors may not have multiple identifying properties.");
                    }

                    statementsToStore.Add(statement);
                    if (statement.GetVerbAsEnum() == StatementVerb.Voided) {
                        voidingStatements.Add(statement);
                    }
                }
            }

            // Check to see if there are any voiding statements to process
            if (voidingStatements.Count > 0) {
                // Throws if a voiding statement targets another voiding statement in this batch,
                // or targets an id neither in the batch nor in storage. In that case nothing from
                // the batch is stored.
                HandleVoidingStatements(ctx, voidingStatements, statementsToStore);
            }

            // convert back to array to store in storage
            Statement[] insertArray = (Statement[])statementsToStore.ToArray(typeof(Statement));
            if (insertArray.Length > 0) {
                string[] returnArray = Storage.StoreStatements(ctx, insertArray);
                // The post-store hook receives only the statements actually inserted, and it is
                // not called when every statement was skipped.
                global::TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.ControllerImplementation.PostStoreStatements(ctx.UpConvert(), Statement.UpConvert(insertArray));
                return returnArray;
            } else {
                // An empty array here means every statement was a duplicate of one already stored.
                return new string[0];
            }
        }

        /// <summary>
        /// Given a list of statements, searches for any duplicates and returns an array of unique
        /// statements to store.
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="incoming">Statements to check for duplicates</param>
        /// <returns>Array that is free of duplicate in its incoming array</returns>
        private Statement[] RemoveDuplicates(TCAPIContext ctx, Statement[] incoming) {
            //Create Map of unique statements
            Dictionary<string, Statement> uniqueStatements = new Dictionary<string, Statement>();

            //Create list to transfer unique statements to
            ArrayList returnStatements = new ArrayList();

            // The first statement with a given id wins and later ones are dropped without
            // comparing content. Statements with no id always pass, since an id is generated
            // later.
            for (int statementIndex = 0; statementIndex < incoming.Length; statementIndex++) {
                Statement nextStatement = incoming[statementIndex];
                //Null statement id, so we don't have to worry about duplicates because we we autogen one
                if (String.IsNullOrEmpty(nextStatement.Id)) {
                    returnStatements.Add(nextStatement);
                } else if (!uniqueStatements.ContainsKey(nextStatement.Id)) {
                    uniqueStatements[nextStatement.Id] = nextStatement;
                    returnStatements.Add(nextStatement);
                }
            }

            return (Statement[])returnStatements.ToArray(typeof(Statement));
        }

        /// <summary>
        /// Request any existing Statements that share any of the attempted to be inserted statement's Statement Ids. 
        /// 
        /// The result of this method will facilitate duplicate and invalid
        /// Statement Id (duplicate Statement Id's where the incoming statement does not perfectly match the existing
        /// Statement). We want Storage facilities to handle this rather than do it via opaque calls to the storage
        /// while we are doing some logic in the middle of StoreStatements because then we could be actually storing
        /// Statements if the subsequent call doesn't fail.
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="incomingStatements">incoming statements, from which we will determine our search</param>
        /// <returns>A mapping of ID to Statement, containing only those incoming statements that attempted to be inserted with existing IDs</returns>
        private IDictionary<string, Statement> GetExistingStatementsById(TCAPIContext ctx, Statement[] incomingStatements) {
            //pick out the ids
            ArrayList ids = new ArrayList();
            for (int statementIndex = 0; statementIndex < incomingStatements.Length; statementIndex++) {
                Statement currStatement = incomingStatements[statementIndex];
                if (!String.IsNullOrEmpty(currStatement.Id)) {
                    ids.Add(currStatement.Id);
                }
            }

            // Statements without an id are left out, so this array may be empty.
            string[] existingIds = Storage.GetExistingStatementIds((string[])ids.ToArray(typeof(System.String)));
            Statement[] existingStatements = Storage.GetStatements(ctx, existingIds);

            //results to ordered map
            IDictionary<string, Statement> results = new Dictionary<string, Statement>();
            foreach (Statement s in existingStatements) {
                results.Add(s.Id, s);
            }

            return results;
        }

        /// <summary>
        /// Takes a look at the list of voided statements and brings the other statements in line if need be; sets
        /// voiding flags on the other statements/checks for trying to void void statements; throws 
        /// NotFoundException if any existing statements cannot be found
        /// </summary>
        /// <param name="ctx">Context of the reqeust</param>
        /// <param name="voidingStatements">Statements with verb Voiding</param>
        /// <param name="statementsToStore">The array of statements being inserted</param>
        private void HandleVoidingStatements(TCAPIContext ctx, ArrayList voidingStatements, ArrayList statementsToStore) {

            // add all the ids to be voided
            Set<string> statementIdsToVoid = new Set<string>();
            for (int i = 0; i < voidingStatements.Count; i++) {
                Statement statement = (Statement)voidingStatements[i];
                // Object is cast to TargetedStatement; any other object type makes this cast
                // throw.
                statementIdsToVoid.Add(((TargetedStatement)statement.Object).Id);
            }

            //set the voided flag to true in the statements to store if they are voided,
            //and check to make sure the statement they are trying to void isn't another void statement
            for (int i = 0; i < statementsToStore.Count; i++) {
                Statement storeableStatement = (Statement)statementsToStore[i];

                if (statementIdsToVoid.Contains(storeableStatement.Id)) {
                    if (storeableStatement.GetVerbAsEnum().Equals(StatementVerb.Voided)) {
                        throw new InvalidArgumentException("Cannot issue void statement against existing void statement with ID: " + storeableStatement.Id);
                    } else {
                        //void the statement
                        storeableStatement.Voided = new NullableBoolean(true);

                        //remove the statement from the statements to void list (since it is transtient it stays in the result set)
                        statementIdsToVoid.Remove(storeableStatement.Id);
                    }
                }
            }

            //make sure to get list of existing ids to void...
            string[] toVoidArr = (string[])statementIdsToVoid.ToArray(typeof(string));
            string[] existingIds = Storage.GetExistingStatementIds(toVoidArr);
            //make sure we got all the ids
            if (existingIds.Length < toVoidArr.Length) {
                ArrayList missingIds = new ArrayList();
                Set<string> existingIdSet = new Set<string>(existingIds);
                foreach (String currToVoid in toVoidArr) {
                    if (!existingIdSet.Contains(currToVoid)) {
                        missingIds.Add(currToVoid);
                    }
                }

                throw new NotFoundException("The following statements were to be voided, but could not be found: " + String.Join(", ", (string[])missingIds.ToArray(typeof(string))));
            } else {
                Storage.VoidStatements(ctx, toVoidArr);
            }
        }

        /// <summary>
        /// Get statements with the given ids
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="statementIds">Ids to use to select Statements</param>
        /// <returns>Array of Statement objects retrieved from storage</returns>
        public Statement[] GetStatements(TCAPIContext ctx, String[] statementIds) {
            foreach (String id in statementIds) {
                // 36 is the length of a GUID in its hyphenated form, which is what
                // Guid.NewGuid().ToString() produces for generated ids. Only the length is
                // checked, not the characters.
                if (id.Length != 36) {
                    throw new InvalidArgumentException("statementId " + id + " is not valid");
                }
            }

            return Storage.GetStatements(ctx, statementIds);
        }

        /// <summary>
        /// Perform a query according to the query object to retrieve Statements
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="queryObject">StatementQueryObject detailing the requirements of the statement being requested</param>
        /// <returns>StatementResult object containing the statements found and any continue token information</returns>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject) {
            string continueToken = queryObject.ContinueToken;

            // if this is the response to a continue request, then pick up where we left off...
            ContinueInformation ci = null;
            String lastStatementId = null;
            if (continueToken != null) {
                ci = Storage.GetContinueInformation(continueToken);
                if (ci == null) {
                    throw new InvalidArgumentException("ContinueToken");
                }
                queryObject = ci.StatementQueryObject;
                lastStatementId = ci.LastStatementIdReturned;
            }

            //Note: query limit of zero is same as query limit equal to max query limit configured
            //Set query limit of provided query object to the max query limit if the incoming query object is set to zero
            //Need to do this here before we create continue token to get accurate continue token information
            if (queryObject.Limit <= 0) {
                // A limit of zero or less means the configured maximum, and the Math.Min below
                // caps larger limits. With a maximum of 500, a request of 0 or 800 becomes 500 and
                // a request of 50 stays 50. This runs before the continue token is built so the
                // saved query carries the effective limit.
                queryObject.Limit = GetMaxQueryLimit();
            }

            //Then check the query object's limit to make sure it is not greater that the max query limit for this storage and
            //set it to the max limit if it is greater than that limit
            queryObject.Limit = Math.Min(queryObject.Limit, GetMaxQueryLimit());

            //get the results of the query
            StatementsResult result = Storage.GetStatements(ctx, queryObject, lastStatementId);

            //if we hit the query limit, create a continue token, store it in as continuation, and return it in the result.
            if ((queryObject.Limit > 0) &&                            //user imposed a limit AND
                ((queryObject.Limit == result.Statements.Length))) { //we returned that many items...

                //Create continue token and save the ContinueInformation in the storage
                var ci2 = new ContinueInformation();
                // A token is issued whenever a page comes back exactly full, even if nothing is
                // left. With 1000 matches and a limit of 500, pages one and two each carry a token
                // and page three is empty with none. Every full page saves a new token; earlier
                // ones are not removed here.
                ci2.ContinueToken = Guid.NewGuid().ToString();
                ci2.LastStatementIdReturned = result.Statements[result.Statements.Length - 1].Id;
                ci2.StatementQueryObject = queryObject;
                Storage.SaveContinueInformation(ci2);

                Logger.InfoFormat("Adding continue token = {0} to result", ci2.ContinueToken);
                result.ContinueToken = ci2.ContinueToken;
            }

            return result;
        }
        #endregion

        #region Document Methods
        /// <summary>
        /// Get a document from storage using with given stateId and profileId.
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="documentContext">DocumentContext holding document information to determine kind of document</param>
        /// <param name="documentId">State or profile Id to retrieve document from storage</param>
        /// <returns>the requested profile document</returns>
        public Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, String documentId) {
            // The id is checked before the context, so a request missing both reports the id.
            CheckMissingArgument(documentId, "state or profile ID");
            ValidateDocumentContext(documentContext);

            //retrieve the document
            Document document = Storage.GetDocument(ctx, documentContext, documentId);

            if (document == null) {
                throw new NotFoundException(documentContext + ": " + documentId);
            }

            return document;
        }

        /// <summary>
        /// Do a search and get the ids of all documents matching the given criteria.
        /// </summary>
        /// <param name="documentContext">Document context for document list to be retrieved of</param>
        /// <param name="since">NullableDataTime detailing documents to be retrieved must have been updated since this time</param>
        /// <returns>list of documents ids for documents matching context and in need of updates since 'since'</returns>
        public String[] GetDocumentIds(DocumentContext documentContext, NullableDateTime since) {
            ValidateDocumentContext(documentContext);
            return Storage.GetDocumentIds(documentContext, since);
        }

        /// <summary>
        /// Save a document in storage
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="document">Document to be saved in storage</param>
        /// <param name="updateTag">Update tag id to safely apply updates to storage</param>
        /// <param name="mustNotExist">Determines whether or not the document should or should not exist in Storage</param>
        public void SaveDocument(TCAPIContext ctx, Document document, String updateTag, bool mustNotExist) {
            // Contents must be set, because the SHA-1 hex hash and the length below are both taken
            // from it.
            ValidateDocumentContext(document.Context);

            //Set the content's hash and length and set the updated timestamp
            document.ContentHash = EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(document.Contents));
            document.ContentLength = document.Contents.Length;
            document.Updated = DateTime.UtcNow;
            // The stored Authority is always the asserter's, whatever the document carried.
            document.Authority = ctx.Asserter.Authority;

            Logger.DebugFormat("Saving document {0} : {1}", document.Id, document);

            Storage.SaveDocument(ctx, document, updateTag, mustNotExist);

            // The stored-document event is raised only after the storage save returns without
            // throwing.
            Integration.Implementation.TinCanDocumentStored(new global::TorsaNor.ScormContentPlayer.Logic.TinCan.Documents.DocumentStoredEvent(ctx.UpConvert(), document.UpConvert()));
        }

        /// <summary>
        /// Delete an individual document from storage
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="documentContext">Context of the document to be deleted from Storage</param>
        /// <param name="documentId">Document id of the document to be deleted from storage</param>
        public void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, String documentId) {
            ValidateDocumentContext(documentContext);
            Storage.DeleteDocument(ctx, documentContext, documentId);
        }

        /// <summary>
        /// Delete all documents in the given context from storage.
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="documentContext">Context of the documents to be deleted</param>
        public void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext) {
            ValidateDocumentContext(documentContext);
            Storage.DeleteDocuments(ctx, documentContext);
        }
        #endregion

        #region Activity Methods
        /// <summary>
        /// Get the activity with the specified id
        /// </summary>
        /// <param name="activityId">Activity id used to select a particular activity</param>
        /// <returns>The selected activity; throws NotFoundException if it was not in Storage</returns>
        public TinCanActivity GetActivity(String activityId) {
            if (String.IsNullOrEmpty(activityId)) { throw new MissingArgumentException("activityId"); }

            //Get the activity from storage
            TinCanActivity returnObj = Storage.GetActivity(activityId);
            if (returnObj == null) { throw new NotFoundException("Activity with id \"" + activityId + "\" not found"); }

            return returnObj;
        }

        /// <summary>
        /// Retrieves statistical information for Activities with the provided activity IDs if they are
        /// stored
        /// </summary>
        /// <param name="activityIds">just Activity IDs to try to retrieve info for</param>
        /// <returns>Mapping of ids to Activity, containing only those Activities that were found in storage</returns>
        public IDictionary<String, TinCanActivity> GetActivities(ICollection<String> activityIds) {
            // An empty collection returns an empty map without calling storage.
            if (activityIds.Count == 0) { return new Dictionary<string, TinCanActivity>(); }
            return Storage.GetActivities(activityIds);
        }

        /// <summary>
        /// Stores provided array of Activities in storage
        /// </summary>
        /// <param name="ctx">Context of the request</param>
        /// <param name="activities">activities to store.</param>
        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities) {
            // Every activity is validated before any is stored, so one invalid activity stops the
            // whole array.
            foreach (TinCanActivity activity in activities) { activity.Validate(); }
            Storage.StoreActivities(ctx, activities);
        }
        #endregion

        #region Actor methods
        /// <summary>
        /// Gets an Actor object for the given actor
        /// </summary>
        /// <param name="actor">Actor holding the identifying information of the Actor to be retrieved</param>
        /// <returns>Actor requested</returns>
        public Actor GetActor(Actor actor) {
            if (actor == null) { throw new MissingArgumentException("actor"); }

            Actor rtnActor = Storage.GetActor(actor);
            if (rtnActor == null) { throw new NotFoundException("Actor not found"); }

            return rtnActor;
        }
        #endregion

        #region Utility methods
        private void CheckMissingArgument(object obj, String argName) {
            // For strings, an empty value counts as missing as well as null. Other objects are
            // checked for null only.
            if (obj == null) {
                throw new MissingArgumentException(argName);
            } else if (obj.GetType().Equals(typeof(String)) && String.IsNullOrEmpty((string)obj)) {
                throw new MissingArgumentException(argName);
            }
        }

        private void ValidateDocumentContext(DocumentContext documentContext) {
            // Matching is by exact type, so a subclass of these contexts, or any other
            // DocumentContext type, passes with no checks. A null context throws on GetType.
            Type type = documentContext.GetType();
            if (type.Equals(typeof(StateContext))) {
                StateContext sc = (StateContext)documentContext;
                CheckMissingArgument(sc.ActivityId, "activityId");
                CheckMissingArgument(sc.Actor, "actor");
                return;
            } else if (type.Equals(typeof(ActivityProfileContext))) {
                CheckMissingArgument(((ActivityProfileContext)documentContext).ActivityId, "activityId");
                return;
            } else if (type.Equals(typeof(ActorProfileContext))) {
                CheckMissingArgument(((ActorProfileContext)documentContext).Actor, "actor");
            }
        }
        #endregion
    }
}
