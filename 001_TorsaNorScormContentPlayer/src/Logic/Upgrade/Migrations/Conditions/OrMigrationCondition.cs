/*
 * Combines child conditions so that a migration applies when any child matches.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class OrMigrationCondition : IMigrationCondition
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(OrMigrationCondition));
        public OrMigrationCondition()
        {
            Conditions = new List<IMigrationCondition>();
        }
        public IList<IMigrationCondition> Conditions { get ; private set; }

        public string ConditionName
        {
            get
            {
                // Renders the child names joined by " || " inside brackets, for example
                // "[IsDeferred || ApplyWhenLws]".
                var names = new List<string>();
                foreach(var condition in Conditions)
                    names.Add(condition.ConditionName);
                return "[" + string.Join(" || ", names) + "]";
            }
        }

        /// <summary>
        /// Returns at the first child that matches and logs its name; later children are not
        /// evaluated, and an empty list never matches.
        /// </summary>
        public bool Match(MigrationContext migrationContext)
        {
            foreach(var condition in Conditions)
                if (condition.Match(migrationContext))
                {
                    Logger.DebugFormat("Migration met condition {0}", condition.ConditionName);
                    return true;
                }

            return false;
        }
    }
}
