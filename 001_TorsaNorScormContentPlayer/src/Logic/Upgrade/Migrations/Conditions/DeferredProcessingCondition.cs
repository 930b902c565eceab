/*
 * Matches when the context's deferred-processing flag equals the value given at construction, so
 * one class covers both the deferred and the non-deferred case.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class DeferredProcessingCondition : IMigrationCondition
    {
        #region IMigrationCondition Members

        public DeferredProcessingCondition( bool matchDeferred )
        {
            MatchDeferred = matchDeferred;
        }

public bool MatchDeferred { get; private set; }
        public string ConditionName
        {
            get
            {
                return MatchDeferred ? "IsDeferred" : "IsNotDeferred";
            }
        }


        /// <summary>
        /// Throws for a table-only context, whose flag is null.
        /// </summary>
        public bool Match(MigrationContext migrationContext)
        {
            return migrationContext.DeferredProcessing.Value == MatchDeferred;
        }
        #endregion
    }
}
