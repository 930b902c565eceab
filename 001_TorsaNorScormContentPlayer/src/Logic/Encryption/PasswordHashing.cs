/*
 * Creates and checks salted PBKDF2 password hashes kept as one text value. Hash draws a fresh
 * random 16-byte salt and derives 32 bytes over 10000 iterations. Verify and IsAPasswordHash both
 * rely on TryParse to split a stored value back into its iteration count, salt and hash. Verify
 * re-derives with the stored numbers rather than the current constants.
 */
using System;
using System.Security.Cryptography;

namespace TorsaNor.ScormContentPlayer.Logic.Encryption
{
    /// <summary>
    /// Salted, slow password hashes (PBKDF2) kept as text: "pbkdf2$&lt;iterations&gt;$&lt;salt&gt;$&lt;hash&gt;", salt and hash in
    /// base64. A stored secret that does not have this form is not a hash.
    /// </summary>
    public static class PasswordHashing
    {
        private const string Prefix = "pbkdf2$";
        private const int Iterations = 10000;
        private const int SaltBytes = 16;
        private const int HashBytes = 32;

        public static string Hash(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            byte[] salt = new byte[SaltBytes];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            byte[] hash = Derive(password, salt, Iterations);
            return Prefix + Iterations + "$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(hash);
        }

        public static bool IsAPasswordHash(string value)
        {
            string[] parts;
            int iterations;
            byte[] salt, hash;
            return TryParse(value, out parts, out iterations, out salt, out hash);
        }

        /// <summary>True when the password hashes to the stored hash; false for anything that is not a hash.</summary>
        public static bool Verify(string password, string passwordHash)
        {
            string[] parts;
            int iterations;
            byte[] salt, expected;
            if (password == null || !TryParse(passwordHash, out parts, out iterations, out salt, out expected))
            {
                return false;
            }
            // Deriving with the stored iteration count and as many bytes as the stored hash holds
            // lets values written with other counts or lengths still verify; e.g. a stored
            // 'pbkdf2$5000$...' value is checked with 5000 iterations.
            byte[] actual = Derive(password, salt, iterations, expected.Length);
            int difference = 0;
            // Every byte is compared and the differences are ORed together, so the loop runs the
            // full length whatever the position of the first mismatch.
            for (int i = 0; i < expected.Length; i++)
            {
                difference |= expected[i] ^ actual[i];
            }
            return difference == 0;
        }

        private static byte[] Derive(string password, byte[] salt, int iterations, int length = HashBytes)
        {
            // Rfc2898DeriveBytes given only password, salt and count uses HMAC-SHA1 as its
            // pseudo-random function.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations))
            {
                return pbkdf2.GetBytes(length);
            }
        }

        private static bool TryParse(string value, out string[] parts, out int iterations, out byte[] salt, out byte[] hash)
        {
            parts = null;
            iterations = 0;
            salt = null;
            hash = null;
            if (string.IsNullOrEmpty(value) || !value.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return false;
            }
            // Splitting after the prefix must give exactly three parts. Base64 text never contains
            // '$', so a well-formed salt or hash cannot add extra parts.
            parts = value.Substring(Prefix.Length).Split('$');
            if (parts.Length != 3 || !int.TryParse(parts[0], out iterations) || iterations <= 0)
            {
                return false;
            }
            try
            {
                salt = Convert.FromBase64String(parts[1]);
                hash = Convert.FromBase64String(parts[2]);
            }
            catch (FormatException)
            {
                return false;
            }
            // Empty salt or hash pieces, e.g. in 'pbkdf2$10$$', decode to zero bytes and are
            // rejected here.
            return salt.Length > 0 && hash.Length > 0;
        }
    }
}
