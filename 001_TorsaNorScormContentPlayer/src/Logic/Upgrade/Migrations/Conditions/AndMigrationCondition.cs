/*
 * Combines child conditions so that a migration applies only when every child matches.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class AndMigrationCondition : IMigrationCondition
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(AndMigrationCondition));

        public AndMigrationCondition()
        {
            Conditions = new List<IMigrationCondition>();
        }
        public IList<IMigrationCondition> Conditions { get; private set; }

        public string ConditionName
        {
            get
            {
                // Renders the child names joined by " && " inside brackets, for example "[IsSystem
                // && ApplyWhenLws]".
                var names = new List<string>();
                foreach(var condition in Conditions)
                    names.Add(condition.ConditionName);
                return "[" + string.Join(" && ", names) + "]";
            }
        }

        /// <summary>
        /// Stops at the first child that fails and logs its name; later children are not evaluated,
        /// and an empty list matches.
        /// </summary>
        public bool Match(MigrationContext migrationContext)
        {
            foreach(var condition in Conditions)
                if (! condition.Match(migrationContext))
                {
                    Logger.DebugFormat("Migration failed {0}", condition.ConditionName);
                    return false;
                }
            return true;
        }
    }
}
