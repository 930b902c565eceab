/*
 * Catalogue of PENS error codes, in which every Error member is mapped to a number and a
 * description in a static table built on first use. GetInstance returns the shared catalogue
 * entry. The public constructor copies that entry's number but carries caller-supplied detail
 * instead of the standard description. Equality and hashing use only the Error member, and IsFatal
 * treats NONE and the two expiry warnings as non-fatal.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public class PensError
	{
		/// <summary>
		/// The order here does not set the numbers; each member's number comes from its AddError
		/// call.
		/// </summary>
		public enum Error
		{
			NONE,
			GENERAL,
			NOT_AUTHENTICATED, 
			CUSTOM_SHOULD_ACCEPT_COLLECT,
			GENERAL_ARGUMENT, 
			GENERAL_RETRIEVE, 
			UNSUPPORTED_PROTOCOL_HTTPS, 
			UNSUPPORTED_PROTOCOL_FTP, 
			UNSUPPORTED_PROTOCOL_SFTP, 
			INVALID_PACKAGE_URL, 
			INVALID_PACKAGE_CREDENTIALS, 
			INVALID_EXPIRY, 
			PACKAGE_EXPIRED, 
			UNSUPPORTED_PENS_VERSION, 
			UNSUPPORTED_COMMAND, 
			UNSUPPORTED_PACKAGE_TYPE, 
			INTERNAL_PACKAGE_GENERAL, 
			INSUFFICIENT_HOST_STORAGE, 
			GENERAL_ACKNOWLEDGEMENT, 
			UNSUPPORTED_ACKNOWLEDGEMENT_PROTOCOL, 
			UNSUPPORTED_ALERT_PROTOCOL,
			PARAMETER_PENS_VERSION, 
			PARAMETER_COMMAND, 
			PARAMETER_PACKAGE_TYPE, 
			PARAMETER_PACKAGE_TYPE_VERSION, 
			PARAMETER_PACKAGE_FORMAT, 
			PARAMETER_PACKAGE_ID, 
			PARAMETER_PACKAGE_URL, 
			PARAMETER_PACKAGE_URL_EXPIRY, 
			PARAMETER_CLIENT, 
			PARAMETER_RECEIPT, 
			PARAMETER_PACKAGE_ID_DUPLICATE
		}

		private Error value;
		private int number;
		private string detail;

		/// <summary>
		/// Keyed by Error and holding one PensError per member; it stays null until the first
		/// GetInstance call builds it.
		/// </summary>
		private static IDictionary errors;

		/// <summary>
		/// The returned entry is shared by all callers. A value with no table entry, such as a cast
		/// from an undefined integer, gives null.
		/// </summary>
		public static PensError GetInstance(Error value)
		{
			//If this isn't defined, then define it!
			if (errors == null)
			{
				InitializeErrorList();
			}

			return (PensError) errors[value];
		}

		/// <summary>
		/// For example, PensError(Error.PARAMETER_CLIENT, "no client") gets number 2010 with detail
		/// "no client"; the catalogue description is not kept.
		/// </summary>
		public PensError(Error value, string extraDetail)
		{
			//Get the detail from the set error code based on the enum
			PensError tmp = GetInstance(value);

			this.value = value;
			this.number = tmp.number;
			this.detail = extraDetail;
		}

		private PensError(Error value, int number, string detail)
		{
			this.value = value;
			this.detail = detail;
			this.number = number;
		}

		/// <summary>
		/// Synchronized on a static method locks on the type, so only one thread builds the table
		/// at a time. The repeated null check stops a thread that waited from rebuilding it.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private static void InitializeErrorList()
		{
			//If it's already done just return
			if (errors != null)
				return;

			errors = new Hashtable();

			//Add all errors to this list
			AddError(Error.NONE, 0, "no error");
			AddError(Error.NOT_AUTHENTICATED, 401, "not authenticated");
			AddError(Error.GENERAL, 1101, "general error");
			AddError(Error.CUSTOM_SHOULD_ACCEPT_COLLECT, 1001, "command rejected");
			AddError(Error.GENERAL_ARGUMENT, 1201, "general argument error");
			AddError(Error.GENERAL_RETRIEVE, 1301, "general retrieve error");
			AddError(Error.UNSUPPORTED_PROTOCOL_HTTPS, 1302, "secure HTTP protocol not supported");
			AddError(Error.UNSUPPORTED_PROTOCOL_FTP, 1304, "FTP protocol not supported");
			AddError(Error.UNSUPPORTED_PROTOCOL_SFTP, 1306, "Secure FTP protocol not supported");
			AddError(Error.INVALID_PACKAGE_URL, 1310, "invalid or unresponsive package URL");
			AddError(Error.INVALID_PACKAGE_CREDENTIALS, 1312, "Invalid package access credentials");
			AddError(Error.INVALID_EXPIRY, 1320, "Warning - invalid expiry date");
			AddError(Error.PACKAGE_EXPIRED, 1322, "Warning - expired package");
			AddError(Error.UNSUPPORTED_PENS_VERSION, 1420, "Pens version not supported");
			AddError(Error.UNSUPPORTED_COMMAND, 1421, "Command not supported");
			AddError(Error.UNSUPPORTED_PACKAGE_TYPE, 1430, "package type not supported");
			AddError(Error.INTERNAL_PACKAGE_GENERAL, 1432, "internal package error");
			AddError(Error.INSUFFICIENT_HOST_STORAGE, 1440, "insufficient host space/storage available");
			AddError(Error.GENERAL_ACKNOWLEDGEMENT, 1500, "general acknowledgment error");
			AddError(Error.UNSUPPORTED_ACKNOWLEDGEMENT_PROTOCOL, 1510, "unsupported acknowledgement protocol");
			AddError(Error.UNSUPPORTED_ALERT_PROTOCOL, 1520, "unsupported alert protocol");
			AddError(Error.PARAMETER_PENS_VERSION, 2001, "pens-version parameter missing");
			AddError(Error.PARAMETER_COMMAND, 2002, "command parameter missing");
			AddError(Error.PARAMETER_PACKAGE_TYPE, 2003, "package-type parameter missing");
			AddError(Error.PARAMETER_PACKAGE_TYPE_VERSION, 2004, "package-type-version parameter missing");
			AddError(Error.PARAMETER_PACKAGE_FORMAT, 2005, "package-format parameter missing");
			AddError(Error.PARAMETER_PACKAGE_ID, 2007, "package-id parameter missing");
			AddError(Error.PARAMETER_PACKAGE_URL, 2008, "package-url parameter missing");
			AddError(Error.PARAMETER_PACKAGE_URL_EXPIRY, 2009, "package-url-expiry parameter missing");
			AddError(Error.PARAMETER_CLIENT, 2010, "client parameter missing");
			AddError(Error.PARAMETER_RECEIPT, 2011, "receipt parameter missing");
			AddError(Error.PARAMETER_PACKAGE_ID_DUPLICATE, 2012, "package-id parameter duplicate");
		}

		private static void AddError(Error value, int number, string description)
		{
			// Hashtable.Add throws on a repeated key, so registering a member twice fails.
			errors.Add(value, new PensError(value, number, description));
		}

		/// <summary>
		/// Number and detail are ignored, so an error with custom detail equals the catalogue entry
		/// for the same member.
		/// </summary>
		public override bool Equals(object obj)
		{
			PensError other = obj as PensError;
			return other != null && other.Value == this.Value;
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		public override string ToString()
		{
			// The catalogue entry for PARAMETER_CLIENT prints as "PARAMETER_CLIENT(2010): client
			// parameter missing".
			return this.value + "(" + this.number + "): " + this.detail;
		}

		public Error Value
		{
			get
			{
				return this.value;
			}
		}

		public bool IsFatal
		{
			get
			{
				// Only NONE and the expiry warnings 1320 and 1322 are non-fatal; every other
				// member is fatal.
				return (this.value != Error.NONE) && (this.value != Error.INVALID_EXPIRY) && (this.value != Error.PACKAGE_EXPIRED);
			}
		}

		public int Number
		{
			get
			{
				return this.number;
			}
		}

		public string Detail
		{
			get
			{
				return this.detail;
			}
		}
	}
}
