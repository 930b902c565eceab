using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace TorsaNor.ScormContentPlayer.Logic.Encryption
{
    /// <summary>
    /// Implementation of encrypt and decrypt with 128bit AES in GCM mode with
    /// no padding.
    /// </summary>
    public class AES128bitGCMNoPaddingEncryptor : IPasswordBasedEncryptor
    {        
        /// <summary>
        /// 12-byte IV; Decrypt reads the same count from the front of the data, so both must stay
        /// in step.
        /// </summary>
        private static readonly int ivLength = 12;        
        private byte[] key;
        private RNGCryptoServiceProvider prng = new RNGCryptoServiceProvider();

        public AES128bitGCMNoPaddingEncryptor()
        {
        }

        public AES128bitGCMNoPaddingEncryptor(string secret)
        {
            SetPassword(secret);
        }

        public void SetPassword(string password)
        {
            key = KeyGen.Derive128BitKey(password);
        }

        /// <summary>
        /// Prepends a 12-byte IV; the auth tag is appended to the cipher text.
        /// </summary>
        /// <param name="plain">The byte array to encrypt.</param>
        /// <returns>Encrypted byte array</returns>
        public byte[] Encrypt(byte[] plain)
        {
            if (key == null)
            {
                throw new InvalidOperationException(
                    "AES128bitGCMNoPaddingEncryptor.Encrypt called before SetPassword");
            }
            
            byte[] iv = new byte[ivLength];            

            // can use default RNGCryptoServceProvider, since the IVs just need to be unique,
            // randomly generated seems like a nice extra and approved by the docs
            // (https://csrc.nist.gov/CSRC/media/Publications/sp/800-38d/final/documents/sp800-38d.pdf)
            prng.GetBytes(iv);

            // A fresh cipher per call, so concurrent calls share only the key and the RNG.
            GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());            
            var aesKey = new KeyParameter(key);
            ICipherParameters keyWithIv = new ParametersWithIV(aesKey, iv);

            cipher.Init(true, keyWithIv);
            // Output layout is IV, then cipher text, then the GCM tag; GetOutputSize already
            // includes the tag length.
            var encrypted = new byte[iv.Length + cipher.GetOutputSize(plain.Length)];
            Array.Copy(iv, encrypted, iv.Length);
            
            // output tag appended to end of cipher text, and final block is no-padded by BC
            int pos = iv.Length;
            pos += cipher.ProcessBytes(plain, 0, plain.Length, encrypted, pos);
            cipher.DoFinal(encrypted, pos);

            return encrypted;
        }

        /// <summary>
        /// Expects data laid out by Encrypt. DoFinal throws if the tag does not verify, which is
        /// how a wrong key or altered data is detected.
        /// </summary>
        public byte[] Decrypt(byte[] encrypted)
        {
            if (key == null)
            {
                throw new InvalidOperationException(
                    "AES128bitGCMNoPaddingEncryptor.Decrypt called before SetPassword");
            }

            GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
            var aesKey = new KeyParameter(key);
            ICipherParameters keyWithIv = new ParametersWithIV(aesKey, encrypted, 0, ivLength);

            cipher.Init(false, keyWithIv);
            var decrypted = new byte[cipher.GetOutputSize(encrypted.Length - ivLength)];
            int pos = cipher.ProcessBytes(encrypted, ivLength, encrypted.Length - ivLength, decrypted, 0);
            cipher.DoFinal(decrypted, pos);

            return decrypted;
        }
    }
}
