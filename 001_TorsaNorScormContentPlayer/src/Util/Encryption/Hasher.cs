/*
 * Hashes data in pieces with an algorithm picked from HasherAlgorithm. Digest feeds byte ranges
 * in, and GetHash finishes the hash and returns it. The computed flag links the two calls: once
 * GetHash has run, Digest throws, and later GetHash calls return the same hash without finishing
 * it again.
 */
using System;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Util.Encryption
{
    public class Hasher
    {
        private System.Security.Cryptography.HashAlgorithm algorithm;
        private bool computed;

        /// <summary>
        /// MD5 and SHA1 are created by name through HashAlgorithm.Create, and the SHA-2 sizes
        /// through their CryptoServiceProvider classes. Any other enum value throws
        /// InvalidArgumentException.
        /// </summary>
        public Hasher(HasherAlgorithm hasherAlgorithm)
        {
            if (hasherAlgorithm == HasherAlgorithm.MD5)
            {
                this.algorithm = System.Security.Cryptography.HashAlgorithm.Create("MD5");
            }
            else if (hasherAlgorithm == HasherAlgorithm.SHA1)
            {
                this.algorithm = System.Security.Cryptography.HashAlgorithm.Create("SHA1");
            }
            else if (hasherAlgorithm == HasherAlgorithm.SHA256)
            {
                this.algorithm = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            }
            else if (hasherAlgorithm == HasherAlgorithm.SHA384)
            {
                this.algorithm = new System.Security.Cryptography.SHA384CryptoServiceProvider();
            }
            else if (hasherAlgorithm == HasherAlgorithm.SHA512)
            {
                this.algorithm = new System.Security.Cryptography.SHA512CryptoServiceProvider();
            }
            else
            {
                throw new InvalidArgumentException("Unexpected hasher algorithm: " + hasherAlgorithm.ToString());
            }
        }

        public int Digest(byte[] bytes, int offset, int count)
        {
            if (computed)
            {
                throw new Exception("Hash has already been computed, cannot digest any further bytes");
            }

            // A null output buffer makes TransformBlock only update the running hash state. The
            // return value is the number of bytes processed.
            return this.algorithm.TransformBlock(bytes, offset, count, null, 0);
        }

        public byte[] GetHash()
        {
            if (!computed)
            {
                byte[] emptyBuffer = new byte[0];
                // Finishing with an empty block adds no data, but it completes the computation so
                // that algorithm.Hash can be read.
                this.algorithm.TransformFinalBlock(emptyBuffer, 0, 0);
                computed = true;
            }
            return this.algorithm.Hash;
        }
    }
}
