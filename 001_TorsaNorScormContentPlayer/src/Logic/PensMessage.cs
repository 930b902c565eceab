/*
 * Holds a title and body for a PENS message; ToString joins them with a blank line between.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public class PensMessage : ICloneable
	{
		public PensMessage()
		{
		}

		#region Members
		private string title;
		/// <summary>Title</summary>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		private string body;
		/// <summary>Body</summary>
		public string Body
		{
			get { return body; }
			set { body = value; }
		}

		public override string ToString()
		{
			return title + Environment.NewLine + Environment.NewLine + body;
		}
		
		#endregion
		#region ICloneable Members

		/// <summary>
		/// The new object gets the same two string references; strings are immutable, so the copy
		/// cannot change the original.
		/// </summary>
		public Object Clone()
		{
			PensMessage clone = new PensMessage();
			clone.title = title;
			clone.body = body;

			return clone;
		}

		#endregion
	}
}
