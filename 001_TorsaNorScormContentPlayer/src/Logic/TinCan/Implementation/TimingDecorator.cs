/*
 * Times each storage call by forwarding it unchanged to a wrapped ITCAPIStorage and writing the
 * elapsed milliseconds to a debug log. Every timed method reads the current UTC time as epoch
 * milliseconds, then delegates inside a try block. It calls LogTime in a finally block, so a
 * duration is logged whether the wrapped call returns or throws, and any exception still reaches
 * the caller. The wrapped instance is set once at construction and is the only per-instance state.
 * The static logger is shared by all instances. GetStorageFacilities and the two-argument
 * StoreStatements overload are not timed themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using TorsaNor.ScormContentPlayer.Util;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

using TorsaNor.ScormContentPlayer.Logic.Logging;

using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
    /// <summary>
    /// Collects timing information for remote calls
    /// </summary>
    public class TimingDecorator : ITCAPIStorage, ITCAPI
    {
        /// <summary>
        /// Static, so every decorator instance writes through one logger obtained for the
        /// TimingDecorator type.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TimingDecorator));

        /// <summary>
        /// The object that does the real work; every timed method passes its arguments to it
        /// unchanged and returns its result as is.
        /// </summary>
        private ITCAPIStorage _wrapped;

        /// <summary>
        /// Wrap a TCAPIStorage object!
        /// </summary>
        /// <param name="wrapped">TCAPIStorage object to wrap</param>
        public TimingDecorator(ITCAPIStorage wrapped)
        {
            // There is no null check here. A null wrapped object shows up only when a forwarded
            // call dereferences it, as a NullReferenceException inside the try block, and a timing
            // line is still logged.
            _wrapped = wrapped;
        }

        /// <summary>
        /// Returns the wrapped object itself rather than this decorator, so calls made through the
        /// returned reference are not timed or logged.
        /// </summary>
        public ITCAPIStorage GetStorageFacilities()
        {
            return _wrapped;
        }

        public AboutDocument About(TCAPIContext ctx)
        {
            // The start time is captured before entering the try, so the finally block always has
            // a value to subtract from.
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            // The wrapped call completes before finally runs, so the logged duration covers all of
            // it. If the call throws, finally logs first and the exception then propagates.
            try
            {
                return _wrapped.About(ctx);
            }
            finally
            {
                // Both readings are whole milliseconds, so a call lasting under a millisecond can
                // log as "About executed in 0ms".
                LogTime(startTime, "About");
            }
        }

        public ContinueInformation GetContinueInformation(String continueToken)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetContinueInformation(continueToken);
            }
            finally
            {
                LogTime(startTime, "GetContinueInformation");
            }
        }

        /// <summary>
        /// Void operations use the same try/finally shape, so a failed save still produces a timing
        /// line before the exception reaches the caller.
        /// </summary>
        public void SaveContinueInformation(ContinueInformation continueInfo)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.SaveContinueInformation(continueInfo);
            }
            finally
            {
                LogTime(startTime, "SaveContinueInformation");
            }
        }

        /// <summary>
        /// In this paged query overload, lastStatementIdReturned goes straight to the wrapped
        /// storage. The label lists the parameter types so this overload can be told apart from the
        /// other GetStatements variants in the log.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject, String lastStatementIdReturned)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetStatements(ctx, queryObject, lastStatementIdReturned);
            }
            finally
            {
                LogTime(startTime, "GetStatements(StatementQueryObject, Statement)");
            }
        }

        /// <summary>
        /// Returns the array the wrapped storage produces for the requested IDs; the decorator
        /// neither inspects nor copies it.
        /// </summary>
        public String[] GetExistingStatementIds(TCAPIContext ctx, String[] statementIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetExistingStatementIds(ctx, statementIds);
            }
            finally
            {
                LogTime(startTime, "GetExistingStatementIds");
            }
        }

        /// <summary>
        /// This overload passes a null attachments stream to the three-argument overload, which
        /// does the timing, so one call yields one log line rather than two.
        /// </summary>
        public String[] StoreStatements(TCAPIContext ctx, Statement[] statements)
        {
            return StoreStatements(ctx, statements, null);
        }

        /// <summary>
        /// Attachments may be null, as when reached from the two-argument overload, and is passed
        /// on as is.
        /// </summary>
        public String[] StoreStatements(TCAPIContext ctx, Statement[] statements, Util.Streaming.MultipartInputStream attachments)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.StoreStatements(ctx, statements, attachments);
            }
            finally
            {
                LogTime(startTime, "StoreStatements");
            }
        }

        /// <summary>
        /// This uses the same label as the three-argument overload, so the log does not show which
        /// StoreStatements variant ran. The duplicate SHA-2 set is forwarded untouched.
        /// </summary>
        public String[] StoreStatements(TCAPIContext ctx, Statement[] statements, Util.Streaming.MultipartInputStream attachments, HashSet<string> duplicateAttachmentSha2s)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.StoreStatements(ctx, statements, attachments, duplicateAttachmentSha2s);
            }
            finally
            {
                LogTime(startTime, "StoreStatements");
            }
        }

        public Statement[] GetStatements(TCAPIContext ctx, String[] statementIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetStatements(ctx, statementIds);
            }
            finally
            {
                LogTime(startTime, "GetStatements(String[])");
            }
        }

        /// <summary>
        /// This unpaged query overload has its own label, distinct from the overload taking
        /// lastStatementIdReturned.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetStatements(ctx, queryObject);
            }
            finally
            {
                LogTime(startTime, "GetStatements(StatementQueryObject)");
            }
        }

        /// <summary>
        /// The DocumentContext is passed through without calling UpConvert, so any conversion is
        /// left to the wrapped storage.
        /// </summary>
        public Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, String documentId)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetDocument(ctx, documentContext, documentId);
            }
            finally
            {
                LogTime(startTime, "GetDocument");
            }
        }

        /// <summary>
        /// The since value is forwarded as given; the decorator applies no filtering of its own.
        /// </summary>
        public String[] GetDocumentIds(TCAPIContext ctx, DocumentContext documentContext, NullableDateTime since)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetDocumentIds(ctx, documentContext, since);
            }
            finally
            {
                LogTime(startTime, "GetDocumentIds");
            }
        }

        /// <summary>
        /// updateTag and mustNotExist reach the wrapped storage unchanged. If it throws, the time
        /// is logged first and the exception then propagates.
        /// </summary>
        public void SaveDocument(TCAPIContext ctx, Document document, String updateTag, Boolean mustNotExist)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.SaveDocument(ctx, document, updateTag, mustNotExist);
            }
            finally
            {
                LogTime(startTime, "SaveDocument");
            }
        }

        public void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, String documentId)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.DeleteDocument(ctx, documentContext, documentId);
            }
            finally
            {
                LogTime(startTime, "DeleteDocument");
            }
        }

        /// <summary>
        /// This is a single wrapped call, so the log shows one duration for the whole operation
        /// however many documents it touches.
        /// </summary>
        public void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.DeleteDocuments(ctx, documentContext);
            }
            finally
            {
                LogTime(startTime, "DeleteDocuments");
            }
        }

        /// <summary>
        /// Same signature as SaveDocument; it differs only in the wrapped method called and its log
        /// label.
        /// </summary>
        public void MergeDocument(TCAPIContext ctx, Document document, String updateTag, Boolean mustNotExist)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.MergeDocument(ctx, document, updateTag, mustNotExist);
            }
            finally
            {
                LogTime(startTime, "MergeDocument");
            }
        }

        /// <summary>
        /// Takes no TCAPIContext, matching the wrapped method; the ID is forwarded as given.
        /// </summary>
        public TinCanActivity GetActivity(String activityId)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActivity(activityId);
            }
            finally
            {
                LogTime(startTime, "GetActivity");
            }
        }

        public IDictionary<String, TinCanActivity> GetActivities(ICollection<String> activityIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActivities(activityIds);
            }
            finally
            {
                // This batch lookup logs under the label GetActivity, the same as the single-ID
                // method above, so the two share one name in the log.
                LogTime(startTime, "GetActivity");
            }
        }

        public Person GetActor(TCAPIContext ctx, Actor actor)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActor(ctx, actor);
            }
            finally
            {
                LogTime(startTime, "GetActor");
            }
        }

        /// <summary>
        /// isCanonical is forwarded unchanged; the decorator adds nothing beyond the timing line.
        /// </summary>
        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities, bool isCanonical)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.StoreActivities(ctx, activities, isCanonical);
            }
            finally
            {
                LogTime(startTime, "StoreActivities");
            }
        }

        /// <summary>
        /// Both actionParams (an untyped IDictionary) and the Object result pass through without
        /// inspection.
        /// </summary>
        public Object PerformExtendedAction(TCAPIContext ctx, IDictionary actionParams)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.PerformExtendedAction(ctx, actionParams);
            }
            finally
            {
                LogTime(startTime, "PerformExtendedAction");
            }
        }

        public ActivityProvider[] GetAllActivityProviders()
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetAllActivityProviders();
            }
            finally
            {
                // Logged as GetActivityProviders rather than the method name, which matters when
                // searching the log.
                LogTime(startTime, "GetActivityProviders");
            }
        }

        public ActivityProvider GetActivityProvider(String key)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActivityProvider(key);
            }
            finally
            {
                LogTime(startTime, "GetActivityProvider");
            }
        }

        public void SaveActivityProviders(ActivityProvider[] providers)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.SaveActivityProviders(providers);
            }
            finally
            {
                LogTime(startTime, "SaveActivityProviders");
            }
        }

        /// <summary>
        /// Deleting providers here does not call DeleteActivityProviderPermissions, so a caller
        /// wanting both removed must call both.
        /// </summary>
        public void DeleteActivityProviders(String[] providerIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                 _wrapped.DeleteActivityProviders(providerIds);
            }
            finally
            {
                LogTime(startTime, "DeleteActivityProviders");
            }
        }

        public void DeleteActivityProviderPermissions(String[] providerIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.DeleteActivityProviderPermissions(providerIds);
            }
            finally
            {
                LogTime(startTime, "DeleteActivityProviderPermissions");
            }
        }

        public IDictionary<string, IList<string>> GetActivityProviderIds(string[] activityIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                // Returns the same dictionary instance the wrapped storage built.
                return _wrapped.GetActivityProviderIds(activityIds);
            }
            finally
            {
                LogTime(startTime, "GetActivityProviderIds");
            }
        }

        public IDictionary<string, IList<string>> GetProvidedActivityIds(string[] providerIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetProvidedActivityIds(providerIds);
            }
            finally
            {
                LogTime(startTime, "GetProvidedActivityIds");
            }
        }

        public IDictionary<string, TinCanPermissions> GetActivityProviderPermissions(string[] providerIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActivityProviderPermissions(providerIds);
            }
            finally
            {
                LogTime(startTime, "GetActivityProviderPermissions");
            }
        }

        /// <summary>
        /// The whole permissions map goes to the wrapped storage in one call and is timed as one
        /// operation.
        /// </summary>
        public void SaveActivityProviderPermissions(IDictionary<string, TinCanPermissions> permissionsMap)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.SaveActivityProviderPermissions(permissionsMap);
            }
            finally
            {
                LogTime(startTime, "SaveActivityProviderPermissions");
            }
        }

        public void AssociateActivities(IDictionary<string, IList<string>> providerMap)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.AssociateActivities(providerMap);
            }
            finally
            {
                LogTime(startTime, "AssociateActivities");
            }
        }

        /// <summary>
        /// Takes the same provider-to-activities map shape as AssociateActivities and is timed the
        /// same way.
        /// </summary>
        public void DisassociateActivities(IDictionary<string, IList<string>> providerMap)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.DisassociateActivities(providerMap);
            }
            finally
            {
                LogTime(startTime, "DisassociateActivities");
            }
        }

        /// <summary>
        /// The stream is handed straight back, so the logged time covers obtaining it, not the
        /// caller's later reads.
        /// </summary>
        public Util.Streaming.InputStream GetAttachment(String attachmentKey)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetAttachment(attachmentKey);
            }
            finally
            {
                LogTime(startTime, "GetAttachment");
            }
        }

        /// <summary>
        /// The stream is neither read nor disposed here; consuming and closing it is left to the
        /// wrapped storage or the caller.
        /// </summary>
        public void SetAttachment(String attachmentKey, Util.Streaming.InputStream inStream)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.SetAttachment(attachmentKey, inStream);
            }
            finally
            {
                LogTime(startTime, "SetAttachment");
            }
        }

        /// <summary>
        /// key1 and key2 are forwarded in the same order; the decorator checks neither key.
        /// </summary>
        public void MoveAttachment(String key1, String key2)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.MoveAttachment(key1, key2);
            }
            finally
            {
                LogTime(startTime, "MoveAttachment");
            }
        }

        public void DeleteAttachment(String attachmentKey)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.DeleteAttachment(attachmentKey);
            }
            finally
            {
                LogTime(startTime, "DeleteAttachment");
            }
        }

        /// <summary>
        /// Even this existence check is timed, adding one debug line per call.
        /// </summary>
        public bool AttachmentExists(String attachmentKey)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.AttachmentExists(attachmentKey);
            }
            finally
            {
                LogTime(startTime, "AttachmentExists");
            }
        }

        /// <summary>
        /// started must come from the same DateUtil conversion so that the difference is in
        /// milliseconds.
        /// </summary>
        private void LogTime(long started, String message)
        {
            // Read after the wrapped call finishes; for example, started 1000 and ended 1042 logs
            // "GetActor executed in 42ms".
            long ended = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            // The arguments, including the subtraction, are evaluated before DebugFormat is
            // called, even when debug output is off.
            Logger.DebugFormat("{0} executed in {1}ms", message, ended - started);
        }

    }

}
