/*
 * Upgrade phase that validates the current schema definition and passes each validation error to a
 * nested action, which either stops the upgrade or reports a warning, depending on
 * HaltOnSchemaValidationErrors.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ValidateIdealSchemaPhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Validate Ideal Schema"; }
        }

        public void Execute()
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            var context = new SchemaValidationContext(new UpgradeErrorValidationAction(upgradeSettings.HaltOnSchemaValidationErrors));
            context.Validate(SchemaInfo.Current);
        }

        /// <summary>
        /// Error handler given to SchemaValidationContext; OnError combines scope and message into
        /// one text, and OnPostValidation does nothing.
        /// </summary>
        private class UpgradeErrorValidationAction
            : ISchemaValidationAction
        {
            private readonly bool shouldError;

            public UpgradeErrorValidationAction(bool shouldError)
            {
                this.shouldError = shouldError;
            }

            public void OnError(string scope, string message)
            {
                string warning = string.Format("A schema validation error was detected for {0}: {1}", scope, message);
                // With halting off, errors go to ReportWarning instead of StopForError.
                if (shouldError)
                {
                    UpgradeFacilities.Instance.StopForError(warning);
                }
                else
                {
                    UpgradeFacilities.Instance.ReportWarning(warning);
                }
            }

            public void OnPostValidation()
            {
            }
        }
    }
}
