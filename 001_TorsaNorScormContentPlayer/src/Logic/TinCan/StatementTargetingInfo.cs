/*
 * Records that one statement targets another through a StatementRef object, and whether that
 * targeting voids it. LoadFromStatement builds it from a statement, and the row constructor reads
 * it from a database row, treating missing flags as false. Equals compares both ids and IsVoiding,
 * while the hash uses only the two ids, so equal instances always hash alike. HasBeenRescanned
 * affects neither.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class StatementTargetingInfo
    {
        public string TargetingStatementId { get; private set; }

        public string TargetedStatementId { get; private set; }

        public bool IsVoiding;

        public bool HasBeenRescanned;

        public StatementTargetingInfo(string targetingStatementId, string targetedStatementId)
        {
            // Both ids are required, and an empty string is rejected with the same
            // ArgumentNullException as null.
            if (string.IsNullOrEmpty(targetingStatementId)) { throw new ArgumentNullException("targetingStatementId"); }
            if (string.IsNullOrEmpty(targetedStatementId)) { throw new ArgumentNullException("targetedStatementId"); }
            TargetingStatementId = targetingStatementId;
            TargetedStatementId = targetedStatementId;
            HasBeenRescanned = false;
        }

        /// <summary>
        /// Unlike the id constructor, this one does not check the ids it reads from the row.
        /// </summary>
        public StatementTargetingInfo(DataHelp.DbRow row)
        {
            TargetingStatementId = row.GetUuidString("targeting_id");
            TargetedStatementId = row.GetUuidString("target_id");
            IsVoiding = NullableBoolean.Default(row.GetNullableBoolean("is_voiding"), false);
            HasBeenRescanned = NullableBoolean.Default(row.GetNullableBoolean("is_rescanned"), false);
        }

        /// <summary>
        /// Returns null for any statement whose object is not a StatementRef, so callers must check
        /// the result before using it.
        /// </summary>
        public static StatementTargetingInfo LoadFromStatement(Statement statement)
        {
            StatementTargetingInfo ret = null;
            if (statement.Object is StatementRef)
            {
                StatementRef @ref = ((StatementRef)statement.Object);
                ret = new StatementTargetingInfo(statement.Id, @ref.Id);
                // IsVoiding is true only when the verb equals the ADL voided verb; any other verb
                // is a plain reference.
                ret.IsVoiding = ADLVerbs.Voided.Equals(statement.Verb);
                ret.HasBeenRescanned = false;
            }
            return ret;
        }

        public override bool Equals(object obj)
        {
            var other = obj as StatementTargetingInfo;
            if (other == null) { return false; }
            return
                TargetingStatementId == other.TargetingStatementId &&
                TargetedStatementId == other.TargetedStatementId &&
                IsVoiding == other.IsVoiding;
        }

        public override int GetHashCode()
        {
            return CommonFunctions.GenerateHashCode(TargetedStatementId, TargetingStatementId);
        }

        public override string ToString()
        {
            // Example: targeting "a", which voids and has been rescanned, targeted "b" prints
            // "a(voids) => b (rescanned) ".
            return TargetingStatementId + (IsVoiding ? "(voids)" : "") + " => " + TargetedStatementId + (HasBeenRescanned ? " (rescanned) " : "");
        }

    }

}
