/*
 * Hashes the UTF-8 bytes of a string with the chosen algorithm and returns the digest as a
 * hexadecimal string, so non-ASCII text hashes by its multi-byte encoding.
 */
using System.Text;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Encryption;


namespace TorsaNor.ScormContentPlayer.Logic.Encryption
{
    public class HashHelper
    {
        public static string GetHash(HasherAlgorithm algorithm, string input)
        {
            byte[] rawInput = Encoding.UTF8.GetBytes(input);
            Hasher hasher = new Hasher(algorithm);
            hasher.Digest(rawInput, 0, rawInput.Length);
            byte[] rawHashed = hasher.GetHash();

            return EncryptUtils.ConvertDataToHexString(rawHashed);
        }
    }
}
