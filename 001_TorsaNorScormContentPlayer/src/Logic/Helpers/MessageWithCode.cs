/*
 * Pairs a numeric code with an error message; both are set at construction and stay changeable
 * through settable properties.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Helpers {
	public class MessageWithCode {
		private int code;
		private string error;

		public int Code {
			get {
				return code;
			}
			set {
				code = value;
			}
		}

		public string Error {
			get {
				return error;
			}
			set {
				error = value;
			}
		}

		public MessageWithCode(int code, string error) {
			this.code = code;
			this.error = error;
		}
	}
}
