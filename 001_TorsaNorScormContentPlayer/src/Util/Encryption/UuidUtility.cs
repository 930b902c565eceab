using System;
using System.Text;
using System.Security.Cryptography;
using TorsaNor.ScormContentPlayer.Util.Encryption;

namespace TorsaNor.ScormContentPlayer.Util.Encryption
{
    // Creates name-based UUIDs as described in RFC 4122.
    public static class UuidUtility
    {
        public static readonly string DnsNamespace = @"6ba7b810-9dad-11d1-80b4-00c04fd430c8";
        public static readonly string UrlNamespace = @"6ba7b811-9dad-11d1-80b4-00c04fd430c8";
        public static readonly string IsoOidNamespace = @"6ba7b812-9dad-11d1-80b4-00c04fd430c8";

        /// <summary>
        /// This namespace is specific to this application; it is not one of the RFC 4122
        /// namespaces.
        /// </summary>
        public static readonly string ScormPackage = @"ea36bfc6-1380-4f61-a958-37fb2b7f5d19";

        /// <summary>
        /// This function creates a named UUID, use Version 5
        /// </summary>
        /// <param name="namespaceId">A string containing a guid that is the namespace indentifier, e.g. '6ba7b810-9dad-11d1-80b4-00c04fd430c8'</param>
        /// <param name="name">name should be well formed for that namespace, e.g. a fully qualified domain name</param>
        /// <returns>Returns a UUID based on the SHA-1 hash of a namespace identifier and a name.</returns>
        public static string Create(string namespaceId, string name)
        {
            byte[] my_name = Encoding.UTF8.GetBytes(name);
            // The same namespace and name always give the same UUID, so the result can be
            // recomputed later instead of stored.
            return Create(new Guid(namespaceId), my_name, 5).ToString();
        }

        /// <summary>
        /// This function creates a named UUID, use Version 5
        /// </summary>
        /// <param name="namespaceId">A string containing a guid that is the namespace indentifier, e.g. '6ba7b810-9dad-11d1-80b4-00c04fd430c8'</param>
        /// <param name="name">name should be well formed for that namespace, an array of bytes</param>
        /// <returns>Returns a UUID based on the SHA-1 hash of a namespace identifier and a name.</returns>
        public static string Create(string namespaceId, byte[] name)
        {
            return Create(new Guid(namespaceId), name, 5).ToString();
        }

        /// <summary>
        /// This function creates a named UUID, use Version 3 or 5
        /// </summary>
        /// <param name="namespaceId">A Guid that is the namespace indentifier, e.g. '6ba7b810-9dad-11d1-80b4-00c04fd430c8'</param>
        /// <param name="nameBytes">nameBytes should be well formed for that namespace, e.g. a fully qualified domain name, or a UTF8 name</param>
        /// <param name="version">Either 3 for MD5 hashing, or 5 for SHA-1 hashing.</param>
        /// <returns>Returns a UUID based on the SHA-1 or MD5 hash of a namespace identifier and a name.</returns>
        private static Guid Create(Guid namespaceId, byte[] nameBytes, int version)
        {
            if (nameBytes == null)
            {
                throw new ArgumentNullException("name");
            }

            if (version != 3 && version != 5)
            {
                throw new ArgumentOutOfRangeException("version", "version must be either 3 or 5.");
            }

            // convert the namespace UUID to network order (step 3)
            byte[] namespace_bytes = namespaceId.ToByteArray();
            // Guid.ToByteArray puts the first three fields in little-endian order, while RFC 4122
            // hashes them in network (big-endian) order.
            SwapByteOrder(namespace_bytes);

            // comput the hash of the name space ID concatenated with the name (step 4)
            byte[] hashResult = null;
            using (HashAlgorithm algorithm = (version == 3) ? (HashAlgorithm)MD5.Create() : SHA1.Create())
            {
                algorithm.TransformBlock(namespace_bytes, 0, namespace_bytes.Length, null, 0);
                algorithm.TransformFinalBlock(nameBytes, 0, nameBytes.Length);
                hashResult = algorithm.Hash;
            }

            // most bytes from the hash are copied straight to the bytes of the new GUID (steps 5-7, 9, 11-12)
            byte[] newGuid = new byte[16];
            // Only the first 16 bytes of the hash are used: all 16 of MD5, and 16 of SHA-1's 20.
            Array.Copy(hashResult, 0, newGuid, 0, 16);

            // set the four most significant bits (bits 12 through 15) of the time_hi_and_version field to the appropriate 4-bit version number from Section 4.1.3 (step 8)
            newGuid[6] = (byte)((newGuid[6] & 0x0F) | (version << 4));

            // set the two most significant bits (bits 6 and 7) of the clock_seq_hi_and_reserved to zero and one, respectively (step 10)
            newGuid[8] = (byte)((newGuid[8] & 0x3F) | 0x80);

            // convert the resulting UUID to local byte order (step 13)
            SwapByteOrder(newGuid);
            // Swapping back lets the Guid constructor, which reads little-endian fields, show the
            // UUID in its standard text form.
            return new Guid(newGuid);
        }

        /// <summary>
        /// The namespace ID is encoded in network byte order, so before hashing it must be converted to local byte order, This function is used (twice) to perform the conversion
        /// </summary>
        /// <param name="guid">A guid</param>
        internal static void SwapByteOrder(byte[] guid)
        {
            // Reverses the 4-byte time_low field and the two 2-byte fields after it; the last 8
            // bytes are already in order.
            SwapBytes(guid, 0, 3);
            SwapBytes(guid, 1, 2);
            SwapBytes(guid, 4, 5);
            SwapBytes(guid, 6, 7);
        }

        private static void SwapBytes(byte[] guid, int left, int right)
        {
            byte temp = guid[left];
            guid[left] = guid[right];
            guid[right] = temp;
        }
    }
}
