/*
 * Stores PENS commands in the PensCommand table and links them to SCORM packages through
 * PensCommandScormPackage. It works through IDataHelper instances made by one per-repository
 * DataHelperFactory, whose SchemaPrefix goes before every table name. Every command read goes
 * through the private Load(ArrayList), which turns a parameter list into a WHERE clause and
 * rebuilds each PensCommand from its serialized column. Save inserts or updates depending on
 * whether Id is empty, and writes both the searchable columns and the full serialized form. Work
 * is handed out through lock_id: AcquireNext claims the lowest eligible command for a lock id, and
 * ReleaseLock or Save with unlock clears it.
 */
using System;
using System.Collections;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
	public class PensCommandRepository {

		/// <summary>
		/// Used only by AcquireNext, to log a lock that was acquired.
		/// </summary>
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (PensCommandRepository));

		private readonly DataHelperFactory _dataHelperFactory;

		public PensCommandRepository(DataHelperFactory pensFactory) {
			// The repository builds its own DataHelperFactory from the one passed in, so the
			// tenancy setting below is set on this new instance rather than on the caller's
			// factory.
			_dataHelperFactory = new DataHelperFactory(pensFactory);

			// The DataHelpers are not but should be tenant aware.
			_dataHelperFactory.UseTenancyWrapper = false;
		}

		/// <summary>
		/// Shared query behind all command reads: each SPParam becomes one equality or IS NULL
		/// test, the tests are joined by AND, and rows come back ordered by update_dt, oldest
		/// first. An empty list produces no WHERE clause and returns every command.
		/// </summary>
		private PensCommand[] Load(ArrayList parameters) {
			StringBuilder sbWhereClause = new StringBuilder();
			ArrayList whereParams = new ArrayList();
			bool first = true;

			foreach (SPParam param in parameters) {
				// The where clause looks for its first parameter and adds the "WHERE" keyword before it.
				// Any additional parameters add an " AND " to the previous parameter.
				if (first) {
					sbWhereClause.Append(@"
                WHERE
                    ");
					first = false;
				}
				else {
					sbWhereClause.Append(@" AND
                    ");
				}

				sbWhereClause.Append(@"
                    ");

				// If the param has a null value, we'll spit out
				// IS NULL, but otherwise put in the parameter (and add it 
				// to the list of parameters we pass into the datahelper
				sbWhereClause.Append(param.ParamBaseName);
				// A null value becomes IS NULL and the param is left out of whereParams, because
				// an = test against NULL never matches. For example, with three params where only
				// the first is null, the clause reads WHERE <base1> IS NULL AND <base2> =
				// <prefixed2> AND <base3> = <prefixed3>, and only two params reach the helper.
				if (param.ParamValue == null) {
					sbWhereClause.Append(" IS NULL");
				}
				else {
					sbWhereClause
						.Append(" = ")
						.Append(param.ParamPrefixedName);
					whereParams.Add(param);
				}
			}

			// The built clause goes between the table name and ORDER BY, and SchemaPrefix goes
			// directly before the table name.
			string sqlQuery = string.Format(@"
                SELECT
                    pens_command_id,
                    pens_serialized
                FROM
                    {0}PensCommand{1}
                ORDER BY
                    update_dt
            ", _dataHelperFactory.SchemaPrefix, sbWhereClause);

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();

			DbRow[] rows = helper.ExecuteSQLReturnDbRows(sqlQuery, whereParams);

			var returnResult = new PensCommand[rows.Length];

			for (int i = 0; i < rows.Length; i++) {
				DbRow row = rows[i];
				string id = row.GetString("pens_command_id");
				string serialized = row.GetString("pens_serialized");
				// The object is rebuilt from pens_serialized, and Id is then overwritten from the
				// key column so it matches the row it came from.
				PensCommand command = PensCommand.Load(serialized);
				command.Id = id;
				returnResult[i] = command;
			}

			return returnResult;
		}

		public PensCommand Load(string id) {
			var parms = new ArrayList();
			parms.Add(new EngineSPParam("@pens_command_id", id));

			PensCommand[] commands = Load(parms);
			// If no row matches, the caller gets null rather than an exception.
			if (commands.Length > 0) {
				return commands[0];
			}
			return null;
		}

		public PensCommand[] Load(string userId, PensInternalStep step) {
			if (String.IsNullOrEmpty(userId)) {
				throw new ArgumentNullException("userId");
			}
			if (step == PensInternalStep.UNKNOWN) {
				throw new ArgumentException("UNKNOWN is an invalid PENS internal step", "step");
			}

			// The null lock_id value turns into IS NULL, so only unlocked commands for this user
			// at this step are returned.
			var parms = new ArrayList();
			parms.Add(new EngineSPParam("@lock_id", null));
			parms.Add(new EngineSPParam("@internal_step", step));
			parms.Add(new EngineSPParam("@pens_system_user_id", userId));

			return Load(parms);
		}

		public PensCommand[] Load(string pensPackageId, bool excludeFailed) {
			if (String.IsNullOrEmpty(pensPackageId)) {
				throw new ArgumentNullException("pensPackageId");
			}

			var parms = new ArrayList();
			// excludeFailed adds should_process = true, which leaves out commands marked not to
			// process.
			if (excludeFailed) {
				parms.Add(new EngineSPParam("@should_process", true));
			}

			// The package id is matched through its SHA-1 hash column, the same hash
			// GetSaveParameters writes as @pens_package_id_sha1, so the raw id is not part of the
			// filter.
			byte[] idHash = EncryptUtils.GetSha1Hash(pensPackageId);
			parms.Add(new EngineSPParam("@pens_package_id_sha1", idHash));

			return Load(parms);
		}

		/// <summary>
		/// Id is included only for a command that already has one, so an insert leaves the key to
		/// the database. update_dt takes local time, and Load orders its results by it.
		/// </summary>
		private static ArrayList GetSaveParameters(PensCommand cmd) {
			var parms = new ArrayList();
			if (!String.IsNullOrEmpty(cmd.Id)) {
				parms.Add(new EngineSPParam("@pens_command_id", cmd.Id));
			}
			parms.Add(new EngineSPParam("@pens_package_type", cmd.PackageType));
			parms.Add(new EngineSPParam("@pens_package_id", cmd.PackageId));
			parms.Add(new EngineSPParam("@pens_package_id_sha1", EncryptUtils.GetSha1Hash(cmd.PackageId)));
			parms.Add(new EngineSPParam("@pens_client", cmd.Client));
			parms.Add(new EngineSPParam("@pens_system_user_id", cmd.SystemUserId));
			parms.Add(new EngineSPParam("@pens_step", cmd.Step));
			parms.Add(new EngineSPParam("@internal_step", cmd.InternalStep));
			parms.Add(new EngineSPParam("@should_process", cmd.ShouldProcess));
			parms.Add(new EngineSPParam("@pens_command", cmd.Command));
			parms.Add(new EngineSPParam("@pens_serialized", cmd.Serialize()));
			parms.Add(new EngineSPParam("@processAfter", cmd.ProcessAfter));
			parms.Add(new EngineSPParam("@failedCount", cmd.FailedCount));
			parms.Add(new EngineSPParam("@update_by", "PensCommandRepository.Save"));
			parms.Add(new EngineSPParam("@update_dt", DateTime.Now));
			return parms;
		}

		/// <summary>
		/// Inserts / persists a new instance of pens command to ENGINE db
		/// </summary>
		/// <param name="commandToInsert">The instance of <see cref="PensCommand"/> to persist.</param>
		private void InsertNew(PensCommand commandToInsert) {
			ArrayList parms = GetSaveParameters(commandToInsert);

			string sqlQuery = SqlUtilities.BuildSqlInsert(_dataHelperFactory.SchemaPrefix, "PensCommand", parms);

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();

			// The identity value from the insert is stored as a string Id, so a later Save of the
			// same object takes the update path.
			int id = Convert.ToInt32(helper.ExecuteSQLReturnIdentity("pens_command_id", sqlQuery, parms));
			commandToInsert.Id = id.ToString();
		}

		private void Update(PensCommand command, bool unlock) {
			ArrayList parms = GetSaveParameters(command);
			// With unlock, lock_id is added with a null value so the saved row gives up its lock.
			// Without unlock, lock_id is not in the parameter list.
			if (unlock) {
				parms.Add(new EngineSPParam("lock_id", null));
			}

			string sqlQuery = SqlUtilities.BuildSqlUpdate(_dataHelperFactory.SchemaPrefix, "PensCommand", parms);

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			helper.ExecuteSQLNonQuery(sqlQuery, parms);
		}

		public void Save(PensCommand command, bool unlock) {
			// A null or empty Id marks a command that was never stored. For inserts the unlock
			// flag has no effect.
			bool isNew = String.IsNullOrEmpty(command.Id);
			if (isNew) {
				InsertNew(command);
			}
			else {
				Update(command, unlock);
			}
		}

		public void Delete(string id) {
			var parms = new ArrayList();
			parms.Add(new EngineSPParam("@pens_command_id", id));

			string sqlPackageQuery = string.Format(@"
                DELETE FROM {0}PensCommandScormPackage WHERE pens_command_id = @pens_command_id
            ", _dataHelperFactory.SchemaPrefix);

			string sqlQuery = string.Format(@"
                DELETE FROM {0}PensCommand WHERE pens_command_id = @pens_command_id
            ", _dataHelperFactory.SchemaPrefix);

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			// The command's association rows are deleted before the command row, and both deletes
			// share one transaction that commits only after both have run.
			using (var tran = new DataHelperTransaction(helper)) {
				helper.ExecuteSQLNonQuery(sqlPackageQuery, parms);
				helper.ExecuteSQLNonQuery(sqlQuery, parms);
				tran.Commit();
			}
		}

		public void DeleteAll() {
			string sqlPackageQuery = string.Format(@"
                DELETE FROM {0}PensCommandScormPackage
            ", _dataHelperFactory.SchemaPrefix);

			string sqlQuery = string.Format(@"
                DELETE FROM {0}PensCommand
            ", _dataHelperFactory.SchemaPrefix);

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			// Same order as Delete, but across every row of both tables.
			using (var tran = new DataHelperTransaction(helper)) {
				helper.ExecuteSQLNonQuery(sqlPackageQuery, new ArrayList());
				helper.ExecuteSQLNonQuery(sqlQuery, new ArrayList());
				tran.Commit();
			}
		}

		public PensCommand AcquireNext(PensInternalStep step, string lockId) {
			if (String.IsNullOrEmpty(lockId)) {
				throw new ArgumentException("lockId must be non-null, non-empty", "lockId");
			}

			// Picks the lowest id among commands that are at the given step, unlocked or already
			// held by this lockId, still marked to process, and past their processAfter time.
			// Because a command already held by this lockId qualifies, a worker can pick up its
			// own command again.
			string selectCmdIdSql = string.Format(@"
                SELECT
                    min(pens_command_id)
                FROM
                    {0}PensCommand
                WHERE
                    internal_step = @internal_step AND
                    (lock_id IS NULL OR lock_id = @lock_id) AND
                    should_process = @should_process AND
                    processAfter < @now
            ", _dataHelperFactory.SchemaPrefix);

			var selectParms = new ArrayList();
			selectParms.Add(new EngineSPParam("@internal_step", step));
			selectParms.Add(new EngineSPParam("@lock_id", lockId));
			selectParms.Add(new EngineSPParam("@should_process", true));
			selectParms.Add(new SPParam("@now", DateTime.Now, SPParamType.DATETIME));

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();

			// Swallow any connection errors and fail miserably/silently by returning a null command to allow for retry
			int pensId = helper.ExecuteSQLReturnInt(selectCmdIdSql, selectParms, false);
			// Int32.MinValue is the value treated here as no usable id, and the method returns
			// null.
			if (pensId == Int32.MinValue) {
				return null;
			}

			// The UPDATE sets lock_id only where it is still NULL, so if another worker claimed
			// the row after the SELECT, this statement changes nothing.
			string acquireLockSql = string.Format(@"
                UPDATE
                    {0}PensCommand
                SET
                    lock_id = @lock_id
                WHERE
                    pens_command_id = @pens_command_id AND
                    lock_id IS NULL
            ", _dataHelperFactory.SchemaPrefix);

			var lockParams = new ArrayList();
			lockParams.Add(new EngineSPParam("@lock_id", lockId));
			lockParams.Add(new EngineSPParam("@pens_command_id", pensId));
			helper.ExecuteSQLNonQuery(acquireLockSql, lockParams);

			// Reloading with both lock_id and pens_command_id returns the command only when this
			// lockId holds it. For example, if workers A and B both select id 7 and A's update
			// wins, B's reload finds no row with B's lock and B gets null.
			PensCommand[] commands = Load(lockParams);
			if (commands.Length > 0) {
				Logger.DebugFormat("Successfully acquired lock ({0}) on PENS command with ID {1}", lockId,
				                   commands[0].Id);
			}

			if (commands.Length > 0) {
				return commands[0];
			}
			return null;
		}

		public void ReleaseLock(PensCommand command, string lockId) {
			if (String.IsNullOrEmpty(lockId)) {
				throw new ArgumentNullException("lockId");
			}

			// Clears the lock only when this lockId holds it. If the command is held under another
			// lock id, nothing changes.
			string acquireLockSql = string.Format(@"
                UPDATE
                    {0}PensCommand
                SET
                    lock_id = NULL
                WHERE
                    pens_command_id = @pens_command_id AND
                    lock_Id = @lock_id
            ", _dataHelperFactory.SchemaPrefix);

			var lockParams = new ArrayList();
			lockParams.Add(new EngineSPParam("@pens_command_id", command.Id));
			lockParams.Add(new EngineSPParam("@lock_id", lockId));

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			helper.ExecuteSQLNonQuery(acquireLockSql, lockParams);
		}

		public void ReleaseLock(string lockId) {
			if (String.IsNullOrEmpty(lockId)) {
				throw new ArgumentNullException("lockId");
			}

			// Clears every command locked under this id in one statement.
			string acquireLockSql = string.Format(@"
                UPDATE
                    {0}PensCommand
                SET
                    lock_id = NULL
                WHERE
                    lock_Id = @lock_id
            ", _dataHelperFactory.SchemaPrefix);

			var lockParams = new ArrayList();
			lockParams.Add(new EngineSPParam("@lock_id", lockId));

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			helper.ExecuteSQLNonQuery(acquireLockSql, lockParams);
		}

		public void AssociateCommand(string commandId, int tenantId, string scormPackageId) {
			// Links a command to a SCORM package within a tenant. This method does not check for
			// an existing link before inserting.
			string sqlQuery = string.Format(@"
                INSERT INTO {0}PensCommandScormPackage (
                    pens_command_id,
                    scorm_package_id,
                    engine_tenant_id,
                    update_by,
                    update_dt
                ) VALUES (
                    @pens_command_id,
                    @scorm_package_id,
                    @engine_tenant_id,
                    @update_by,
                    @update_dt
                )
            ", _dataHelperFactory.SchemaPrefix);

			var parms = new ArrayList();
			parms.Add(new EngineSPParam("@pens_command_id", commandId));
			parms.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
			parms.Add(new EngineSPParam("@engine_tenant_id", tenantId));
			parms.Add(new EngineSPParam("@update_by", "PensCommandRepository.AssociateCommand"));
			parms.Add(new EngineSPParam("@update_dt", DateTime.Now));

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			helper.ExecuteSQLNonQuery(sqlQuery, parms);
		}

		public PensAssociation GetAssociation(string commandId) {
			string sqlQuery = string.Format(@"
                SELECT
                    engine_tenant_id,
                    scorm_package_id
                FROM
                    {0}PensCommandScormPackage
                WHERE
                    pens_command_id = @pens_command_id
            ", _dataHelperFactory.SchemaPrefix);

			var parms = new ArrayList();
			parms.Add(new EngineSPParam("@pens_command_id", commandId));

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			DbRow[] results = helper.ExecuteSQLReturnDbRows(sqlQuery, parms);

			// It is possible that the command doesn't have an association yet and that is okay so let's handle this gracefully
			if (results.Length == 0) {
				return null;
			}

			// If several association rows exist, only the first one returned is used.
			return new PensAssociation {ScormPackageId = results[0].GetString("scorm_package_id"), TenantId = results[0].GetInt("engine_tenant_id")};
		}

		public void DissociateCommands(int tenantId, string scormPackageId) {
			// Removes every link for this package in this tenant; the commands themselves stay in
			// PensCommand.
			string sqlQuery = string.Format(@"
                DELETE FROM
                    {0}PensCommandScormPackage
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    scorm_package_id = @scorm_package_id
            ", _dataHelperFactory.SchemaPrefix);

			var parms = new ArrayList();
			parms.Add(new EngineSPParam("@engine_tenant_id", tenantId));
			parms.Add(new EngineSPParam("@scorm_package_id", scormPackageId));

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			helper.ExecuteSQLNonQuery(sqlQuery, parms);
		}

		public void DissociateCommands(int tenantId) {
			// Removes every link for the tenant, whatever the package.
			string sqlQuery = string.Format(@"
                DELETE FROM
                    {0}PensCommandScormPackage
                WHERE
                    engine_tenant_id = @engine_tenant_id
            ", _dataHelperFactory.SchemaPrefix);

			var parms = new ArrayList();
			parms.Add(new EngineSPParam("@engine_tenant_id", tenantId));

			IDataHelper helper = _dataHelperFactory.CreateDataHelper();
			helper.ExecuteSQLNonQuery(sqlQuery, parms);
		}

		/// <summary>
		/// Holds the tenant and package of one PensCommandScormPackage row, as read by
		/// GetAssociation.
		/// </summary>
		public class PensAssociation {
			public int TenantId;
			public string ScormPackageId;
		}
	}
}
