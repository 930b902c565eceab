/*
 * Runs an ordered list of upgrade phases, then a list of cleanup phases, and logs a summary of the
 * outcome. AddPhase and AddCleanupPhase queue the phases, and Execute runs them in the order they
 * were added. Both lists share the SharedUpgradeState from UpgradeFacilities. An exception or a
 * recorded error stops the main list, but every cleanup phase still gets its turn. Any phase whose
 * class name appears in the upgrade settings' skipped list is passed over.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using System;
using System.Collections.Generic;

using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {
    public class UpgradeExecutor {
        static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(UpgradeExecutor));

        private readonly IList<IUpgradePhase> _phases = new List<IUpgradePhase>();
        private readonly IList<IUpgradePhase> _cleanupPhases = new List<IUpgradePhase>();

        public UpgradeExecutor(string name) {
            if (String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            this.Name = name;
        }

        public string Name { get; set; }

        public void AddPhase(IUpgradePhase phase) {
            if (phase == null) {
                throw new ArgumentNullException("phase");
            }
            Logger.DebugFormat("Scheduling '{0}' phase.", phase.Name);
            _phases.Add(phase);
        }

        public IList<IUpgradePhase> Phases {
            // Returns a copy, so changes to the returned list do not alter the schedule.
            get { return new List<IUpgradePhase>(_phases); }
        }

        public void AddCleanupPhase(IUpgradePhase phase) {
            if (phase == null) {
                throw new ArgumentNullException("phase");
            }
            Logger.DebugFormat("Scheduling '{0}' cleanup phase.", phase.Name);
            _cleanupPhases.Add(phase);
        }

        /// <summary>
        /// Matches on the phase's class name, ignoring case, not on its Name property. The settings
        /// are read again for each phase checked.
        /// </summary>
        private static bool ShouldSkip(IUpgradePhase phase) {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            foreach (string name in settings.SkippedPhases) {
                if (String.Equals(phase.GetType().Name, name, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        public void Execute() {
            Logger.InfoFormat("Engine Install/Upgrade Tool Version {0}", VersionHelper.GetScormContentPlayerVersion());
            Logger.InfoFormat("Preparing for {0}", Name);

            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            Logger.Debug(settings.AsynchronousEnabled ? "Asynchronous mode enabled." : "Asynchronous mode disabled.");

            SharedUpgradeState state = UpgradeFacilities.Instance.UpgradeState;

            foreach (IUpgradePhase phase in _phases) {
                if (ShouldSkip(phase)) {
                    Logger.InfoFormat("Skipping '{0}' phase.", phase.Name);
                    continue;
                }

                Logger.InfoFormat("Executing '{0}' phase.", phase.Name);
                // An exception does not end the loop by itself. It is logged and handed to
                // StopForError, and the stop checks below decide whether to go on.
                try {
                    phase.Execute();
                } catch (Exception e) {
                    Logger.Fatal("Exception encountered during '" + phase.Name + "' phase", e);
                    UpgradeFacilities.Instance.StopForError(e);
                }
                // Errors that a phase records without throwing also stop the run, because Stop is
                // called whenever the shared status has errors.
                if (state.Status.HasErrors) {
                    state.Stop();
                }

                if (state.ShouldStop) {
                    break;
                }
            }

            // Cleanup phases ignore ShouldStop, so they run after a finished upgrade and after a
            // stopped one alike. An exception in one is logged, and the rest still run.
            foreach (IUpgradePhase phase in _cleanupPhases) {
                if (ShouldSkip(phase)) {
                    Logger.InfoFormat("Skipping '{0}' cleanup phase.", phase.Name);
                    continue;
                }

                Logger.InfoFormat("Executing '{0}' cleanup phase.", phase.Name);
                try {
                    phase.Execute();
                } catch (Exception e) {
                    Logger.Fatal("Exception encountered during '" + phase.Name + "' phase", e);
                    UpgradeFacilities.Instance.StopForError(e);
                }
            }
            // Elapsed time is measured from the start time UpgradeFacilities recorded, not from
            // the start of this method.
            long seconds = DateUtil.GetDifferenceInSeconds(DateTime.Now, UpgradeFacilities.Instance.LocalUpgradeStartTime);
            Logger.InfoFormat("{0} stopping after {1} seconds.", Name, seconds);

            // Errors take precedence. Warnings are listed as an addendum when errors exist, and
            // get their own Warning-level message only when there are no errors.
            if (state.Status.HasErrors) {
                StringBuilder messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(Name + " Failed. The following errors were encountered:");
                AddMessages(messageBuilder, state.Status.Errors);
                if (state.Status.HasWarnings) {
                    messageBuilder.AppendLine("In addition, the following warnings were encountered:");
                    AddMessages(messageBuilder, state.Status.Warnings);
                }
                Logger.Error(messageBuilder.ToString());
            } else if (state.Status.HasWarnings) {
                StringBuilder messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(Name + " succeeded, but with the following warnings:");
                AddMessages(messageBuilder, state.Status.Warnings);
                Logger.Warning(messageBuilder.ToString());
            } else {
                Logger.InfoFormat("{0} succeeded.", Name);
            }
        }

        /// <summary>
        /// Numbers the messages from 1 with a four-space indent, so two errors give "    1: ..."
        /// and "    2: ...".
        /// </summary>
        private static void AddMessages(StringBuilder sb, IList<string> messages) {
            int count = 1;
            foreach (string message in messages) {
                sb.AppendLine("    " + count++ + ": " + message);
            }
        }
    }
}
