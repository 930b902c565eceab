using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Queue kept in one shared table, partitioned by queue_id. Entries stay in the table while
    /// handed out and are only removed by Ack or after exceeding the retry limit.
    /// </summary>
    public class SqlSimpleQueue : MessageQueue
    {
        private readonly MessageQueueDefinition _queueType;
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SqlSimpleQueue));
        private static ISystemSettings _systemSettings;
        private static JsonConverter _jsonConverter = new JsonConverter();

        private readonly DataHelperFactory _dataHelperFactory;

        private readonly string _queueTable;

        static SqlSimpleQueue()
        {
            _systemSettings = ConfigurationManager.GetSystemSettings();
        }
        public SqlSimpleQueue(MessageQueueDefinition queueType, DataHelperFactory dataHelperFactory)
        {
            _queueType = queueType;
            _dataHelperFactory = dataHelperFactory;
            // Set off so the factory's helpers do not apply tenancy; queue rows are system-wide
            // and scoped only by queue_id.
            _dataHelperFactory.UseTenancyWrapper = false;

            _queueTable = "SystemSimpleQueue";
        }

        public override void SubmitEntries(IList<IMessageQueueEntry> entries)
        {
            DataHelp.IDataHelper sqlHelper = _dataHelperFactory.CreateDataHelper();
            // All entries of one call are committed together, so a failure leaves none of them
            // queued.
            using (DataHelperTransaction transaction = new DataHelperTransaction(sqlHelper))
            {
                SimpleQueryHelper queryHelper = SimpleQueryHelper.GetSystemQueryHelper(sqlHelper, _queueTable);

                foreach (MessageQueueEntry entry in entries)
                {
                    queryHelper.InsertReturnIdentity("entry_id", 
                        new EngineSPParam("queue_id", _queueType.QueueId), 
                        new EngineSPParam("visible_after", 0L),
                        new EngineSPParam("queue_entry", entry.Contents)
                        );
                }

                transaction.Commit();
            }
        }

        public override IDictionary<string, IMessageQueueEntry> ConsumeEntries(int maxEntries)
        {
            IDictionary<string, IMessageQueueEntry> consumedEntries = new Dictionary<string, IMessageQueueEntry>();

            DataHelp.IDataHelper sqlHelper = _dataHelperFactory.CreateDataHelper();

            long currentTimeMs = DateUtil.MillisecondsSinceEpoch;

            // search for all entries that haven't been consumed and are ready to be consumed
            string selectSql = "SELECT entry_id, visible_after, tries, queue_entry " +
                               "FROM " + _queueTable + 
                               " WHERE queue_id = @queue_id AND " +
                               "visible_after < @visible_after " +
                               "ORDER BY entry_id";

            ArrayList selectParams = new ArrayList();
            selectParams.Add(new EngineSPParam("queue_id", _queueType.QueueId));
            selectParams.Add(new EngineSPParam("visible_after", currentTimeMs));

            // Limits the read to maxEntries rows in entry_id order, so older entries are handed
            // out first.
            DataHelp.DbRow[] dbRows = sqlHelper.ExecuteSQLReturnDbRows(selectSql, selectParams, maxEntries, 1);

            // for each matching entry, update the visible_after time so another consumer
            // doesn't grab it, then delete it, and keep it in memory for the next caller
            // of the consume message
            //
            // we use a retry strategy so incrementally add a delay each time
            // an entry is consumed
            foreach (DataHelp.DbRow dbRow in dbRows)
            {
                String entryId = dbRow.GetString("entry_id");
                String queueJson = dbRow.GetString("queue_entry");

                MessageQueueEntry entry = null;
                try
                {
                    entry = (MessageQueueEntry)_jsonConverter.DeserializeJSON(queueJson, _queueType.EntryType);
                    entry.EntryId = entryId;
                }
                catch (Exception e)
                {
                    Logger.WarningFormat("{0} queue item {1} could not be read: {2}", _queueType.QueueId, entryId, e.Message);
                }

                int tries = dbRow.GetInt("tries");
                // Delay doubles per try. With an initial delay of 5 seconds: tries 0 gives 5000
                // ms, tries 3 gives 40000 ms. The product is computed in int, so large tries or
                // delays can overflow before widening to long.
                long visibleAfter = currentTimeMs + _systemSettings.SimpleQueueRetryInitialDelaySeconds*1000*(int)Math.Pow(2, tries);

                // An entry is handed out up to SimpleQueueMaxTries + 1 times (tries 0 through the
                // maximum) before being dropped.
                if (tries <= _systemSettings.SimpleQueueMaxTries)
                {

                    // update the visible after time and the increment the tries count,
                    // and ensure via the where clause that another consumer didn't
                    // beat us to the punch
                    string updateSql = "UPDATE " + _queueTable +
                                       " SET visible_after = @visible_after, " +
                                       "tries = @tries + 1 " +
                                       "WHERE entry_id = @entry_id AND tries = @tries";

                    ArrayList updateParams = new ArrayList();
                    updateParams.Add(new EngineSPParam("entry_id", entryId));
                    updateParams.Add(new EngineSPParam("tries", tries));
                    updateParams.Add(new EngineSPParam("visible_after", visibleAfter));

                    int numUpdated = sqlHelper.ExecuteSQLNonQuery(updateSql, updateParams);

                    // no rows update - someone beat us to the punch - silently continue
                    // since other has already consumed the value
                    if (numUpdated == 1)
                    {
                        // add this entry to the collection to return at the end
                        //
                        // do NOT delete it until the consumer has acked that it has completed
                        // successfully
                        if (entry != null)
                        {
                            consumedEntries.Add(entryId, entry);
                        }
                    }
                    else
                    {
                        Logger.DebugFormat(
                            "ConsumeEntries: Expected to find 1 row to update with entry id {0} and tries {1}, but found {2}. This is presumably due to another process grabbing this entry after we identified it for processing.",
                            entryId, tries, numUpdated);
                    }
                }
                else
                {
                    // this entry has issues - delete it with the assumption
                    // an operator will intervene

                    string deleteSql = "DELETE FROM " + _queueTable +
                                       " WHERE entry_id = @entry_id " +
                                       " AND tries = @tries";

                    ArrayList deleteParams = new ArrayList();
                    deleteParams.Add(new EngineSPParam("entry_id", entryId));
                    deleteParams.Add(new EngineSPParam("tries", tries));

                    // no need to check update count as a competing consumer either has
                    // or will delete the entry
                    sqlHelper.ExecuteSQLNonQuery(deleteSql, deleteParams);

                    Logger.WarningFormat("{0} queue item {1} deleted after exceeding retry threshold of {2}, details: {3}", _queueType.QueueId, entryId, _systemSettings.SimpleQueueMaxTries, new ToStringWrapper(queueJson));
                }
            }

            Logger.DebugFormat("Dequeued {0} '{1}' queue entries", consumedEntries.Count, _queueType.QueueId);
            return consumedEntries;
        }

        public override int CountForReporting()
        {
            string sql = "SELECT COUNT(*) " +
                               "FROM " + _queueTable +
                               " WHERE queue_id = @queue_id";

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("queue_id", _queueType.QueueId));

            DataHelp.IDataHelper sqlHelper = _dataHelperFactory.CreateDataHelper();
            return sqlHelper.ExecuteSQLReturnInt(sql, parameters);
        }

        /// <summary>
        /// Deletes by entry ID only; acking an entry that is already gone does nothing.
        /// </summary>
        public override void Ack(IMessageQueueEntry entry, string details)
        {
            DataHelp.IDataHelper sqlHelper = _dataHelperFactory.CreateDataHelper();

            string deleteSql = "DELETE FROM " + _queueTable + " " + 
                                           "WHERE entry_id = @entry_id";

            ArrayList deleteParams = new ArrayList();
            deleteParams.Add(new EngineSPParam("entry_id", entry.EntryId));
            
            // no need to check to see if the entry actually exists
            // as it's value to the Ack'ing process
            sqlHelper.ExecuteSQLNonQuery(deleteSql, deleteParams);
        }

        /// <summary>
        /// Nothing is reset here: a failed entry reappears once its visible_after passes, and its
        /// tries count keeps growing toward the drop limit.
        /// </summary>
        public override void Nack(IMessageQueueEntry entry, string details, Exception cause)
        {
            // no op for now - the sql simple queue handles this by the visible after
            // and number of tries values
        }
    }
}
