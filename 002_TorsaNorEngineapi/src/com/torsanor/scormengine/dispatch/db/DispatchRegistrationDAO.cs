/*
 * Stores and reads the link rows between dispatches, learners and engine registrations in the
 * DispatchRegistration table, scoped by engine tenant in every query. FindOrCreateRegistration
 * derives the stored learner ID and looks up the newest matching row with
 * GetByDispatchAndLearnerId. If there is none, it calls CreateNewRegistration, which raises the
 * dispatch's count, creates the engine registration and then inserts the link row. The insert
 * needs the internal SCORM registration key, which comes from
 * GetScormRegistrationIdFromExternalRegistrationId and is cached on the registration ID object.
 * Readers rebuild a DispatchRegistration through GetRegistrationFromDbRow, and the delete methods
 * remove link rows by SCORM registration, package, destination or dispatch.
 */
using System;
using System.Collections;
using Logic=TorsaNor.ScormContentPlayer.Logic;
using DataHelp=TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Util = TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using System.Text;

using com.torsanor.scormengine.dispatch.model;

namespace com.torsanor.scormengine.dispatch.db {
    /// <summary>
    /// Data access for DispatchRegistration rows; the queries filter on engine_tenant_id and their
    /// joins also match on it, so rows of one tenant are not paired with another's.
    /// </summary>
    public class DispatchRegistrationDAO : DataObject {
        /// <summary>
        /// Shared instance used by callers; the members shown keep no state in fields, so one
        /// instance can serve all calls.
        /// </summary>
        public static readonly DispatchRegistrationDAO Instance = new DispatchRegistrationDAO();

        /// <summary>
        /// Maps one joined result row to a DispatchRegistration; the row must hold the dispatch
        /// columns named here plus the columns the registration ID object reads, which is why both
        /// readers add BuildColumnNames output to their SELECT.
        /// </summary>
        private static DispatchRegistration GetRegistrationFromDbRow(DataHelp.DbRow data) {
            DispatchRegistration reg = new DispatchRegistration();
            reg.DatabaseId = data.GetString("dispatch_registration_id");
            reg.DispatchId = data.GetString("dispatch_api_id");
            reg.LearnerId = data.GetString("dispatch_learner_id");
            reg.DispatchType = new DispatchType(data.GetInt("dispatch_type"));
            reg.UpdatedDateUtc = data.GetDateTime("update_dt_utc");

            // The ID object is parsed from the whole row as a dictionary, so its values come from
            // the same row rather than from a second query.
            reg.RegistrationId = Logic.Integration.Implementation.GetExternalRegistrationIdObject();
            reg.RegistrationId.ParseFromDictionary(data.ToIDictionary(), true);

            return reg;
        }

        /// <summary>
        /// Reports whether any DispatchRegistration row joins to a ScormRegistration matching the
        /// given external ID in the tenant; the ID object supplies both the parameters and the
        /// WHERE fragment, so both must come from the same object.
        /// </summary>
        public bool IsDispatchRegistration(DataHelp.IDataHelper dataHelper, int tenantId, Logic.ExternalRegistrationId registrationId) {
            ArrayList spParams = registrationId.BuildSPParams();
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            // NOTE: simply making this query helps to detect if the thing exists.
            var idColumn = new ArrayList();
            idColumn.Add("InstanceId");
            // The WHERE fragment is built for the "reg" alias, so it has to match the
            // ScormRegistration alias used in this query.
            string sql = String.Format(@"
            SELECT COUNT(*) FROM {0}DispatchRegistration dreg
            INNER JOIN {0}ScormRegistration reg
                ON dreg.scorm_registration_id = reg.scorm_registration_id
                AND dreg.engine_tenant_id = reg.engine_tenant_id
            WHERE {1} AND reg.engine_tenant_id = @engine_tenant_id",
                ConfigurationManager.GetBaseSettings().SchemaPrefix,
                registrationId.BuildWhereClause("reg", idColumn));

            int numRegistrations = dataHelper.ExecuteSQLReturnInt(sql, spParams);
            // Any count above zero gives true, so several matching rows still count as one
            // dispatch registration.
            return numRegistrations > 0;
        }

        /// <summary>
        /// Creates the engine registration and its link row for a learner in a dispatch, and
        /// returns the saved DispatchRegistration with its DatabaseId set.
        /// </summary>
        public DispatchRegistration CreateNewRegistration(DataHelp.IDataHelper dataHelper, com.torsanor.scormengine.dispatch.model.Dispatch dispatch,
            Logic.Learner learner, DispatchType dispatchType) {
            int tenantId = dispatch.ExternalConfig.EngineTenant.Id;
            // The dispatch's registration count is raised first, before the engine registration or
            // the link row exist.
            DispatchDAO.Instance.IncrementRegistrationCount(dataHelper, tenantId, dispatch.ApiId);

            var registrationId = Logic.Integration.Implementation.GetExternalRegistrationIdForDispatch(
                dispatch.CourseId, dispatch.ApiId, dispatch.DestinationId, learner, dispatch.ExternalConfig);
            var courseIdMaxVersion = dispatch.CourseId.CreateMaxVersionCopy(dispatch.ExternalConfig);
            // The engine registration is created against a copy of the course ID set to its
            // maximum version. It must exist before the insert below, because that insert looks up
            // its ScormRegistration row and throws ValidationException when there is none.
            Logic.ScormEngineManager.Implementation.CreateRegistration(true, registrationId, courseIdMaxVersion, dispatch.ExternalConfig, "DispatchRegistrationDAO");

            // By default, we prefix the destination ID to the learner ID to ensure
            // that learners in different dispatches/destinations are never given
            // the same registration ID. However, this was added after the initial
            // version of dispatch and so there may be dispatches/destinations where
            // it was not already in place, so we include a flag to turn it off.
            string learnerId = learner.Id;
            // This derivation must match the one in FindOrCreateRegistration, or a later lookup
            // will miss the row saved here; the prefix is added when the setting is false, e.g.
            // destination "d1" and learner "L7" store "d1_L7", otherwise "L7".
            if (!dispatch.ExternalConfig.Settings.DispatchPrependDestinationIdForLearner) {
                learnerId = dispatch.DestinationId + "_" + learnerId;
            }

            // DatabaseId is left null here, which the insert overload requires.
            DispatchRegistration reg = new DispatchRegistration();
            reg.DispatchId = dispatch.ApiId;
            reg.LearnerId = learnerId;
            reg.RegistrationId = registrationId;
            reg.DispatchType = dispatchType;

            // The overload below inserts the row and fills in reg.DatabaseId on the same object
            // that is returned.
            CreateNewRegistration(dataHelper, tenantId, reg);
            return reg;
        }

        /// <summary>
        /// Inserts one link row for a registration that is already built; a non-null DatabaseId
        /// means it was saved before, so it is rejected with ArgumentException instead of being
        /// inserted twice.
        /// </summary>
        public void CreateNewRegistration(DataHelp.IDataHelper dataHelper, int tenantId, DispatchRegistration reg) {
            if (reg.DatabaseId != null) {
                throw new ArgumentException(
                    "Attempted to save a DispatchRegistration that already has a database ID");
            }

            ArrayList spParams = new ArrayList();
            // The row stores the internal dispatch key, not the API ID, so the API ID is resolved
            // through DispatchDAO first.
            string dispatchPkId = DispatchDAO.Instance.GetDatabaseId(dataHelper, tenantId, reg.DispatchId);
            spParams.Add(new DataHelp.EngineSPParam("@dispatch_id", dispatchPkId));
            spParams.Add(new DataHelp.EngineSPParam("@dispatch_learner_id", reg.LearnerId));
            // Resolves the external registration ID to the internal ScormRegistration key,
            // throwing ValidationException if the engine registration does not exist yet.
            string scormRegistrationId = GetScormRegistrationIdFromExternalRegistrationId(dataHelper, tenantId, reg.RegistrationId);
            spParams.Add(new DataHelp.EngineSPParam("@scorm_registration_id", scormRegistrationId));
            spParams.Add(new DataHelp.EngineSPParam("@dispatch_type", reg.DispatchType.Value));
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            string sql = Logic.SqlUtilities.BuildSqlInsert(ConfigurationManager.GetBaseSettings().SchemaPrefix,
                "DispatchRegistration", spParams);

            // The identity value generated for dispatch_registration_id is written back as a
            // string, which marks the object as saved.
            reg.DatabaseId = dataHelper.ExecuteSQLReturnIdentity("dispatch_registration_id", sql, spParams)
                .ToString();
        }

        /// <summary>
        /// Translates an ExternalRegistrationId into a ScormRegistrationId.
        /// Finds the specific registration matching that ExternalRegistrationId
        /// first, and then looks up the corresponding ScormRegistrationId.
        /// </summary>
        private string GetScormRegistrationIdFromExternalRegistrationId(DataHelp.IDataHelper dataHelper, int tenantId,
            Logic.ExternalRegistrationId externalRegistrationId) {
            // If we've already done this, just return the existing value, don't execute more SQL
            if (externalRegistrationId.GetCachedScormRegistrationId() != null) {
                return externalRegistrationId.GetCachedScormRegistrationId();
            }

            var idColumns = new ArrayList();
            idColumns.Add("InstanceId");

            // The parameters and the WHERE fragment are built from the same column list, so their
            // placeholders line up.
            ArrayList spParams = externalRegistrationId.BuildSPParams(idColumns);
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            // Several ScormRegistration rows can match one external ID; ordering by instance_id
            // descending puts the highest instance first.
            string sql = String.Format(@"
                    SELECT
                        reg.scorm_registration_id
                    FROM
                        {0}ScormRegistration reg
                    WHERE
                        reg.engine_tenant_id = @engine_tenant_id AND
                        {1}
                    ORDER BY
                        reg.instance_id DESC
                ",
                ConfigurationManager.GetBaseSettings().SchemaPrefix,
                externalRegistrationId.BuildWhereClause("reg", idColumns)
            );

            DataHelp.DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length <= 0) {
                string msg = string.Format("No registration found with ID: {0}", externalRegistrationId);
                throw new ValidationException(msg);
            }

            // Only the first row, the highest instance, is used. Its key is cached on the ID
            // object, so later calls with that object return it without running SQL.
            string scormRegistrationId = rows[0].GetString("scorm_registration_id");
            externalRegistrationId.CacheScormRegistrationId(scormRegistrationId);
            return scormRegistrationId;
        }

        /// <summary>
        /// Returns the existing link row for this dispatch and learner, or creates one; the learner
        /// ID is derived the same way as in CreateNewRegistration, so both work with the same
        /// stored value.
        /// </summary>
        public DispatchRegistration FindOrCreateRegistration(DataHelp.IDataHelper dataHelper, com.torsanor.scormengine.dispatch.model.Dispatch dispatch,
            Logic.Learner learner, DispatchType dispatchType) {
            // By default, we prefix the destination ID to the learner ID to ensure
            // that learners in different dispatches/destinations are never given
            // the same registration ID. However, this was added after the initial
            // version of dispatch and so there may be dispatches/destinations where
            // it was not already in place, so we include a flag to turn it off.
            string learnerId = learner.Id;
            if (!dispatch.ExternalConfig.Settings.DispatchPrependDestinationIdForLearner) {
                learnerId = dispatch.DestinationId + "_" + learnerId;
            }

            // The lookup is by dispatch API ID and stored learner ID within the dispatch's tenant.
            var registration = GetByDispatchAndLearnerId(dataHelper, dispatch.ExternalConfig.EngineTenant.Id,
                dispatch.ApiId, learnerId);
            // When nothing is found, CreateNewRegistration runs and derives the learner ID again
            // from the original learner.
            if (registration == null) {
                registration = CreateNewRegistration(dataHelper, dispatch, learner, dispatchType);
            }

            return registration;
        }

        /// <summary>
        /// Finds the newest link row for a dispatch and stored learner ID, or returns null when
        /// there is none.
        /// </summary>
        private DispatchRegistration GetByDispatchAndLearnerId(DataHelp.IDataHelper dataHelper, int tenantId,
            string dispatchId, string learnerId) {
            var idColumns = new ArrayList();
            idColumns.Add("InstanceId");
            var registrationId = Logic.Integration.Implementation.GetExternalRegistrationIdObject();
            ArrayList spParams = new ArrayList();
            spParams.Add(new DataHelp.EngineSPParam("@dispatch_api_id", dispatchId));
            spParams.Add(new DataHelp.EngineSPParam("@dispatch_learner_id", learnerId));
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            // {0} is the registration ID columns read through the ScormRegistration alias, which
            // GetRegistrationFromDbRow needs; ordering by dispatch_registration_id descending puts
            // the most recent insert first.
            string sql = String.Format(@"
                SELECT dreg.dispatch_registration_id, dreg.dispatch_learner_id,
                       dreg.dispatch_type, disp.dispatch_api_id, reg.update_dt_utc, {0}
                FROM {1}DispatchRegistration dreg
                INNER JOIN {1}Dispatch disp
                    ON dreg.dispatch_id = disp.dispatch_id
                    AND dreg.engine_tenant_id = disp.engine_tenant_id
                INNER JOIN {1}ScormRegistration reg
                    ON dreg.scorm_registration_id = reg.scorm_registration_id
                    AND dreg.engine_tenant_id = reg.engine_tenant_id
                WHERE disp.dispatch_api_id = @dispatch_api_id
                    AND dreg.dispatch_learner_id = @dispatch_learner_id
                    AND dreg.engine_tenant_id = @engine_tenant_id
                ORDER BY dreg.dispatch_registration_id DESC",
                registrationId.BuildColumnNames("reg", idColumns),
                ConfigurationManager.GetBaseSettings().SchemaPrefix);
            // Only the first row is used, so with several matches the newest wins; an empty result
            // gives null rather than an exception.
            DataHelp.DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(sql, spParams, 1, 1);
            if (rows.Length <= 0) {
                return null;
            }

            return GetRegistrationFromDbRow(rows[0]);
        }

        /// <summary>
        /// Finds the single link row for a SCORM registration key, throwing NotFoundException when
        /// there is none and ApplicationException when there is more than one.
        /// </summary>
        public DispatchRegistration GetByScormRegistrationId(DataHelp.IDataHelper dataHelper, int tenantId, string scormRegistrationId) {
            var idColumns = new ArrayList();
            idColumns.Add("InstanceId");
            var registrationId = Logic.Integration.Implementation.GetExternalRegistrationIdObject();

            ArrayList spParams = new ArrayList();
            spParams.Add(new DataHelp.EngineSPParam("@scorm_registration_id", scormRegistrationId));
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            // specific_reg is the given registration and all_reg is every ScormRegistration row
            // joined to it through the clause the ID object builds, so a link row saved against a
            // related ScormRegistration row is found as well; update_dt_utc is taken from
            // specific_reg.
            string sql = String.Format(@"
                SELECT
                    dreg.dispatch_registration_id,
                    dreg.dispatch_learner_id,
                    dreg.dispatch_type,
                    disp.dispatch_api_id,
                    specific_reg.update_dt_utc, 
                    {1}
                FROM
                    {0}ScormRegistration specific_reg
                INNER JOIN
                    {0}ScormRegistration all_reg ON
                        {2} AND
                        all_reg.engine_tenant_id = specific_reg.engine_tenant_id
                INNER JOIN
                    {0}DispatchRegistration dreg ON
                        dreg.scorm_registration_id = all_reg.scorm_registration_id AND
                        dreg.engine_tenant_id = all_reg.engine_tenant_id
                INNER JOIN
                    {0}Dispatch disp ON
                        dreg.dispatch_id = disp.dispatch_id AND
                        dreg.engine_tenant_id = disp.engine_tenant_id
                WHERE
                    specific_reg.scorm_registration_id = @scorm_registration_id AND
                    specific_reg.engine_tenant_id = @engine_tenant_id
            ",
                ConfigurationManager.GetBaseSettings().SchemaPrefix,
                registrationId.BuildColumnNames("specific_reg", idColumns),
                registrationId.BuildJoinClause("all_reg", "specific_reg", idColumns)
            );
            DataHelp.DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length <= 0) {
                throw new NotFoundException(string.Format(
                    "No dispatch registration found with SCORM registration ID: {0}",
                    scormRegistrationId));
            }
            // More than one row is treated as inconsistent data rather than picking one of them.
            if (rows.Length > 1) {
                throw new ApplicationException(string.Format("Found multiple dispatch registrations with ID: {0}", scormRegistrationId));
            }

            return GetRegistrationFromDbRow(rows[0]);
        }

        /// <summary>
        /// Removes the link rows that point at one SCORM registration in the tenant; finding no
        /// rows is not an error.
        /// </summary>
        public void DeleteByScormRegistrationId(DataHelp.IDataHelper dataHelper, int tenantId,
            string scormRegistrationId) {
            var spParams = new ArrayList();
            spParams.Add(new DataHelp.EngineSPParam("@scorm_registration_id", scormRegistrationId));
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            string sql = String.Format(@"
            DELETE FROM {0}DispatchRegistration
            WHERE scorm_registration_id = @scorm_registration_id
                AND engine_tenant_id = @engine_tenant_id",
                Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix);

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// Removes the link rows of every dispatch for one SCORM package in the tenant.
        /// </summary>
        public void DeleteByScormPackageId(DataHelp.IDataHelper dataHelper, int tenantId, string scormPackageId) {
            ArrayList spParams = new ArrayList();
            spParams.Add(new DataHelp.EngineSPParam("scorm_package_id", scormPackageId));
            spParams.Add(new DataHelp.EngineSPParam("engine_tenant_id", tenantId));

            string sql;
            // ShouldUseJoinsOnDelete, from the base class, chooses per data helper between a
            // DELETE with a JOIN and an IN subquery; both forms must keep the same filters so that
            // they remove the same rows.
            if (ShouldUseJoinsOnDelete(dataHelper)) {
                sql = String.Format(@"
                DELETE dreg FROM {0}DispatchRegistration dreg
                INNER JOIN {0}Dispatch disp
                    ON dreg.dispatch_id = disp.dispatch_id
                    AND dreg.engine_tenant_id = disp.engine_tenant_id
                WHERE disp.scorm_package_id = @scorm_package_id
                    AND disp.engine_tenant_id = @engine_tenant_id",
                Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix);
            } else {
                sql = String.Format(@"
                DELETE FROM {0}DispatchRegistration
                WHERE dispatch_id IN (
                    SELECT dispatch_id FROM {0}Dispatch
                    WHERE scorm_package_id = @scorm_package_id
                        AND engine_tenant_id = @engine_tenant_id)
                    AND engine_tenant_id = @engine_tenant_id",
                Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix);
            }

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// Removes the link rows of every dispatch sent to one destination, matched by the
        /// destination's API ID, in the tenant.
        /// </summary>
        public void DeleteByDestinationId(DataHelp.IDataHelper dataHelper, int tenantId, string destinationId) {
            ArrayList spParams = new ArrayList();
            spParams.Add(new DataHelp.EngineSPParam("@destination_api_id", destinationId));
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            string sql;
            // This is the same choice between a join and a subquery; here the chain runs from link
            // row to dispatch to destination.
            if (ShouldUseJoinsOnDelete(dataHelper)) {
                sql = String.Format(@"
                DELETE dreg FROM {0}DispatchRegistration dreg
                INNER JOIN {0}Dispatch disp
                    ON dreg.dispatch_id = disp.dispatch_id
                    AND dreg.engine_tenant_id = disp.engine_tenant_id
                INNER JOIN {0}DispatchDestination dest
                    ON disp.dispatch_destination_id = dest.dispatch_destination_id
                    AND disp.engine_tenant_id = dest.engine_tenant_id
                WHERE dest.destination_api_id = @destination_api_id
                    AND dest.engine_tenant_id = @engine_tenant_id",
                    Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix);
            } else {
                sql = String.Format(@"
                DELETE FROM {0}DispatchRegistration
                WHERE dispatch_id IN (
                    SELECT disp.dispatch_id FROM {0}Dispatch disp
                    INNER JOIN {0}DispatchDestination dest
                        ON disp.dispatch_destination_id = dest.dispatch_destination_id
                        AND disp.engine_tenant_id = dest.engine_tenant_id
                    WHERE dest.destination_api_id = @destination_api_id
                        AND dest.engine_tenant_id = @engine_tenant_id)
                    AND engine_tenant_id = @engine_tenant_id",
                    Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix);
            }

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// Removes all link rows of one dispatch, found by its API ID in the tenant.
        /// </summary>
        public void DeleteByDispatchId(DataHelp.IDataHelper dataHelper, int tenantId, string dispatchId) {
            ArrayList spParams = new ArrayList();
            spParams.Add(new DataHelp.EngineSPParam("@dispatch_api_id", dispatchId));
            spParams.Add(new DataHelp.EngineSPParam("@engine_tenant_id", tenantId));

            string sql;
            if (ShouldUseJoinsOnDelete(dataHelper)) {
                sql = String.Format(@"
                DELETE dreg FROM {0}DispatchRegistration dreg
                INNER JOIN {0}Dispatch disp
                    ON dreg.dispatch_id = disp.dispatch_id
                    AND dreg.engine_tenant_id = disp.engine_tenant_id
                WHERE disp.dispatch_api_id = @dispatch_api_id
                    AND disp.engine_tenant_id = @engine_tenant_id",
                    Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix);
            } else {
                sql = String.Format(@"
                DELETE FROM {0}DispatchRegistration
                WHERE dispatch_id = (
                    SELECT dispatch_id FROM {0}Dispatch
                    WHERE dispatch_api_id = @dispatch_api_id
                        AND engine_tenant_id = @engine_tenant_id)
                    AND engine_tenant_id = @engine_tenant_id",
                    Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix);
            }

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// These three overrides give the DataObject base class its table name with the configured
        /// schema prefix, its key column and the noun used in its validation messages.
        /// </summary>
        protected override string PrefixedTableName {
            get { return Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix + "DispatchRegistration"; }
        }

        protected override string DatabaseIdColumn {
            get { return "dispatch_registration_id"; }
        }

        protected override string ValidationMessageType {
            get { return "dispatch registrations"; }
        }
    }
}
