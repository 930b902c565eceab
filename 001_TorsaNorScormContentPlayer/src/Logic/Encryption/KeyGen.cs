using System;
using System.Text;
using BCrypt.Net;
using TorsaNor.ScormContentPlayer.Util.Encryption;

namespace TorsaNor.ScormContentPlayer.Logic.Encryption
{
    /// <summary>
    /// Utilities for generating keys from passwords.
    /// </summary>
    public static class KeyGen
    {
        /// <summary>
        /// A "0x" prefix with 32 hex digits is taken as the raw 16-byte key; anything else goes
        /// through bcrypt and SHA-256. Input is trimmed first.
        /// </summary>
        public static byte[] Derive128BitKey(string encryptionPasswordOrKey)
        {
            encryptionPasswordOrKey = encryptionPasswordOrKey.Trim();
            if (encryptionPasswordOrKey.StartsWith("0x"))
            {
                if (encryptionPasswordOrKey.Length == 34)
                {
                    return TorsaNor.ScormContentPlayer.Util.EncryptUtils.ConvertHexStringToData(encryptionPasswordOrKey.Substring(2));
                }
                else
                {
                    throw new ArgumentException("Key started with '0x', " +
                        "so treating it as a literal key rather than using a KDF, but key was not 128 bits long.",
                        "encryptionPasswordOrKey");
                }
            }

            // Fixed bcrypt salt, so the same password always derives the same key
            var salt = "$2a$12$8hGNzrLCqbOjzgpNQ3EXz.";
            var saltedPepperedHash = BCrypt.Net.BCrypt.HashPassword(encryptionPasswordOrKey, salt);

            // Since we need an output of 128 bits, we'll hash the hashed password.
            var hasher = new Hasher(HasherAlgorithm.SHA256);
            // The bcrypt output is ASCII, so its string length equals its byte count.
            hasher.Digest(Encoding.ASCII.GetBytes(saltedPepperedHash), 0, saltedPepperedHash.Length);
            var fullHash = hasher.GetHash();

            // Keeps the first 16 of the 32 SHA-256 bytes as the AES-128 key.
            var result = new byte[128 / 8];
            Array.Copy(fullHash, result, 128 / 8);
            return result;
        }
    }
}
