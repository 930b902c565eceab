using System;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.api.implementation
{
	/// <summary>
	/// The more token is used to paginate through results for more results.  
	/// These tokens are ordered by timestamp, then primary key.
	/// </summary>
	public class MoreToken
	{
		/// <summary>
		/// Token layout: 8 bytes of the time's ticks (as precise as stored), then a 4-byte int id or a 16-byte
		/// uuid, for 12 or 24 bytes in total.
		/// </summary>
		private const int TimeStampByteLength = 8;
		private const int IntIdByteLength = 4;
		private const int UuidIdByteLength = 16;

		public DateTime TimeStampUTC { get; private set; }
		public string PrimaryKey { get; private set; }

		// we might want to make this determination more complex if we move away from
		// using ints to reference some of our objects ... i.e. what happens
		// if some objects are referenced by uuid and some by ints?
		// not really an issue now, but could be in the future.
		private int expectedIdBytes = ConfigurationManager.GetBaseSettings().UseGuidAsObjectId 
			? UuidIdByteLength 
			: IntIdByteLength;

		public MoreToken(DateTime timeStampUTC, string primaryKey)
		{
			PrimaryKey = primaryKey;
			TimeStampUTC = timeStampUTC;
		}

		public MoreToken(string token)
		{
			try
			{
				var bytes = HttpUtilities.Base64UrlDecodeToBytes(token);

				var idBytesCount = bytes.Length - TimeStampByteLength;
				// A wrong length is rejected before any bytes are read, so the fixed offsets below
				// stay inside the array.
				if (idBytesCount != expectedIdBytes)
					throw new ArgumentException(String.Format("Expected token to contain {0} id bytes, but it contained {1}", expectedIdBytes, idBytesCount), "token");

				TimeStampUTC = new DateTime(BitConverter.ToInt64(bytes, 0), DateTimeKind.Utc);
				// we know we know we use either uuids our ints to refer to our objects...
				// we need to convert the uuid bytes to server thinks of as uuid strings
				if (ConfigurationManager.GetBaseSettings().UseGuidAsObjectId)
				{
					var uuidBytes = new byte[16];
					Array.Copy(bytes, 8, uuidBytes, 0, 16);
					PrimaryKey = EncryptUtils.ConvertDataToUuidString(uuidBytes);
				}
				else
				{
					PrimaryKey = BitConverter.ToInt32(bytes, 8).ToString();
				}
			}
			catch (Exception ex)
			{
				// Every decoding error is reported as one invalid token argument.
				throw new ArgumentException("Unable to parse more token", "token", ex);
			}
		}

		public string Serialize()
		{
			var bytes = new byte[TimeStampByteLength + expectedIdBytes];
			var timeBytes = BitConverter.GetBytes(TimeStampUTC.Ticks);
			byte[] keyBytes;
			// again we might need to complicate this if at some point we move away from using ints everywhere...
			if (ConfigurationManager.GetBaseSettings().UseGuidAsObjectId)
			{
				// The primary key must be a hex uuid string of 16 bytes, or an int string; other
				// keys make Serialize throw.
				keyBytes = EncryptUtils.ConvertHexStringToData(PrimaryKey);
			}
			else
			{
				keyBytes = BitConverter.GetBytes(Int32.Parse(PrimaryKey));
			}

			Array.Copy(timeBytes, bytes, timeBytes.Length);
			// BitConverter uses machine byte order, so tokens only decode correctly on machines
			// with the same byte order.
			Array.Copy(keyBytes, 0, bytes, timeBytes.Length, keyBytes.Length);
			return HttpUtilities.Base64UrlEncode(bytes);
		}

		public override string ToString()
		{
			return "more token: " + new ToStringWrapper(new object[] { TimeStampUTC, PrimaryKey });
		}
	}
}
