/*
 * Filters 1.0 statement queries, pairs statements with attachment data on read and write, and
 * turns 0.95 and 0.9 statement JSON into 1.0 statements. Reads and writes meet in
 * attachmentStorage, where data is keyed by ObjectKeyMapper.AttachmentKey(sha2). The write path
 * first collects the sha2s that the statements declare, then checks and stores each multipart
 * part, and last confirms that each required sha2 arrived or is already stored.
 * GetDeclaredAttachments feeds both paths and looks at the statement and at a sub-statement held
 * as its Object.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V095;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Implementation {

    /// <summary>
    /// Storage for 1.0.x statements: the 1.0 query filters (agent, activity, related_*, voided),
    /// attachments (stored by their sha2, checked against the statements that declare them) and the
    /// up-conversion of 0.95 and 0.9 statements read back for a 1.0 client.
    /// </summary>
    public class V10_StatementStorage : StatementStorage {

        /// <summary>
        /// Keyed by ObjectKeyMapper.AttachmentKey(sha2). StoreAttachments writes to it, and both
        /// attachment methods test Exists against it, so data stored by an earlier request counts
        /// for later ones.
        /// </summary>
        private readonly AttachmentStorage attachmentStorage;

        public V10_StatementStorage(TinCanFacilities tcFacilities, ActivityStorage activityStorage, AttachmentStorage attachmentStorage)
            : base(tcFacilities, activityStorage) {
            this.attachmentStorage = attachmentStorage;
        }

        /// <summary>
        /// Activity ids whose definitions may be hosted at their URL are queued for the background
        /// metadata fetcher.
        /// </summary>
        protected override void FetchActivityMetadata(TCAPIContext ctx, ActivityStorage activityStorage, Set<string> activityIds) {
            // A null or empty set submits no job.
            if (activityIds == null || activityIds.Count == 0) {
                return;
            }
            // The work is handed to the shared MetaDataFetcherThread instance as a job rather than
            // done inside this call.
            MetaDataFetcherThread.Instance.SubmitJob(new MetaDataFetcher(ctx, activityStorage, activityIds));
        }

        protected override void AddVersionSpecificQueryParameters(StatementQueryObject queryObject, List<SPParam> spParams) {
            // Voided statements are only returned through voidedStatementId, never in a list.
            spParams.Add(new EngineSPParam("voided", false));

            // Query objects that are not V10_StatementQueryObject get only the voided filter.
            var v10QueryObj = queryObject as V10_StatementQueryObject;
            if (v10QueryObj == null) {
                return;
            }
            if (v10QueryObj.Agent != null) {
                // The agent's internal id is a hex string; the binary parameter needs its bytes.
                byte[] agentId = EncryptUtils.ConvertHexStringToData(v10QueryObj.Agent.GetInternalId());
                // The same id value goes under related_agent_id when RelatedAgents is set, else
                // under agent_id.
                spParams.Add(new SPParam(v10QueryObj.RelatedAgents ? "related_agent_id" : "agent_id", agentId, SPParamType.BINARY));
            }
            if (!String.IsNullOrEmpty(v10QueryObj.Activity)) {
                // The activity is matched by the SHA-1 hash of its id, not by the id text.
                // RelatedActivities picks related_actid_sha1 over target_id.
                byte[] activitySha1 = EncryptUtils.GetSha1Hash(v10QueryObj.Activity);
                spParams.Add(new SPParam(v10QueryObj.RelatedActivities ? "related_actid_sha1" : "target_id", activitySha1, SPParamType.BINARY));
            }
        }

        /// <summary>
        /// Null unless the query asked for attachments; then one entry per distinct sha2 whose data
        /// is stored (attachments given only by fileUrl have none).
        /// </summary>
        protected override List<AttachmentData> GetRequiredAttachments(StatementQueryObject queryObject, StatementsResult result) {
            var v10QueryObj = queryObject as V10_StatementQueryObject;
            if (v10QueryObj == null || !v10QueryObj.Attachments) {
                return null;
            }
            var attachments = new List<AttachmentData>();
            // Two statements declaring the same sha2 yield one entry; HashSet.Add returns false on
            // the repeat.
            var seen = new HashSet<string>();
            foreach (Statement statement in result.Statements) {
                foreach (Attachment attachment in GetDeclaredAttachments(statement)) {
                    if (String.IsNullOrEmpty(attachment.Sha2) || !seen.Add(attachment.Sha2)) {
                        continue;
                    }
                    string key = ObjectKeyMapper.AttachmentKey(attachment.Sha2);
                    // A sha2 with no stored data is left out without error.
                    if (attachmentStorage.Exists(key)) {
                        attachments.Add(new AttachmentData(attachment, attachmentStorage.GetInputStream(key)));
                    }
                }
            }
            return attachments;
        }

        /// <summary>
        /// Every part must carry an X-Experience-API-Hash that a statement declares and that matches
        /// its content; every declared attachment without a fileUrl must arrive, or be stored
        /// already (duplicate statements, earlier requests).
        /// </summary>
        protected override void StoreAttachments(Statement[] statements, MultipartInputStream attachments, HashSet<string> duplicateAttachmentSha2s) {
            // A repeated sha2 overwrites the earlier entry; only the key's presence is used later.
            var declared = new Dictionary<string, Attachment>();
            var required = new HashSet<string>();
            foreach (Statement statement in statements) {
                foreach (Attachment attachment in GetDeclaredAttachments(statement)) {
                    if (String.IsNullOrEmpty(attachment.Sha2)) {
                        continue;
                    }
                    declared[attachment.Sha2] = attachment;
                    // Attachments with a fileUrl are declared, so their data may still be sent,
                    // but they are not required.
                    if (String.IsNullOrEmpty(attachment.FileUrl)) {
                        required.Add(attachment.Sha2);
                    }
                }
            }

            var received = new HashSet<string>();
            // A null stream means no parts; only the required check below runs.
            if (attachments != null) {
                while (attachments.ReadBoundary()) {
                    IDictionary<string, string> headers = attachments.ReadHeaders();
                    string sha2;
                    // Any failing part throws for the whole request. Parts read before it have
                    // already been copied to storage.
                    if (!headers.TryGetValue(HttpUtilities.ATTACHMENT_HASH_HEADER, out sha2) || String.IsNullOrEmpty(sha2)) {
                        throw new InvalidArgumentException("Attachment part is missing the " + HttpUtilities.ATTACHMENT_HASH_HEADER + " header");
                    }
                    // The lookup is exact and case-sensitive, while the content check below
                    // ignores case.
                    if (!declared.ContainsKey(sha2)) {
                        throw new InvalidArgumentException("Attachment part with sha2 " + sha2 + " is not declared by any statement");
                    }
                    // The whole body is buffered so it can be hashed before anything is stored.
                    var body = new MemoryOutputStream();
                    attachments.ReadBodyData(body);
                    byte[] data = body.GetAsArray();
                    // The declared hex length picks the algorithm. For example, a 64-character
                    // sha2 is checked with SHA-256 and a 128-character one with SHA-512.
                    string actual = ComputeSha2(data, sha2.Length);
                    // ComputeSha2 returns lowercase hex, so a declared sha2 in uppercase still
                    // matches.
                    if (!String.Equals(actual, sha2, StringComparison.OrdinalIgnoreCase)) {
                        throw new InvalidArgumentException("Attachment content does not match its sha2 " + sha2);
                    }
                    // Marked as received even when its data is not written again, so the required
                    // check passes.
                    received.Add(sha2);
                    // Duplicate sha2s are verified but not written again.
                    if (duplicateAttachmentSha2s != null && duplicateAttachmentSha2s.Contains(sha2)) {
                        continue;
                    }
                    attachmentStorage.CopyStream(ObjectKeyMapper.AttachmentKey(sha2), new MemoryInputStream(data));
                }
            }

            foreach (string sha2 in required) {
                // && binds tighter than ||, so this reads: received, or listed as a duplicate.
                if (received.Contains(sha2) || duplicateAttachmentSha2s != null && duplicateAttachmentSha2s.Contains(sha2)) {
                    continue;
                }
                // The last fallback accepts data that an earlier request stored.
                if (!attachmentStorage.Exists(ObjectKeyMapper.AttachmentKey(sha2))) {
                    throw new InvalidArgumentException("Missing attachment data for sha2 " + sha2);
                }
            }
        }

        /// <summary>
        /// A 0.95 or 0.9 statement read back as a 1.0 statement; the stored form is kept as
        /// __PreviousVersionObject.
        /// </summary>
        protected override Statement UpconvertStatementFromJson(TinCanVersion version, string statementJson) {
            // For 0.95, the result of UpConvert is returned as it comes; only the 0.9 branch below
            // sets __PreviousVersionObject here.
            if (version == TinCanVersion.V0_95) {
                var older = (V095_Statement) TinCanJsonConverter.GetInstanceForVersion(TinCanVersion.V0_95)
                    .DeserializeJSON(statementJson, typeof (Statement));
                return older.UpConvert();
            }
            if (version == TinCanVersion.V0_9) {
                // 0.9 JSON is read with the non-strict instance of the 0.9 converter.
                var older = (V09.Statement) V09.Json.TinCanJsonConverter.NonStrictInstance
                    .DeserializeJSON(statementJson, typeof (V09.Statement));
                Statement newer = older.UpConvert();
                newer.__PreviousVersionObject = older;
                return newer;
            }
            // Any other version throws, 1.0 included.
            throw new InvalidArgumentException("Cannot up-convert a statement of version " + version);
        }

        /// <summary>
        /// Returns a new list that is never null. Top-level statements that are not V10_Statement
        /// contribute nothing. Sub-statements are looked at one level deep.
        /// </summary>
        private static IEnumerable<Attachment> GetDeclaredAttachments(Statement statement) {
            var result = new List<Attachment>();
            var v10Statement = statement as V10_Statement;
            if (v10Statement != null && v10Statement.Attachments != null) {
                result.AddRange(v10Statement.Attachments);
            }
            var subStatement = statement.Object as V10_Statement;
            if (subStatement != null && subStatement.Attachments != null) {
                result.AddRange(subStatement.Attachments);
            }
            return result;
        }

        private static string ComputeSha2(byte[] data, int hexLength) {
            HashAlgorithm algorithm;
            // Only 96 and 128 map to SHA-384 and SHA-512; any other length falls back to SHA-256.
            switch (hexLength) {
                case 96:
                    algorithm = SHA384.Create();
                    break;
                case 128:
                    algorithm = SHA512.Create();
                    break;
                default:
                    algorithm = SHA256.Create();
                    break;
            }
            using (algorithm) {
                // Lowercase so callers can compare against it without case handling.
                return EncryptUtils.ConvertDataToHexString(algorithm.ComputeHash(data)).ToLowerInvariant();
            }
        }
    }
}
