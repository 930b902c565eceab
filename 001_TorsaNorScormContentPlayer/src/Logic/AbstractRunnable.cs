/*
 * Wraps DoRun inside Run, keeping the volatile running flag true only while DoRun executes, and
 * logs any exception it throws instead of letting it escape.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic {
	public abstract class AbstractRunnable : AbstractRunnableBase {
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(AbstractRunnable));
		private volatile bool running;

		public bool Running => running;

		public override void Run() {
			try {
				running = true;
				DoRun();
			}
			catch (System.Exception e) {
				Logger.Fatal("Unhandled exception in background thread.", e);
			}
			finally {
				running = false;
			}
		}

		public abstract void DoRun();
	}
}
