namespace TorsaNor.ScormContentPlayer.Logic 
{
	/// <summary>
	/// A web-publisher-friendly représentation of <code>TorsaNor.ScormEngine.ActivityRunTimeComment</code>.
	/// </summary>
	public class CommentInfo 
	{
		private ActivityRunTimeComment comment;

		/// <summary>Creates a new <code>CommentInfo</code> instance.</summary>
		/// <param name="comment">Instance of <code>TorsaNor.ScormEngine.ActivityRunTimeComment</code> to use as data source.</param>
		public CommentInfo(ActivityRunTimeComment comment) 
		{
			this.comment = comment;
		}

		/// <summary>
		/// Comment text.
		/// </summary>
		public string Comment 
		{
			// Explicit conversion from the engine's binary string type to plain text.
			get { return (string)comment.Comment; }
		}

		/// <summary>
		/// When the comment was timestamped.
		/// </summary>
		public string Timestamp 
		{
			get { return comment.Timestamp; } 
		}
	}
}
