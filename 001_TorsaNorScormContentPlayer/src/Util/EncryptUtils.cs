/*
 * Static helpers that convert between byte arrays and hex or UUID text, and that compute SHA-1
 * digests and HMACs. ConvertStatementIdToTargetId builds a 20-byte target id in which a 16-byte
 * UUID is followed by zero padding, and ConvertTargetIdToString reverses that padding. The SHA-1
 * helpers for directories, URLs, local files and streams all feed content in 8 KB chunks into one
 * incremental hash. The digest therefore covers the concatenated bytes, with no separators between
 * sources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Net;

namespace TorsaNor.ScormContentPlayer.Util
{
    public class EncryptUtils
    {
        /// <summary>
        /// Each byte becomes two lowercase hex digits; for example, {0x0A, 0xFF} gives "0aff". An
        /// empty array gives an empty string.
        /// </summary>
        public static string ConvertDataToHexString(byte[] data)
        {
            if (data == null) return null;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }
            return sb.ToString().ToLowerInvariant();
        }

        public static string ConvertDataToUuidString(byte[] data)
        {
            if (data == null) return null;
            StringBuilder sb = new StringBuilder();
            
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
                // A dash follows bytes 3, 5, 7 and 9, so 16 bytes print in the 8-4-4-4-12 UUID
                // grouping. Other lengths still get dashes at whichever of those positions they
                // reach.
                if (i == 3 || i == 5 || i == 7 || i == 9) sb.Append("-");
            }
            
            return sb.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Only 16 or 20 bytes are accepted. Sixteen bytes print as a UUID. Twenty bytes whose last
        /// four are all zero print their first 16 as a UUID; any other 20 print as 40 hex digits.
        /// Other lengths throw ArgumentException.
        /// </summary>
        public static string ConvertTargetIdToString(byte[] data)
        {
            if (data == null) return null;

            if (data.Length == 16) {
                return ConvertDataToUuidString(data);
            }

            if (data.Length != 20)
            {
                throw new ArgumentException(string.Format(
                    "ConvertTargetId requires byte arrays of length 20, but was given an array of length {0}", 
                    data.Length));
            }

            if ((data[16] == 0) && (data[17] == 0) && (data[18] == 0) && (data[19] == 0))
            {
                byte[] newData = new byte[16];
                Array.Copy(data, newData, 16);
                return ConvertDataToUuidString(newData);
            }

            return ConvertDataToHexString(data);
        }

        /// <summary>
        /// Dashes are stripped first, so dashed UUID text is accepted; for example, "0a-ff" gives
        /// {0x0A, 0xFF}. An odd digit count throws ArgumentException, and a non-hex pair makes
        /// Convert.ToByte throw FormatException.
        /// </summary>
        public static byte[] ConvertHexStringToData(string hexString)
        {
            if (hexString == null) return null;
            if (hexString.Contains("-"))
            {
                hexString = hexString.Replace("-", "");
            }
            if (hexString.Length % 2 == 1)
            {
                throw new ArgumentException(string.Format("Can not convert an odd number of hex characters ( {0} ) to byte array", hexString));
            }
            int bytesNeeded = hexString.Length / 2;
            var rv = new byte[bytesNeeded];
            for (int i = 0; i < bytesNeeded; i++)
            {
                int hexIndex = i * 2;
                rv[i] = Convert.ToByte(hexString.Substring(hexIndex, 2), 16);
            }
            return rv;
        }

        /// <summary>
        /// The parsed bytes are placed at the start of a zeroed 20-byte array. A 32-digit UUID
        /// fills bytes 0 to 15 and leaves 16 to 19 zero, and ConvertTargetIdToString turns that
        /// back into the same dashed UUID. Input longer than 40 hex digits makes Array.Copy throw.
        /// </summary>
        public static byte[] ConvertStatementIdToTargetId(string hexString)
        {
            if (hexString == null) return null;
            byte[] rv = new byte[20];
            Array.Clear(rv, 0, 20);
            byte[] statementIdArray = ConvertHexStringToData(hexString);
            Array.Copy(statementIdArray, rv, statementIdArray.Length);
            return rv;
        }

        /// <summary>
        /// Encoding.Default depends on the platform, so the same non-ASCII string may hash
        /// differently on machines with different defaults.
        /// </summary>
        public static byte[] GetSha1Hash(string input)
        {
            var sha = SHA1.Create();
            return sha.ComputeHash(Encoding.Default.GetBytes(input));
        }

        /// <summary>
        /// Files in all subdirectories are sorted by full path so the order is stable. Only their
        /// contents are hashed, so a rename that keeps the sort order leaves the digest unchanged.
        /// An empty directory yields the SHA-1 of no data.
        /// </summary>
        public static byte[] GetSha1HashOfDirectoryContents(string path)
        {
            var dirInfo = new DirectoryInfo(path);
            var fileInfoList = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderBy(p => p.FullName).ToList();
            
            const int readBufferSize = 8192;
            var sha1 = SHA1.Create();

            for (int i = 0; i < fileInfoList.Count; i++)
            {
                String filePath = fileInfoList[i].FullName;
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    int bytesRead;

                    var buffer = new byte[readBufferSize];
                    
                    while ((bytesRead = stream.Read(buffer, 0, readBufferSize)) > 0)
                    {
                        sha1.TransformBlock(buffer, 0, bytesRead, buffer, 0);
                    }
                }
            }

            // Finalizes the hash with no extra bytes; sha1.Hash holds the digest only after this
            // call.
            sha1.TransformFinalBlock(new byte[0], 0, 0);
            return sha1.Hash;
        }

        /// <summary>
        /// Fetches each URI in list order and hashes the response bodies back to back. User info in
        /// the URI, such as user:pass@, is sent as a basic authentication header. A status outside
        /// 200 to 299 throws.
        /// </summary>
        public static byte[] GetSha1HashOfHttpResources(List<Uri> webResources)
        {
            const int readBufferSize = 8192;

            var sha1 = SHA1.Create();
            
            foreach (Uri uri in webResources)
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                if (!string.IsNullOrEmpty(uri.UserInfo))
                    HttpUtil.AddBasicAuthenticationHeader(request, uri.UserInfo);
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var statusCode = (int)response.StatusCode;
                    if (statusCode < 200 || statusCode > 299)
                    {
                        throw new Exception("Unable to load url (status code = " + statusCode + "): " + uri);
                    }
                    int bytesRead;
                    using (var responseStream = response.GetResponseStream())
                    {
                        var buffer = new byte[readBufferSize];

                        while ((bytesRead = responseStream.Read(buffer, 0, readBufferSize)) > 0)
                        {
                            sha1.TransformBlock(buffer, 0, bytesRead, buffer, 0);
                        }
                    }
                }
            }
            sha1.TransformFinalBlock(new byte[0], 0, 0);
            return sha1.Hash;
        }

        public static byte[] GetSha1HashOfListOfLocalFiles(List<string> filePaths)
        {
            const int readBufferSize = 8192;

            var sha1 = SHA1.Create();

            foreach (string filePath in filePaths)
            {
                // A missing path throws before that file is read. Earlier files have already been
                // fed to the hash, but no digest is returned.
                if (!File.Exists(filePath))
                {
                    throw new Exception("The following file path does not exist: " + filePath);
                }
                int bytesRead;
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var buffer = new byte[readBufferSize];

                    while ((bytesRead = fileStream.Read(buffer, 0, readBufferSize)) > 0)
                    {
                        sha1.TransformBlock(buffer, 0, bytesRead, buffer, 0);
                    }
                }
            }
            sha1.TransformFinalBlock(new byte[0], 0, 0);
            return sha1.Hash;
        }

        public static byte[] GetSha1Hash(byte[] input)
        {
            var sha = SHA1.Create();
            return sha.ComputeHash(input);
        }

        /// <summary>
        /// Reads from the stream's current position to its end. The stream is left open and
        /// positioned at its end. Null or unreadable streams throw before any read.
        /// </summary>
        public static byte[] GetSha1Hash(Stream stream)
        {
            const int readBufferSize = 8192;

            var sha1 = SHA1.Create();
            
            var buffer = new byte[readBufferSize];

            int bytesRead;

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (!stream.CanRead)
            {
                throw new ArgumentException("The stream provided as the argument does not support read operations.");
            }

            while ((bytesRead = stream.Read(buffer, 0, readBufferSize)) > 0)
            {
                sha1.TransformBlock(buffer, 0, bytesRead, buffer, 0);
            }

            sha1.TransformFinalBlock(new byte[0], 0, 0);
            return sha1.Hash;
        }

        public static byte[] HmacSha256(byte[] secret, byte[] valueToDigest)
        {
            // The secret is the HMAC key. HMACSHA256 accepts a key of any length and hashes keys
            // longer than its 64-byte block first.
            using(HMAC hmac = new HMACSHA256(secret))
                return hmac.ComputeHash(valueToDigest);
        }

        public static byte[] HmacSha512(byte[] secret, byte[] valueToDigest)
        {
            // Same as HmacSha256 but built on SHA-512, whose block size is 128 bytes.
            using(HMAC hmac = new HMACSHA512(secret))
                return hmac.ComputeHash(valueToDigest);
        }
    }
}
