/*
 * Exposes Tin Can statement, document, activity and actor storage through ITCAPIStorage and
 * ITCAPI. Nearly every interface method forwards unchanged to one of four storage components built
 * in the constructor. Actor and activity storage are shared: statement and document storage
 * receive the same instances, so activity and actor handling are shared across all four.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Implementation
{
    public class ComponentImplementation : ITCAPIStorage, ITCAPI
    {
        /// <summary>
        /// Actor and activity storage must be created first, because the statement and document
        /// storage constructors take them.
        /// </summary>
        public ComponentImplementation(TinCanFacilities tcFacilities)
        {
			this.ActorStorage      = new ActorStorage(tcFacilities);
			this.ActivityStorage   = new ActivityStorage(tcFacilities);
			this.StatementStorage  = new StatementStorage(tcFacilities, this.ActorStorage, this.ActivityStorage);
			this.DocumentStorage   = new DocumentStorage(tcFacilities, this.ActorStorage, this.ActivityStorage);

		}


		/// <summary>
		/// Private setters mean only the constructor assigns these four components.
		/// </summary>
		public ActorStorage    ActorStorage    { get; private set;}
		public StatementStorage  StatementStorage  { get; private set;}
		public ActivityStorage   ActivityStorage   { get; private set;}
		public DocumentStorage   DocumentStorage   { get; private set;}


        /// <summary>
        /// Returns null rather than this object, even though this class itself implements
        /// ITCAPIStorage.
        /// </summary>
        public ITCAPIStorage GetStorageFacilities()
        {
            return null;
        }

        public ContinueInformation GetContinueInformation(string continueToken)
        {
			return StatementStorage.GetContinueInformation(continueToken);
        }

        public void SaveContinueInformation(ContinueInformation continueInfo)
        {
    		StatementStorage.SaveContinueInformation(continueInfo);
        }

        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject,
                                              string lastStatementIdReturned)
        {
			return StatementStorage.GetStatements(ctx, queryObject, lastStatementIdReturned);
        }

        public string[] GetExistingStatementIds(string[] statementIds)
        {
			return StatementStorage.GetExistingStatementIds(statementIds);
        }

        public void VoidStatements(TCAPIContext ctx, String[] statementIds)
        {
			// Passes null as the third argument, which the two-argument interface method has no
			// way to supply.
			StatementStorage.VoidStatements(ctx, statementIds, null);
        }

		public String[] StoreStatements(TCAPIContext ctx, Statement[] statements)
		{
			return StatementStorage.StoreStatements(ctx, statements);
		}

		public Statement[] GetStatements(TCAPIContext ctx, String[] statementIds)
		{
			return StatementStorage.GetStatements(ctx, statementIds);
		}

		public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject)
		{
			return StatementStorage.GetStatements(ctx, queryObject);
		}

        public Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId)
        {
			return DocumentStorage.GetDocument(ctx, documentContext, documentId);
        }

        public string[] GetDocumentIds(DocumentContext documentContext, NullableDateTime since)
        {
			return DocumentStorage.GetDocumentIds(documentContext, since);
        }

        public void SaveDocument(TCAPIContext ctx, Document document, String updateTag, bool mustNotExist)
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

        public TinCanActivity GetActivity(string activityId)
        {
            return ActivityStorage.GetActivity(activityId);
        }

        public IDictionary<string, TinCanActivity> GetActivities(ICollection<string> activityIds)
        {
            // The collection is copied into a Set, so duplicate ids are dropped before the lookup.
            return ActivityStorage.GetActivities(new Set<string>(activityIds));
        }

        public Actor GetActor(Actor actor)
        {
            return ActorStorage.GetActor(actor);
        }

        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities)
        {
            // The map of newly inserted activities built by ActivityStorage is not returned to the
            // caller here.
            ActivityStorage.StoreActivities(ctx, activities);
        }
    }
}
