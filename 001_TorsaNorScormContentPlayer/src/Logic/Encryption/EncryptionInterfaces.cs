namespace TorsaNor.ScormContentPlayer.Logic.Encryption
{
    /// <summary>
    /// Decrypt(Encrypt(x)) is expected to give back x for reversible encryptors.
    /// </summary>
    public interface IEncryptor
    {
        /// <summary>
        /// Encrypts the plain text bytes such that they can be stored and reversed given this encryptor should be reversible
        /// </summary>
        /// <param name="plain">The plain text bytes to encrypt</param>
        /// <returns>The binary encrypted representation of the plain text</returns>
        byte[] Encrypt(byte[] plain);

        /// <summary>
        /// Decrypts the encrypted bytes created by Encrypt.
        /// </summary>
        /// <param name="encrypted">The binary encrypted representation of plain text bytes</param>
        /// <returns>The bytes that were encrypted originally</returns>
        byte[] Decrypt(byte[] encrypted);
    }

    /// <summary>
    /// Specialization of an expected encryption scheme where the encryption and decryption are parameterized by a password.
    /// This password, if the encryption is a certain type, can be set to protect the encryption and decryption schemes.
    /// </summary>
    public interface IPasswordBasedEncryptor : IEncryptor
    {
        /// <summary>
        /// Resets or initiates the password used by the encryption and decryption schemes for this encryptor
        /// </summary>
        /// <param name="password">The plain text password</param>
        void SetPassword(string password);
    }

    /// <summary>
    /// Interfaces for decoders that could be applicable for legacy encoding that might not be used by encryptors anymore for use in implementing decodings
    /// </summary>
    public interface LegacyDecoder
    {
        /// <summary>
        /// Decodes the encoded string to the bytes that form its payload in a given encoding scheme
        /// </summary>
        /// <param name="encoded">The string encoded payload</param>
        /// <returns>The bytes that comprise the payload</returns>
        byte[] Decode(string encoded);
    }
}
