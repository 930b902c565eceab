using System;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {
    /// <summary>
    /// State shared by the phases of one run. Stopping is a volatile flag, so a stop request from
    /// one thread is seen by the others.
    /// </summary>
    public class SharedUpgradeState {
        public SharedUpgradeState() {
            Status = new UpgradeStatus();
        }

        public UpgradeStatus Status { get; private set; }

        private volatile bool _shouldStop;
        public bool ShouldStop {
            get { return _shouldStop; }
            private set { _shouldStop = value; }
        }
        public void Stop() {
            ShouldStop = true;
        }

        /// <summary>
        /// The stop flag is set before the error is recorded.
        /// </summary>
        public void StopForError( Exception exc ) {
            Stop();
            Status.AddError( exc );
        }

        public void StopForError( string message ) {
            Stop();
            Status.AddError( message );
        }

        public void ReportWarning( string message ) {
            Status.AddWarning( message );
        }
    }
}
