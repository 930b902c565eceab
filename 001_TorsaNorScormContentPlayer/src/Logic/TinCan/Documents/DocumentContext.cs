namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Documents
{
	/// <summary>
	/// This class represents the original context for a document.
	/// This class must be extended to provide more details about the specific context.
	/// </summary>
	public abstract class DocumentContext
	{
		/// <summary>
		/// 1.0 contexts are the latest form; older versions' contexts override this.
		/// </summary>
		public virtual DocumentContext UpConvert()
		{
			return this;
		}
	}
}
