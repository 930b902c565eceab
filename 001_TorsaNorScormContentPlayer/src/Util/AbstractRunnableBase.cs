namespace TorsaNor.ScormContentPlayer.Util {
	// base type to avoid a dependency we can't get rid of just yet
	public abstract class AbstractRunnableBase {
		/// <summary>
		/// Run is the single entry point called by whatever executes the background task.
		/// </summary>
		public abstract void Run();
	}
}
