/*
 * Builds the plain-text response body from an error's number and detail, as key=value lines ending
 * in CRLF; the command argument is not stored.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	public class PensResponse
	{
		private PensError error;

		public PensResponse(PensCommand cmd, PensError error)
		{
			this.error = error;
		}

		public PensError Error
		{
			get { return error; }
		}

		public string Body
		{
			get
			{
				string s = "error=" + this.error.Number + "\r\n";
				s += "error-text=" + this.error.Detail + "\r\n";

				s += "version=1.0.0\r\n";

				s += "pens-data=\r\n";

				return s;
			}
		}
	}
}
