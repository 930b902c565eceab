/*
 * Batch worker that reads the xAPI statements a batch lists for each tenant from the object store
 * and collects every attachment on them into the same payload. ProcessBatch walks the tenants that
 * have statement IDs. For each one, GetStatements fetches and deserializes the statements in a
 * single multi-get, and the attachments are added under the same tenant ID in
 * AttachmentsByTenantId, where TenantizeFileStoreAttachmentsWorker reads them. If fewer statements
 * come back than were asked for, the worker either throws or reports a warning, depending on
 * FailOnMissingXapiStatements.
 */
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.TenantizeAttachments
{
    /// <summary>
    /// Fetches attachment metadata from statements stored in the the object store.
    /// </summary>
    public class FetchAttachmentMetdataWorker
        : AbstractBatchWorker<TenantizeAttachmentsPayload>
    {
        public override WorkerType Type
        {
            get { return WorkerType.ReadsFromTargetDatabase; }
        }

        public override void ProcessBatch(Batch<TenantizeAttachmentsPayload> batch)
        {
            TenantizedList<string> ids = batch.Payload.StatementIdsByTenantId;
            
            foreach (int tenantId in ids.TenantIdsWithItems)
            {
                // Reads through batch.Payload again, but this is the same list as ids.
                ICollection<string> tenantStatementIds = batch.Payload.StatementIdsByTenantId.GetItems(tenantId);
                var statements = GetStatements(tenantId, tenantStatementIds);
                foreach (V10_Statement statement in statements)
                {
                    // Statements with no attachments add nothing; a statement with several
                    // attachments adds each one.
                    if (statement.Attachments == null) continue;
                    
                    foreach (var attachment in statement.Attachments)
                    {
                        batch.Payload.AttachmentsByTenantId.Add(tenantId, attachment);
                    }
                }
            }
        }

        private IList<V10_Statement> GetStatements(int tenantId, ICollection<string> statementIds)
        {
            // Keys are generated for the V1_0_x version family, matching the V10_Statement type
            // the results are deserialized into.
            ObjectKeyMapper keyMapper = new ObjectKeyMapper(TinCanVersionFamily.V1_0_x);
            var config = ExternalConfiguration.Create(tenantId);
            
            // We're going to be working with a Modern-era tenant data location configuration, so
            // we need to explicitly tell the ObjectStoreFactory to give us a datacenter-aware object
            // store.
            IMultiCapableObjectStore store = (IMultiCapableObjectStore)ExpirableObjectStoreFactory.GetTinCanObjectStore(config);
            
            // All IDs are turned into object keys in one call, in the collection's enumeration
            // order.
            string[] statementKeys = keyMapper.StatementObjectKeys(ToArray(statementIds));

            // Only the values of this dictionary are used below, so the statements are not tied
            // back to the IDs that were requested.
            IDictionary<string, object> dict = store.getMulti(statementKeys);
            IList<V10_Statement> statements = new List<V10_Statement>();
            JsonConverter converter = TinCanJsonConverter.Instance;
            foreach (string serialized in dict.Values)
            {
                // Each stored value is cast to string by the foreach and deserialized as a
                // V10_Statement; a non-string value would raise InvalidCastException.
                V10_Statement statement = (V10_Statement)converter.DeserializeJSON(serialized, typeof(V10_Statement));
                statements.Add(statement);
            }

            // Example: requesting 10 IDs and getting 8 statements gives "Found fewer statements
            // (8) than expected (10) ...".
            if (statements.Count != statementIds.Count)
            {
                string message = "Found fewer statements (" + statements.Count + ") than expected (" +
                                 statementIds.Count + ") when querying the object store for tenantID " + tenantId;
                
                // When set, the exception ends processing of this batch; otherwise a warning is
                // reported and the partial list is returned.
                if (ConfigurationManager.GetUpgradeSettings().FailOnMissingXapiStatements)
                    throw new System.InvalidOperationException(message);
                
                UpgradeFacilities.Instance.ReportWarning(message);
            }

            return statements;
        }

        /// <summary>
        /// Java collections autoconvert to a matching array, but C# doesn't support that, so 
        /// we need to do it by hand.
        /// </summary>
        /// <param name="strings"></param>
        /// <returns></returns>
        private static string[] ToArray(ICollection<string> strings)
        {
            // The array is sized from Count before copying, so the collection must not change
            // during the copy.
            string[] result = new string[strings.Count];
            int i = 0;
            foreach (string s in strings)
            {
                result[i++] = s;
            }
            return result;
        }
    }
}
