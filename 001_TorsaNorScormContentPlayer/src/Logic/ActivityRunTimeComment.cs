/*
 * Holds one comment recorded against a SCORM activity and converts it between three forms: a
 * stored XML element, a CommentSchema record and a JavaScript constructor string. The XML reader
 * and ToXmlElement are a pair, and the attributes one writes are the ones the other reads back. On
 * write, the activity id, index and FromLms flag come from the caller. On read, index and FromLms
 * are taken only when withIndices is true. Blank text becomes BinaryString.NULL, and unset
 * timestamps are not written.
 */
using System;
using System.Xml;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{

	[Serializable]
	public class ActivityRunTimeComment : ScormContentPlayerObject
	{

		private string scormActivityId = null;
		private int commentIndex = 0;
		private bool fromLms = false;
		/// <summary>
		/// Comment and location text are held as BinaryString, and blank XML attributes become
		/// BinaryString.NULL rather than an empty string.
		/// </summary>
		private BinaryString comment = null;
		private string id = null;
		private string language = null;
		private BinaryString location = null;
		/// <summary>
		/// Default UTC time; ToXmlElement writes TimestampUtc only when its Value differs from
		/// ScormTime.UNDEFINED.
		/// </summary>
		private ScormTime timestampUtc = new ScormTime(NullConstants.NullDateTime);
		private string timestamp = null;


		public ActivityRunTimeComment()
		{
		}

		/// <summary>
		/// Copies every field through the properties, including index and FromLms, so the copy can
		/// be written back with the same values.
		/// </summary>
		public ActivityRunTimeComment(ActivityRunTimeComment other)
		{
			ScormActivityId = other.ScormActivityId;
			CommentIndex = other.CommentIndex;
			FromLms = other.FromLms;
			Comment = other.Comment;
			Id = other.Id;
			Language = other.Language;
			Location = other.Location;
			TimestampUtc = other.TimestampUtc;
			Timestamp = other.Timestamp;
		}

		public ActivityRunTimeComment(XmlElement elComment)
		{
			SetActivityRunTimeCommentValues(elComment, false);
		}

		public ActivityRunTimeComment(XmlElement elComment, bool withIndices)
		{
			SetActivityRunTimeCommentValues(elComment, withIndices);
		}

		/// <summary>
		/// The same comment.DateTime value feeds both TimestampUtc and Timestamp, while Id and
		/// ScormActivityId are left unset.
		/// </summary>
		public ActivityRunTimeComment(CommentSchema comment, bool fromLMS, int index)
		{
			TimestampUtc = new ScormTime(comment.DateTime);
			Timestamp = comment.DateTime;
			Location = new BinaryString(comment.Location);
			Comment = new BinaryString(comment.Value);
			FromLms = fromLMS;
			Language = comment.Language;
			CommentIndex = index;
		}

		/// <summary>
		/// A null element leaves every field at its initializer. FromLms is stored as an integer,
		/// so "1" gives true and "0" gives false.
		/// </summary>
		private void SetActivityRunTimeCommentValues(XmlElement elComment, bool withIndices)
		{
			if (elComment != null)
			{
				if (withIndices)
				{
					commentIndex = XmlFunctions.GetIntAttribute(elComment, "Index");
					FromLms = Convert.ToBoolean(XmlFunctions.GetIntAttribute(elComment, "FromLms"));
				}


				if (elComment.HasAttribute("Id"))
				{
					Id = elComment.GetAttribute("Id");
				}

				// Missing or whitespace-only text counts as blank; for example, "  " gives
				// BinaryString.NULL.
				String attr = XmlFunctions.GetStringAttribute(elComment, "Comment");
				if (attr != null && !attr.Trim().Length.Equals(0))
				{
					Comment = new BinaryString(attr);
				}
				else
				{
					Comment = BinaryString.NULL;
				}

				if (elComment.HasAttribute("Language"))
				{
					Language = elComment.GetAttribute("Language");
				}
				else
				{
					Language = null;
				}

				String strLocation = XmlFunctions.GetStringAttribute(elComment, "Location");
				if (strLocation != null && !strLocation.Trim().Length.Equals(0))
				{
					Location = new BinaryString(strLocation);
				}
				else
				{
					Location = BinaryString.NULL;
				}
				// A missing Timestamp becomes an empty string, which ToXmlElement treats as absent
				// and does not write back.
				if(elComment.HasAttribute("Timestamp"))
				{
					Timestamp = elComment.GetAttribute("Timestamp");
				}
				else
				{
					Timestamp = "";
				}
				if (elComment.HasAttribute("TimestampUtc"))
				{
					TimestampUtc = new ScormTime(elComment.GetAttribute("TimestampUtc"));
				}
				else
				{
					TimestampUtc = new ScormTime(ScormTime.UNDEFINED);
				}
			}
		}

		/// <summary>
		/// Emits a JavaScript constructor call with positional arguments, so reordering these lines
		/// shifts values into other parameters. Id, index and FromLms are not included. With
		/// tabPrefix "", each argument line starts with one tab.
		/// </summary>
		public override System.String ToJavaScriptObject(System.String tabPrefix)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("new ActivityRunTimeComment (\r\n");
			tabPrefix = tabPrefix + "\t";
			sb.Append(tabPrefix + JavaScript.Write((String)Comment) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Language) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write((String)Location) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(TimestampUtc) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Timestamp) + "\r\n");

			sb.Append(tabPrefix + ")");

			return sb.ToString();
		}

		/// <summary>
		/// Index and FromLms are taken from the parameters, not from the CommentIndex and FromLms
		/// properties. The postfix increment changes only the local parameter, so the value passed
		/// in is the one written.
		/// </summary>
		public XmlElement ToXmlElement(XmlDocument doc, string activityId, int commentIndex, bool commentFromLms)
		{
			XmlElement elComment = doc.CreateElement("ActivityRunTimeComment");
			elComment.SetAttribute("ActivityId", activityId);
			elComment.SetAttribute("Index", commentIndex++ + "");
			elComment.SetAttribute("FromLms", ((commentFromLms) ? "1" : "0"));

			if (Id != null)
			{
				elComment.SetAttribute("Id", Id);
			}
			if (Comment != null)
			{
				elComment.SetAttribute("Comment", Comment.ToXmlSafeString());
			}
			if (Language != null)
			{
				elComment.SetAttribute("Language", Language);
			}
			if (Location != null)
			{
				elComment.SetAttribute("Location", Location.ToXmlSafeString());
			}
			if (Timestamp != null && Timestamp.Length > 0)
			{
				elComment.SetAttribute("Timestamp", Timestamp.ToString());
			}
			if (TimestampUtc.Value != ScormTime.UNDEFINED)
			{
				// Format "s" writes the sortable yyyy-MM-ddTHH:mm:ss form, without fractional
				// seconds.
				elComment.SetAttribute("TimestampUtc", TimestampUtc.Value.ToString("s"));
			}

			return elComment;

		}

		public BinaryString Comment
		{
			get
			{
				return comment;
			}

			set
			{
				comment = value;
			}
		}

		public string Id
		{
			get
			{
				return id;
			}

			set
			{
				id = value;
			}
		}

		public string Language
		{
			get
			{
				return language;
			}

			set
			{
				language = value;
			}
		}

		public BinaryString Location
		{
			get
			{
				return location;
			}

			set
			{
				location = value;
			}
		}

		public ScormTime TimestampUtc
		{
			get
			{
				return timestampUtc;
			}

			set
			{
				timestampUtc = value;
			}
		}

		public string Timestamp
		{
			get
			{
				return timestamp;
			}

			set
			{
				timestamp = value;
			}
		}

		public string ScormActivityId
		{
			get
			{
				return scormActivityId;
			}

			set
			{
				scormActivityId = value;
			}
		}

		public int CommentIndex
		{
			get
			{
				return commentIndex;
			}

			set
			{
				commentIndex = value;
			}
		}

		public bool FromLms
		{
			get
			{
				return fromLms;
			}

			set
			{
				fromLms = value;
			}
		}
	}

}
