/*
 * Encrypts and decrypts strings with AES in two ways. One uses a site key that Key() reads from
 * the system configuration, creating and storing a random one on first use. The other uses a key
 * derived from a shared secret by SHA-256. Both write a fresh random IV followed by the ciphertext
 * as Base64. Both decrypt methods split that layout again and turn any failure into an empty
 * string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrasaRa.DataObjects
{
    /// <summary>Protects values kept in cookies (AES, with a key kept in the site's settings and made once).</summary>
    public static class Encryption
    {
        /// <summary>
        /// Reads the setting on every call. If no key is stored, it makes 32 random bytes (an
        /// AES-256 key) and stores them Base64-encoded, and later calls reuse that key.
        /// </summary>
        private static byte[] Key()
        {
            var config = new SystemConfiguration();
            string key = config.GetSystemConfigurationValue("EncryptionKey");
            if (string.IsNullOrEmpty(key))
            {
                byte[] bytes = new byte[32];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(bytes);
                }
                key = Convert.ToBase64String(bytes);
                config.SetSystemConfigurationValue("EncryptionKey", key);
            }
            return Convert.FromBase64String(key);
        }

        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                // A new IV per call makes the same text encrypt differently each time. The IV is
                // written first so Decrypt can recover it.
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ToArray, because disposing writes
                    // the final padded block. MemoryStream.ToArray still works after the stream is
                    // closed.
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText ?? "");
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>The plain text, or "" when the value was not made by Encrypt.</summary>
        public static string Decrypt(string cipherText)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key();
                    // The first 16 bytes (one AES block) are the IV and the rest is ciphertext.
                    // Input shorter than 16 bytes makes Array.Copy throw, which lands in the
                    // catch.
                    byte[] iv = new byte[16];
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    using (var input = new MemoryStream(data, 16, data.Length - 16))
                    using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (var reader = new StreamReader(crypto, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                // Bad Base64, too-short input and decryption errors all end here.
                return "";
            }
        }

        /// <summary>Encrypts with a key shared with another site (e.g. the SharePoint access ID): AES, key = SHA-256 of the shared key.</summary>
        public static string Encrypt(string plainText, string sharedKey)
        {
            using (Aes aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                // SHA-256 always yields 32 bytes, so a shared key of any length becomes an AES-256
                // key. Both sites must hash the same UTF-8 text.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(sharedKey ?? ""));
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText ?? "");
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>The plain text of a value made by Encrypt(text, sharedKey), or "" when it was not made with that key.</summary>
        public static string Decrypt(string cipherText, string sharedKey)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                using (var sha = SHA256.Create())
                {
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(sharedKey ?? ""));
                    // Same layout as Encrypt(text, sharedKey): a 16-byte IV, then the ciphertext.
                    byte[] iv = new byte[16];
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    using (var input = new MemoryStream(data, 16, data.Length - 16))
                    using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (var reader = new StreamReader(crypto, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
