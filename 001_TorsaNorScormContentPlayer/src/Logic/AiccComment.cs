/*
 * Parses an AICC comments string made of angle-bracket tags and text into AiccComment objects,
 * each holding the comment text and an optional location.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;
	using System.Collections;

	[Serializable]
	public class AiccComment
	{
		public static ArrayList ParseAiccComments(string commentsString) 
		{
			ArrayList comments = new ArrayList();
			int start = 0;

			while (start >= 0) 
			{
				start = commentsString.IndexOf("<");
				if (start > -1) 
				{
					AiccComment c = new AiccComment();
					int end = commentsString.IndexOf('>');
					if (end > -1) 
					{
						commentsString = commentsString.Substring(end + 1);
						start = commentsString.IndexOf("<");

						// Once the opening tag is dropped, a next tag starting with 'l' or 'L' is
						// a location tag, and its text from the fourth character up to '>' becomes
						// Location, so "<L.Page1>" gives "Page1".
						bool isLocation = commentsString.ToLowerInvariant().Substring(start + 1,1) == "l";

						if (isLocation) 
						{
							c.Location = commentsString.Substring(start + 3, commentsString.IndexOf(">") - 3);
							commentsString = commentsString.Substring(commentsString.IndexOf(">") + 1);
							start = commentsString.IndexOf("<");
						}

						// A comment is kept only when a later '<' ends its text, so trailing text
						// with no tag after it is discarded; the closing tag is then skipped up to
						// its '>'.
						if (start > -1) 
						{
							c.Comment = commentsString.Substring(0, start);
							comments.Add(c);
							commentsString = commentsString.Substring(start + 1);
							int tildaPos = commentsString.IndexOf(">");
							if (tildaPos > -1) 
							{
								commentsString = commentsString.Substring(tildaPos + 1);
								start = commentsString.IndexOf("<");
							}
						}
					}
					else 
					{
						start = -1;
					}
				}
			}
			return comments;
		}

		private string comment;
		private string location;

		
		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		public string Location
		{
			get { return location; }
			set { location = value; }
		}
	}
}
