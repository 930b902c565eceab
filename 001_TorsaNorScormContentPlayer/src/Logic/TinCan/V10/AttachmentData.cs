/*
 * Pairs the content type, length and sha2 copied from an Attachment at construction with a stream
 * of the attachment's data. Later changes to the Attachment do not reach these values, and there
 * are no setters.
 */
#region Using authorives

using TorsaNor.ScormContentPlayer.Util.Streaming;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10 {
	public class AttachmentData {

		private string contentType;
		private int length;
		private string sha2;
		private InputStream dataInputStream;

		public AttachmentData(Attachment attachment, InputStream dataInputStream) {
			contentType = attachment.ContentType;
			length = attachment.Length;
			sha2 = attachment.Sha2;
			this.dataInputStream = dataInputStream;
		}

		public string ContentType {
			get { return contentType; }
		}

		public int Length {
			get { return length; }
		}

		public string Sha2 {
			get { return sha2; }
		}

		public InputStream DataInputStream {
			get { return dataInputStream; }
		}
	}
}
