/*
 * Stores API learners and their mapping to registrations in two tables, every query and delete
 * filtered by the engine tenant id fixed at construction. Writes are built as UpsertOperation
 * objects by static helpers and run through UpsertExecutor. Reads and deletes use SQL text
 * prefixed with the factory's schema prefix. Learner and registration ids are encoded to the Latin
 * character set in every parameter, and the learner id is decoded again when read from the mapping
 * join. The overload of MapLearnerToRegistration that takes a Learner writes the learner row and
 * the mapping on one data helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    public class ApiLearnerRepository
    {
        /// <summary>
        /// Table names are always combined with the factory's SchemaPrefix when placed in SQL.
        /// </summary>
        public const string LearnerStorageTable = "ScormApiLearner";
        public const string LearnerRegistrationMapTable = "ScormApiRegToLearner";
        public const string RegistrationTable = "ScormRegistration";
        private readonly DataHelperFactory _dataHelperFactory;
        private readonly int _tenantId;

        /// <summary>
        /// A negative tenant id or a null factory throws; a tenant id of zero is accepted.
        /// </summary>
        public ApiLearnerRepository(int tenantId, DataHelperFactory dataHelperFactory)
        {
            if (tenantId < 0) throw new ArgumentOutOfRangeException("tenantId");
            if (dataHelperFactory == null) throw new ArgumentNullException("dataHelperFactory");
            _tenantId = tenantId;
            _dataHelperFactory = dataHelperFactory;
        }

        /// <summary>
        /// Takes the tenant id and data helper factory from the external configuration.
        /// </summary>
        public ApiLearnerRepository(ExternalConfiguration config) : this(config.EngineTenant.Id, config.DataHelperFactory) {}

        /// <summary>
        /// Checks only for null, so empty id or name strings pass.
        /// </summary>
        private static void ValidateLearner(Learner learner)
        {
            if (learner == null) throw new ArgumentNullException("learner");
            if (learner.Id == null) throw new ArgumentNullException("learner.Id");
            if (learner.FirstName == null) throw new ArgumentNullException("learner.FirstName");
            if (learner.LastName == null) throw new ArgumentNullException("learner.LastName");
        }

        /// <summary>
        /// Encodes the id to the Latin character set so parameters carry the same form used for
        /// stored ids.
        /// </summary>
        private static SPParam GetLearnerIdParam(string learnerId) {
            return new EngineSPParam("api_learner_id",
                                     CommonFunctions.EncodeToLatinCharSet(learnerId));
        }

        private static SPParam GetApiRegIdParameter(string apiRegistrationId)
        {
            return new EngineSPParam("api_registration_id",
                                     CommonFunctions.EncodeToLatinCharSet(apiRegistrationId));
        }

        /// <summary>
        /// Validation runs first, so a learner missing an id or a name throws before any parameter
        /// is built. The upsert carries the tenant id, the encoded learner id and both names.
        /// </summary>
        public static UpsertOperation GetLearnerStorageUpsert(int tenantId, Learner learner)
        {
            ValidateLearner(learner);

            IList<SPParam> updates = new List<SPParam>();
            updates.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            updates.Add(GetLearnerIdParam(learner.Id));
            updates.Add(new EngineSPParam("@first_name", learner.FirstName));
            updates.Add(new EngineSPParam("@last_name", learner.LastName));
            return new UpsertOperation(LearnerStorageTable, updates);
        }

        /// <summary>
        /// Null and empty ids both throw ArgumentNullException, so a mapping row always has two
        /// non-empty ids.
        /// </summary>
        public static UpsertOperation GetLearnerMappingUpsert(int tenantId, string registrationId, string learnerId)
        {
            if (string.IsNullOrEmpty(registrationId)) throw new ArgumentNullException("registrationId");
            if (string.IsNullOrEmpty(learnerId)) throw new ArgumentNullException("learnerId");

            IList<SPParam> updates = new List<SPParam>();
            updates.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            updates.Add(GetLearnerIdParam(learnerId));
            updates.Add(GetApiRegIdParameter(registrationId));
            return new UpsertOperation(LearnerRegistrationMapTable, updates);
        }

        /// <summary>
        /// Returns null when no row matches and otherwise uses the first row. The returned learner
        /// carries the id exactly as passed in, not as read from the table.
        /// </summary>
        public Learner GetLearner(string learnerId)
        {
            if(string.IsNullOrEmpty(learnerId)) throw new ArgumentNullException("learnerId");

            var query = string.Format(
                @"
                SELECT
                    first_name,
                    last_name
                FROM
                    {0}{1}
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    api_learner_id = @api_learner_id
            ",
                _dataHelperFactory.SchemaPrefix,
                LearnerStorageTable);

            ArrayList queryParams = new ArrayList();
            queryParams.Add(new EngineSPParam("engine_tenant_id", _tenantId));
            queryParams.Add(GetLearnerIdParam(learnerId));
            var rows = _dataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(query, queryParams);
            if (rows.Length == 0) return null;
            return new Learner(learnerId, rows[0].GetString("first_name"), rows[0].GetString("last_name"));
        }

        public void DeleteLearner(string learnerId)
        {
            // Mapping rows for the learner are removed before the learner row itself, and both
            // deletes are limited to this tenant.
            var regDataHelper = SimpleQueryHelper.GetTenantQueryHelper(_dataHelperFactory, LearnerRegistrationMapTable, _tenantId);
            regDataHelper.Delete(GetLearnerIdParam(learnerId));

            var regDataHelper2 = SimpleQueryHelper.GetTenantQueryHelper(_dataHelperFactory, LearnerStorageTable, _tenantId);
            regDataHelper2.Delete(GetLearnerIdParam(learnerId));
        }

        /// <summary>
        /// Removes every learner mapping of the registration within this tenant; learner rows are
        /// left alone.
        /// </summary>
        public void DeleteRegistrationToLearnerMapping(string registrationId)
        {
            var regDataHelper = SimpleQueryHelper.GetTenantQueryHelper(_dataHelperFactory, LearnerRegistrationMapTable, _tenantId);
            regDataHelper.Delete(GetApiRegIdParameter(registrationId));
        }

        /// <summary>
        /// Deletes the mapping only when the registration table has no row with the same tenant and
        /// registration id, so mappings of existing registrations are kept.
        /// </summary>
        public void DeleteOrphanedRegToLearner(string registrationId)
        {
            var query = string.Format(@"
                DELETE FROM {0}{1}
                WHERE engine_tenant_id = @engine_tenant_id
                AND api_registration_id = @api_registration_id
                AND NOT EXISTS
                (
                    SELECT api_registration_id
                    FROM {0}{2}
                    WHERE engine_tenant_id = @engine_tenant_id
                    AND api_registration_id = @api_registration_id
                )
            ", _dataHelperFactory.SchemaPrefix, LearnerRegistrationMapTable, RegistrationTable);

            ArrayList queryParams = new ArrayList();
            queryParams.Add(new EngineSPParam("@engine_tenant_id", _tenantId));
            queryParams.Add(GetApiRegIdParameter(registrationId));

            var dataHelper = _dataHelperFactory.CreateDataHelper();
            dataHelper.ExecuteSQLNonQuery(query, queryParams);
        }

        public void StoreLearner(Learner learner)
        {
            UpsertExecutor.Execute(_dataHelperFactory, GetLearnerStorageUpsert(_tenantId, learner));
        }

        public Learner GetLearnerForRegistration( string registrationId )
        {
            // Only null throws here; an empty id simply finds no row.
            if(registrationId == null) throw new ArgumentNullException("registrationId");

            // Joins mapping to learner on tenant and learner id, so a mapping whose learner row is
            // missing yields no result, and null is returned.
            var query = string.Format(@"
                SELECT
                    lrn.api_learner_id,
                    lrn.first_name,
                    lrn.last_name
                FROM
                    {0}{1} reglrn
                INNER JOIN
                    {0}{2} lrn ON
                        lrn.engine_tenant_id = reglrn.engine_tenant_id AND
                        lrn.api_learner_id = reglrn.api_learner_id
                WHERE
                    reglrn.engine_tenant_id = @engine_tenant_id AND
                    reglrn.api_registration_id = @api_registration_id
            ", _dataHelperFactory.SchemaPrefix, LearnerRegistrationMapTable, LearnerStorageTable);

            ArrayList queryParams = new ArrayList();
            queryParams.Add(new EngineSPParam("@engine_tenant_id", _tenantId));
            queryParams.Add(GetApiRegIdParameter(registrationId));

            var dataHelper = _dataHelperFactory.CreateDataHelper();
            var rows = dataHelper.ExecuteSQLReturnDbRows(query, queryParams);
            if (rows.Length == 0) return null;
            // Only the id is decoded from the Latin character set; the names are returned as
            // stored.
            return new Learner(CommonFunctions.DecodeFromLatinCharSet(rows[0].GetString("api_learner_id")),
                               rows[0].GetString("first_name"),
                               rows[0].GetString("last_name")
                );
        }

        /// <summary>
        /// Writes only the mapping row; the learner row must already be stored, for example through
        /// StoreLearner.
        /// </summary>
        public void MapLearnerToRegistration(string registrationId, string learnerId) {
            UpsertExecutor.Execute(_dataHelperFactory, GetLearnerMappingUpsert(_tenantId, registrationId, learnerId));
        }

        public void MapLearnerToRegistration(string registrationId, Learner learner)
        {
            // Both upserts run on this one data helper instead of each creating its own.
            var dataHelper = _dataHelperFactory.CreateDataHelper();
            UpsertExecutor.Execute(dataHelper, GetLearnerStorageUpsert(_tenantId, learner));
            var mapping = GetLearnerMappingUpsert(_tenantId, registrationId, learner.Id);
            var mappingExecutor = new UpsertExecutor(dataHelper);
            if (dataHelper.UnderlyingDbms != Dbms.PostgreSql) {
                // Except on PostgreSQL, attempt the insert before the upsert, since the mapping row
                // usually does not exist yet; this reduces the likelihood of deadlocks.
                mappingExecutor.AttemptInsertBeforeUpsert = true;
            }
            mappingExecutor.Execute(mapping);
        }
    }
}
